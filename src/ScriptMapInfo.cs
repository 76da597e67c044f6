using System;
using System.Xml.XPath;

namespace SyveTia.Publish.Adapters.XML
{
	enum ScriptMapLanguage
	{
		Undefined,
		CPython,
		IronPython,
		XSL,
		XSLTransformer
	}

	/// <summary>
	/// One script mapping read from the attributes of a single element; unknown attributes are
	/// ignored.
	/// </summary>
	class ScriptMapInfo
	{
		ScriptMapLanguage	_Language;
		string	_RootElementName	= string.Empty;
		string	_PublicId			= string.Empty;
		string	_SystemUri			= string.Empty;
		string	_NamespaceUri		= string.Empty;
		string	_DirectoryUriAsString = string.Empty;

		public ScriptMapInfo (string directoryUriAsString, XPathNavigator navigator)
		{
			_DirectoryUriAsString = directoryUriAsString;

			TranslateAttributes (navigator);
		}

		/// <summary>
		/// A mapping is usable only with a root element name, a recognized language and a
		/// directory; public id, system URI and namespace may stay empty.
		/// </summary>
		public bool Valid
		{
			get
			{
				bool isValid = false;
		
				if (	(!string.IsNullOrEmpty(_RootElementName)) &&
						(_Language != ScriptMapLanguage.Undefined) &&
						(!string.IsNullOrEmpty(_DirectoryUriAsString))
				   )
				{
					isValid = true;	
				}

				return isValid;
			}
		}

		public string RootElementName
		{
			get { return _RootElementName; }
		}

		public string PublicId
		{
			get { return _PublicId; }
		}

		public string SystemUri
		{
			get { return _SystemUri; }
		}

		public string NamespaceUri
		{
			get { return _NamespaceUri; }
		}

		public ScriptMapLanguage Language
		{
			get { return _Language; }
		}

		/// <summary>
		/// Both Python variants map to "python", and Undefined yields an empty string.
		/// </summary>
		public string NormalLanguage
		{
			get 
			{
				string language = string.Empty;

				switch (_Language)
				{
					case ScriptMapLanguage.CPython:
					{
						language = "python";
					}
					break;

					case ScriptMapLanguage.IronPython:
					{
						language = "python";
					}
					break;

					case ScriptMapLanguage.XSL:
					{
						language = "xsl";
					}
					break;

					case ScriptMapLanguage.XSLTransformer:
					{
						language = "xsl-transformer";
					}
					break;
				} // end switch
			
				return language;
			}
		}

		public string DirectoryUriAsString
		{
			get { return _DirectoryUriAsString; }
		}

		void TranslateAttributes (XPathNavigator navigator)
		{
			// Works on a clone so the caller's navigator stays on the element after attributes are
			// walked.
			XPathNavigator	navigatorClone = navigator.Clone();

			if (navigatorClone.MoveToFirstAttribute())
			{
				do
				{
					switch (navigatorClone.Name)
					{
						case	"root-element-name":
						{
							_RootElementName = navigatorClone.Value;
						}
						break;

						case	"public-id":
						{
							_PublicId = navigatorClone.Value;
						}
						break;

						case	"system-uri":
						{
							_SystemUri = navigatorClone.Value;
						}
						break;

						case	"namespace-uri":
						{
							_NamespaceUri = navigatorClone.Value;
						}
						break;

						// Matching is case-insensitive and "python" always selects IronPython; any
						// other value leaves the language Undefined, which makes the mapping
						// invalid.
						case	"language":
						{
							if (string.Compare(navigatorClone.Value, "python", StringComparison.OrdinalIgnoreCase) == 0)
							{
								_Language = ScriptMapLanguage.IronPython;
							}
							else if (string.Compare(navigatorClone.Value, "xsl",	StringComparison.OrdinalIgnoreCase) == 0)
							{
								_Language = ScriptMapLanguage.XSL;
							}
							else if (string.Compare(navigatorClone.Value, "xsl-transformer",	StringComparison.OrdinalIgnoreCase) == 0)
							{
								_Language = ScriptMapLanguage.XSLTransformer;
							}
						}
						break;
					} // end switch
				}
				while (navigatorClone.MoveToNextAttribute());
			}
		}
	}
}
