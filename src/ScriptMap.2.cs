using System;
using System.Collections.Generic;
using System.Xml.XPath;
using System.IO;
using System.Xml;
using SyveTia.Common.Xml.Resolver;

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

	/// <summary>
	/// So we can retrieve the XML Catalog through a Script Entry
	/// </summary>
	class XmlCatalog : IUriMapper
	{
		public static	readonly	string	NamespaceUri	= "urn:SyveTia-XmlToolAdapter-Xml-Catalog-Schema";

		IUriMapper	_BaseUriMapper;
		Dictionary<string, Uri> _PublicToSystem;

		/// <summary>
		/// Every existing catalog.xml among the script entry paths is read in order; missing files
		/// are skipped.
		/// </summary>
		public XmlCatalog (XmlAdapter pXmlAdapter, IUriMapper pBaseUriMapper)
		{
			_BaseUriMapper = pBaseUriMapper;

			// Public ids are compared ordinally, so case differences make distinct keys.
			_PublicToSystem = new Dictionary<string, Uri>(StringComparer.Ordinal);

			foreach (string xmlCatalogPath in pXmlAdapter.GetScriptEntryPaths(new[] {"catalog.xml"})) 
			{
				if (File.Exists(xmlCatalogPath)) 
				{
					_fReadCatalog(xmlCatalogPath);
				}
			}
		}

		private void _fReadCatalog(string pPath) 
		{
			XmlReaderSettings settings = new XmlReaderSettings();
			XPathDocument catalogDocument;
			using (XmlReader reader = XmlReader.Create(pPath, settings)) 
			{
				catalogDocument = new XPathDocument(reader);
				reader.Close();
			}

			XPathNavigator catalogNavigator = catalogDocument.CreateNavigator();
			XmlNamespaceManager nsMgr = new XmlNamespaceManager(new NameTable());
			nsMgr.AddNamespace("wwxmlcatalog", NamespaceUri);

			// Only DTD elements in the catalog namespace directly under the XmlCatalog root are
			// read.
			XPathNodeIterator dtdIter = catalogNavigator.Select("/wwxmlcatalog:XmlCatalog/wwxmlcatalog:DTD", nsMgr);
			while (dtdIter.MoveNext()) 
			{
				XPathNavigator specificCatalogNavigator = dtdIter.Current.Clone();
				if (specificCatalogNavigator.MoveToFirstAttribute()) 
				{
					string publicId = null;
					string systemUri = null;
					do 
					{
						if (specificCatalogNavigator.Name == "public-id") 
						{
							publicId = specificCatalogNavigator.Value;
						} 
						else if (specificCatalogNavigator.Name == "system-uri") 
						{
							systemUri = specificCatalogNavigator.Value;
						}
					} while (specificCatalogNavigator.MoveToNextAttribute());

					// Entries lacking either attribute are skipped rather than reported.
					if (!string.IsNullOrEmpty(publicId) && !string.IsNullOrEmpty(systemUri)) 
					{
						try 
						{
							// The first entry read for a public id keeps it, so catalogs count in
							// the order they are read; only malformed URIs are caught here.
							if (!_PublicToSystem.ContainsKey(publicId))
							{
								_PublicToSystem.Add(publicId, new Uri(systemUri));
							}
						} 
						catch (UriFormatException) 
						{
							// Invalid System URI, just skip it and continue working
						}
					}
				}
			}
		}

		/// <summary>
		/// A catalog hit is passed on to the base mapper by its system URI; if that yields nothing,
		/// the catalog URI itself is returned.
		/// </summary>
		public List<Uri> PossibleMappedUris(string uriToMapAsString)
		{
			List<Uri> retVal = new List<Uri>();
			if (_PublicToSystem.ContainsKey(uriToMapAsString)) 
			{
				Uri systemUri = _PublicToSystem[uriToMapAsString];
				List<Uri> systemList = _BaseUriMapper.PossibleMappedUris(systemUri.OriginalString);
				if (systemList.Count > 0) 
				{
					retVal.AddRange(systemList);
				}
				else 
				{
					retVal.Add(systemUri);
				}
			} 
			else 
			{
				retVal = _BaseUriMapper.PossibleMappedUris(uriToMapAsString);
			}
			return retVal;
		}

		public Uri MapUri(string uriToMapAsString)
		{
			Uri mappedUri;
			if (_PublicToSystem.ContainsKey(uriToMapAsString)) 
			{
				mappedUri = _PublicToSystem[uriToMapAsString];

				// The catalog URI is kept when the base mapper returns null for it.
				Uri tempMappedUri = _BaseUriMapper.MapUri(mappedUri.OriginalString);
				if (tempMappedUri != null) 
				{
					mappedUri = tempMappedUri;
				}
			}
			else 
			{
				mappedUri = _BaseUriMapper.MapUri(uriToMapAsString);
			}

			return mappedUri;
		}
	}
}
