/*
 * Maps DTD public identifiers to system URIs read from catalog.xml files, layered over another URI
 * mapper. The constructor reads each existing catalog path the adapter returns into one
 * case-sensitive dictionary. A lookup either translates a known public id and passes the system
 * URI on to the base mapper, or hands the string straight to the base mapper.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using System.IO;
using System.Xml;
using SyveTia.Common.Xml.Resolver;

namespace SyveTia.Publish.Adapters.XML
{
	/// <summary>
	/// So we can retrieve the XML Catalog through a Script Entry
	/// </summary>
	class XmlCatalog : IUriMapper
	{
		/// <summary>
		/// Only XmlCatalog and DTD elements in this namespace are selected; the same names in any
		/// other namespace are ignored.
		/// </summary>
		public static	readonly	string	NamespaceUri	= "urn:SyveTia-XmlToolAdapter-Xml-Catalog-Schema";

		IUriMapper	_BaseUriMapper;
		Dictionary<string, Uri> _PublicToSystem;

		public XmlCatalog (XmlAdapter pXmlAdapter, IUriMapper pBaseUriMapper)
		{
			_BaseUriMapper = pBaseUriMapper;

			_PublicToSystem = new Dictionary<string, Uri>(StringComparer.Ordinal);

			// Paths that do not exist are skipped; a catalog that is not well-formed XML throws
			// out of the constructor.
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

					// A DTD element that lacks either attribute, or has an empty value for one,
					// adds nothing.
					if (!string.IsNullOrEmpty(publicId) && !string.IsNullOrEmpty(systemUri)) 
					{
						try 
						{
							// The first entry read for a public id keeps it, so catalogs count in
							// the order they are read; only malformed URIs are caught here.
							if (!_PublicToSystem.ContainsKey(publicId))
							{
								// new Uri accepts only absolute URIs, so a relative system-uri
								// also throws and is dropped by the catch below.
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

		public List<Uri> PossibleMappedUris(string uriToMapAsString)
		{
			List<Uri> retVal = new List<Uri>();
			if (_PublicToSystem.ContainsKey(uriToMapAsString)) 
			{
				Uri systemUri = _PublicToSystem[uriToMapAsString];
				List<Uri> systemList = _BaseUriMapper.PossibleMappedUris(systemUri.OriginalString);
				// When the base mapper offers candidates for the catalog's system URI, they
				// replace it; the catalog URI itself is returned only when the base mapper offers
				// none.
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

				// If the base mapper returns null for the catalog's system URI string, the catalog
				// URI is returned unchanged.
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
