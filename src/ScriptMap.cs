/*
 * Maps an XML document's identity (root element, public id, system URI, namespace) to a script map
 * entry read from the adapter's map.xml files. The constructor loads every map at once, and each
 * valid Format element becomes a ScriptMapInfo stored under several keys that leave out parts of
 * that identity. Find builds the same keys for a document and returns the first entry it finds, so
 * keys with more parts are tried first. When two map directories claim one key, the entry loaded
 * first keeps it and a warning is logged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.XPath;

using SyveTia.Common;
using SyveTia.Common.Logging;
using SyveTia.Common.Xml;
using SyveTia.Publish.Adapters.XML.Resources;

namespace SyveTia.Publish.Adapters.XML
{
    internal class ScriptMap
    {
        /// <summary>
        /// Keys are compared ignoring case, and one ScriptMapInfo is usually stored under several
        /// keys.
        /// </summary>
        private Dictionary<string, ScriptMapInfo> _Map = new Dictionary<string, ScriptMapInfo>(StringComparer.OrdinalIgnoreCase);

        public const string NamespaceUri = "urn:SyveTia-XmlToolAdapter-Format-Map-Schema";

        public ScriptMap(XmlAdapter pXmlAdapter)
        {
            _fInitialize(pXmlAdapter);
        }

        private void _fInitialize(XmlAdapter pXmlAdapter)
        {
            List<string> lMapPaths = pXmlAdapter.GetScriptEntryPaths(new string[] { "map.xml" });
            _fJoinMaps(lMapPaths);
        }

        private void _fJoinMaps(List<string> pMapPaths)
        {
            // Each map's folder name is added to this base; for example, a map in
            // .../scripts/docbook/map.xml gives "wwxmladapter:scripts/docbook/".
            Uri lScriptUri = new Uri("wwxmladapter:scripts/");

            XPathNodeIterator lIterator;
            foreach (string lMapPath in pMapPaths)
            {
                XPathDocument lDocument;

                using (XmlTextReader lTextReader = new XmlTextReader(lMapPath))
                {
                    lTextReader.XmlResolver = new XmlUrlResolver();

                    lDocument = new XPathDocument(lTextReader, System.Xml.XmlSpace.Default);
                    lTextReader.Close();
                }

                XPathNavigator lNavigator = lDocument.CreateNavigator();
                XmlNamespaceManager lNsManager = new XmlNamespaceManager(new NameTable());
                lNsManager.AddNamespace("wwxmlformatmap", ScriptMap.NamespaceUri);

                // Only Format elements directly under a root FormatMap in the map namespace are
                // read; other elements are ignored.
                lIterator = lNavigator.Select("/wwxmlformatmap:FormatMap/wwxmlformatmap:Format", lNsManager);

                // Create a relative URI to the directory that's a little easier
                // to deal with in the Xml Host object, than the full path url of
                // the pMapPath
                string lScriptDirName = Path.GetFileName(FileUtil.GetDirectoryName(lMapPath));
                Uri lDirUri = new Uri(lScriptUri, string.Format("{0}/", lScriptDirName));

                _fFillInInfo(lIterator, lDirUri.ToString());
            }
        }

        private void _fFillInInfo(XPathNodeIterator pIterator, string pDirectoryUriAsString)
        {
            while (pIterator.MoveNext())
            {
                ScriptMapInfo lSmi = new ScriptMapInfo(pDirectoryUriAsString, pIterator.Current);
                // Entries that are not valid are skipped without a warning.
                if (lSmi.Valid == true)
                {
                    foreach (string lKey in this._fGenerateKeys(lSmi.RootElementName, lSmi.PublicId, lSmi.SystemUri, lSmi.NamespaceUri))
                    {
                        // The first entry stored under a key keeps it, so maps earlier in the path
                        // list take precedence.
                        if (!_Map.ContainsKey(lKey))
                        {
                            _Map.Add(lKey, lSmi);
                        }
                        else
                        {
                            ScriptMapInfo lMapInfo = _Map[lKey];
                            // A repeated key from the same directory is ignored silently; a
                            // warning is logged only when it comes from a different directory.
                            if (string.Compare(lSmi.DirectoryUriAsString, lMapInfo.DirectoryUriAsString, StringComparison.OrdinalIgnoreCase) != 0)
                            {
                                Log.User.Warn(
                                    string.Format(
                                        Messages.DuplicateDocTypeHandler,
                                        lSmi.RootElementName,
                                        lSmi.PublicId,
                                        lSmi.SystemUri,
                                        lSmi.NamespaceUri));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds up to seven "root:public:system:namespace" keys, ordered from most to least
        /// specific; the root element name is in every key. With empty parts, an entry stored with
        /// a namespace also gets the key "book:::". That key matches a document named book that has
        /// no ids and no namespace.
        /// </summary>
        private List<string> _fGenerateKeys(string rootElementName, string publicId, string systemUri, string namespaceUri)
        {
            List<string> lReturn = new List<string>();
            List<string> lKeys = new List<string>();
            lKeys.Add(string.Format("{0}:{1}:{2}:{3}", rootElementName, publicId, systemUri, namespaceUri));
            lKeys.Add(string.Format("{0}:{1}:{2}:{3}", rootElementName, publicId, systemUri, string.Empty));
            lKeys.Add(string.Format("{0}:{1}:{2}:{3}", rootElementName, publicId, string.Empty, namespaceUri));
            lKeys.Add(string.Format("{0}:{1}:{2}:{3}", rootElementName, publicId, string.Empty, string.Empty));

            lKeys.Add(string.Format("{0}:{1}:{2}:{3}", rootElementName, string.Empty, systemUri, namespaceUri));
            lKeys.Add(string.Format("{0}:{1}:{2}:{3}", rootElementName, string.Empty, systemUri, string.Empty));
            lKeys.Add(string.Format("{0}:{1}:{2}:{3}", rootElementName, string.Empty, string.Empty, namespaceUri));

            // Empty parts make some keys identical; for example, with no public id, the fourth key
            // is "book:::". Only the first copy is kept, so the order stays the same.
            foreach(string lKey in lKeys)
            {
                if (!lReturn.Contains(lKey))
                {
                    lReturn.Add(lKey);
                }
            }

            return lReturn;
        }

        public ScriptMapInfo Find(XmlInfo xmlInfo)
        {
            ScriptMapInfo lReturn = null;

            // For a document book with public id P, system URI S and namespace N, an entry stored
            // only with book and N is matched by the seventh key, "book:::N".
            foreach (string lKey in this._fGenerateKeys(xmlInfo.RootElementName, xmlInfo.PublicId, xmlInfo.SystemUri, xmlInfo.NamespaceUri))
            {
                if (this._Map.ContainsKey(lKey))
                {
                    lReturn = _Map[lKey];
                    break;
                }
            }

            // Null when no key matches.
            return lReturn;
        }
    }
}
