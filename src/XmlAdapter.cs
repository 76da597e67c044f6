using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Xml.Xsl;
using SyveTia.Common;
using SyveTia.Common.IO;
using SyveTia.Common.Logging;
using SyveTia.Common.Util;
using SyveTia.Common.Xml;
using SyveTia.Common.Xml.Resolver;
using SyveTia.Common.Xsl.Extension;
using SyveTia.Imaging.Xsl.Extension;
using SyveTia.License;
using SyveTia.Publish.Adapters.XML.Resources;
using SyveTia.Tools;
using SyveTia.Tools.DocumentEntry;
using SyveTia.Tools.Xsl.Extension;
using Log = SyveTia.Common.Logging.Log;

namespace SyveTia.Publish.Adapters.XML
{
	// The three ToolAdapterExtension attributes pair the .xml, .ditamap and .dita extensions with
	// document kind names. The license provider attribute is what LicenseManager.Validate consults
	// when Validate runs for this type.
	[LicenseProviderAttribute(typeof(SyveTiaLicenseProvider))]
#pragma warning disable 0612,618
#pragma warning disable 0618
	[ToolAdapterAttribute("XML Adapter")]
	[ToolAdapterExtension(".xml", "XMLDocument")]
	[ToolAdapterExtension(".ditamap", "DITAMap")]
	[ToolAdapterExtension(".dita", "DITATopic")]
	internal class XmlAdapter : DisposableBase, IToolAdapter, ISyveTiaLicensedProduct
	{
		/// <summary>
		/// 768 × 1024 × 1024 = 805,306,368 bytes. This one value is handed to every Progress
		/// extension and to every ExslDocument extension, on both the XSL and the Python paths.
		/// </summary>
		static readonly int smMemoryThreshold = 768 * 1024 * 1024;
		/// <summary>
		/// Cached result of Checksum. Create sets it back to null, so the next read recomputes it
		/// from the new configuration.
		/// </summary>
		string mChecksum;
		/// <summary>
		/// Folder for the per-operation parameter, file-list, result and debug files. Create names
		/// it after a fresh GUID, and OnDispose deletes it. File names inside it are fixed per
		/// operation, so the folder is what keeps one adapter instance's files apart from
		/// another's.
		/// </summary>
		string mDataDirectory;
		/// <summary>
		/// Read once when the type is initialised. Any casing of "true" turns it on, and any other
		/// value turns it off. MakeLoadedTransform passes it to the XslCompiledTransform
		/// constructor as that class's debug switch.
		/// </summary>
		static readonly bool smDebugXSLTransforms = AppConfig.Get("DebugXSLTransforms", "false").ToLower().Equals("true");
		/// <summary>
		/// Read once, in the same way as the XSL flag. When it is on, ExecutePythonFile switches on
		/// the IronPython engine's CLR debugging, exception detail and CLR exception display
		/// options.
		/// </summary>
		static readonly bool smDebugXmlAdapter = AppConfig.Get("DebugXMLAdapter", "false").ToLower().Equals("true");
		static readonly string smToolName = "Xml Adapter";
		bool mStop;
		/// <summary>
		/// Points at empty.xml in the adapter's xml/scripts/common/xsl folder next to the assembly.
		/// It is the second argument of the main resolver and is also handed to each ExslDocument
		/// extension.
		/// </summary>
		Uri mEmptyUri;
		/// <summary>
		/// One "wwxmladapter:scripts/&lt;name&gt;" string per distinct subfolder name found under
		/// any location the scripts URI can map to. It is built once in Create, and
		/// GetScriptEntryPaths walks it on every call.
		/// </summary>
		List<string> mPossibleScriptEntryUriStrings;
		/// <summary>
		/// Maps wwxmladapter URIs through the scheme-replacing mapper alone, with no catalog, so
		/// script files are located by scheme mapping only.
		/// </summary>
		ExtendedUrlResolver mScriptEntryResolver;
		/// <summary>
		/// Chooses the ScriptMapInfo for a document. When it returns null, an operation touches no
		/// files and reports failure.
		/// </summary>
		ScriptMap mScriptMap;
		XmlCatalog mXmlCatalog;
		/// <summary>
		/// The resolver used when stylesheets are loaded and run, and by the URI and ExslDocument
		/// extensions, so every lookup inside a script goes through the same catalog.
		/// </summary>
		ExtendedUrlResolver mResolver;
		/// <summary>
		/// Filled by the static constructor. DefaultConfiguration returns this same instance, so it
		/// is one dictionary shared by every adapter. Create copies its entries instead of keeping
		/// a reference to it.
		/// </summary>
		static Dictionary<string, string> smDefaultConfiguration;
		/// <summary>
		/// Starts empty, and Create replaces it with a fresh copy. AdapterConfiguration extensions
		/// and Checksum read it.
		/// </summary>
		Dictionary<string, string> mConfiguration = new Dictionary<string, string>();
		/// <summary>
		/// Reported through PluginID and PluginVersion as part of the licensed-product interface.
		/// </summary>
		int mPluginID = 50;
		int mPluginVersion = 1;
		/// <summary>
		/// Obtained lazily by the first successful Validate and reused after that. It feeds
		/// EvaluationLicense and TemporaryLicense, and it is disposed and cleared in OnDispose.
		/// </summary>
		RuntimeLicense mLicense;
		/// <summary>
		/// Set by Create through an "as" cast, so it is null when the host application does not
		/// implement the licensed-application interface. AddExtensionObjects and ExecutePythonFile
		/// call EvaluationOnly on it.
		/// </summary>
		ISyveTiaLicensedApplication mApplication;

		/// <summary>
		/// The defaults request DITA-OT version "4.4" with character-style combining switched on.
		/// DeprecationWarning reads the "dita-ot-version" key, and "4.4" passes it with no message.
		/// </summary>
		static XmlAdapter()
		{
			smDefaultConfiguration = new Dictionary<string, string>();
			smDefaultConfiguration.Add("dita-ot-version", "4.4");
			smDefaultConfiguration.Add("dita-combine-character-styles", "true");
		}

		/// <summary>
		/// Does no setup. Create has to run first, because every operation uses mScriptMap,
		/// mResolver and mDataDirectory, which only Create assigns.
		/// </summary>
		public XmlAdapter()
		{
		}

		public bool CheckForUniqueId(string filename, string uniqueID)
		{
			return false;
		}

		public void CheckForUniqueIds(Hashtable fileUniqueHash)
		{
		}

		/// <summary>
		/// Raised only through OnUpdateStatus, which packs its four arguments into
		/// StatusUpdateArgs.
		/// </summary>
		public event UpdateStatusEventHandler UpdateStatus;

		public string Checksum
		{
			get
			{
				if (mChecksum == null)
				{
					List<string> data = new List<string>();
					data.Add(string.Format("{0}", Assembly.GetEntryAssembly().GetName().Version));
					data.Add(string.Format("{0}", Assembly.GetExecutingAssembly().GetName().Version));
					// ConfigurationToOrderedList puts the entries in a fixed order, so dictionary
					// enumeration order cannot change the hash.
					List<string> configurationAsList = ToolAdapterUtilities.ConfigurationToOrderedList(this.Configuration);
					data.AddRange(configurationAsList);
					string dataInFlatFormat = String.Join("-", data.ToArray());
					mChecksum = ToolAdapterUtilities.StringToMD5Checksum(dataInFlatFormat);
				}
				return mChecksum;
			}
		}

		/// <summary>
		/// Registers one extension object per namespace so stylesheets can call into the host.
		/// ExecutePythonFile exposes the same set as Python globals, so a change here should be
		/// mirrored there. The Progress object comes from the caller, whose using block disposes
		/// it. XsltArgumentList rejects a namespace that is added twice, which is why each
		/// operation builds a new argument list before calling this.
		/// </summary>
		void AddExtensionObjects(XsltArgumentList ParamArgumentList, IProgress ParamProgress, SyveTia.Common.Xsl.Extension.Progress ParamProgressExtension)
		{
			// The evaluation flag reaches the Imaging extension unchanged as its preview flag.
			bool wasEvaluationLicense = this.Application.EvaluationOnly();

			// Timeout handed to the Exec extension. The Python path passes 300 in the same place.
			const long timeOut = 3600;
			XPathDocument metafile;

			// The Imaging extension's metafile is an XPathDocument over the single element "<Empty
			// />" that MakeEmptyReader yields.
			using (XmlReader reader = MakeEmptyReader())
			{
#pragma warning disable 6031
				metafile = new XPathDocument(reader);
#pragma warning restore 6031
			}

			bool wasEvaluationPreview = wasEvaluationLicense;

			// AdapterConfiguration receives the adapter's current Configuration dictionary, so
			// stylesheets can read the settings passed to Create.
			ParamArgumentList.AddExtensionObject(AdapterConfiguration.NameSpace, new AdapterConfiguration(this.Configuration));
			ParamArgumentList.AddExtensionObject(
				SyveTia.Common.Xsl.Extension.Progress.NameSpace,
				ParamProgressExtension
				);
			ParamArgumentList.AddExtensionObject(
				SyveTia.Common.Xsl.Extension.Log.NameSpace,
				new SyveTia.Common.Xsl.Extension.Log()
				);
			ParamArgumentList.AddExtensionObject(
				SyveTia.Common.Xsl.Extension.FileSystem.NameSpace,
				new SyveTia.Common.Xsl.Extension.FileSystem()
				);
			ParamArgumentList.AddExtensionObject(
				SyveTia.Common.Xsl.Extension.Fonts.NameSpace,
				new SyveTia.Common.Xsl.Extension.Fonts()
				);
			// The URI and ExslDocument extensions share mResolver with the transform itself, so
			// references resolved from script code follow the same catalog rules as imports.
			ParamArgumentList.AddExtensionObject(
				SyveTia.Common.Xsl.Extension.URI.NameSpace,
				new SyveTia.Common.Xsl.Extension.URI(mResolver)
				);
			ParamArgumentList.AddExtensionObject(
				SyveTia.Common.Xsl.Extension.StringUtilities.NameSpace,
				SyveTia.Common.Xsl.Extension.StringUtilities.Singleton
				);
			ParamArgumentList.AddExtensionObject(
				SyveTia.Common.Xsl.Extension.Units.NameSpace,
				SyveTia.Common.Xsl.Extension.Units.Singleton
				);			
			// ExslDocument receives the data directory, the shared resolver, the empty-document
			// URI and the memory threshold.
			ParamArgumentList.AddExtensionObject(
				SyveTia.Common.Xsl.Extension.ExslDocument.NameSpace,
				new SyveTia.Common.Xsl.Extension.ExslDocument(mDataDirectory, mResolver, mEmptyUri, smMemoryThreshold)
				);
			// Exec receives the caller's progress, the data directory and the 3600 timeout.
			ParamArgumentList.AddExtensionObject(
				SyveTia.Common.Xsl.Extension.Exec.NameSpace,
				new SyveTia.Common.Xsl.Extension.Exec(ParamProgress, mDataDirectory, timeOut)
				);
			ParamArgumentList.AddExtensionObject(
				SyveTia.Common.Xsl.Extension.MultiSearchReplaceExtension.NameSpace,
				new SyveTia.Common.Xsl.Extension.MultiSearchReplaceExtension()
				);
			ParamArgumentList.AddExtensionObject(
				SyveTia.Common.Xsl.Extension.NodeSet.NameSpace,
				new SyveTia.Common.Xsl.Extension.NodeSet()
				);
			ParamArgumentList.AddExtensionObject(
				SyveTia.Common.Xsl.Extension.Environment.NameSpace,
				new SyveTia.Common.Xsl.Extension.Environment()
				);
			ParamArgumentList.AddExtensionObject(
				SyveTia.Common.Xsl.Extension.ZipExtension.NameSpace,
				new SyveTia.Common.Xsl.Extension.ZipExtension()
				);
			ParamArgumentList.AddExtensionObject(
				SyveTia.Common.Xsl.Extension.StageInfo.NameSpace,
				new SyveTia.Common.Xsl.Extension.StageInfo()
				);
			ParamArgumentList.AddExtensionObject(
				SyveTia.Imaging.Xsl.Extension.Imaging.NameSpace,
				new SyveTia.Imaging.Xsl.Extension.Imaging(metafile, wasEvaluationPreview)
				);

		}

		/// <summary>
		/// Asks the mapper for every location "wwxmladapter:scripts" can map to. For each one that
		/// is an existing local directory, it collects the names of its immediate subfolders, with
		/// case ignored. For example, two locations holding "xsl"+"Python" and "XSL" yield the keys
		/// "xsl" and "Python", where the first spelling seen is kept. Each name is then turned into
		/// a "wwxmladapter:scripts/&lt;name&gt;" string.
		/// </summary>
		List<string> GetPossibleScriptEntryDirectoryUriStrings(IUriMapper uriMapper)
		{
			List<string> result = new List<string>();
			List<Uri> possibleUris = uriMapper.PossibleMappedUris("wwxmladapter:scripts");
			// use a dictionary to eliminate any duplicates
			Dictionary<string, string> possibleLocalPaths = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			// An exception raised while handling one location is swallowed, so a single unusable
			// location does not stop the scan of the others.
			foreach (Uri possibleUri in possibleUris)
			{
				try
				{
					// get the local path and use it to get all the folders (ie Python, XSL, etc.)
					string possibleDirectoryPath = possibleUri.LocalPath;
					if (LongPathIO.DirectoryExists(possibleDirectoryPath))
					{
						foreach (string possibleSubDirectoryPath in LongPathIO.GetDirectories(possibleDirectoryPath))
						{
							string possibleSubDirectoryName = Path.GetFileName(possibleSubDirectoryPath);
							// Only the keys matter. The value repeats the key so that the
							// dictionary acts as a case-insensitive set.
							if (!possibleLocalPaths.ContainsKey(possibleSubDirectoryName))
							{
								possibleLocalPaths.Add(possibleSubDirectoryName, possibleSubDirectoryName);
							}
						}
					}
				}
				catch
				{
				}
			}
			// Use the local paths to make URIs that will resolve when this path is placed at the end
			Uri possibleScriptUriAsUri = new Uri("wwxmladapter:scripts/dummy.component");
			// Relative resolution replaces the last segment of the base. The dummy file name is
			// replaced, and "scripts/" is kept. Resolving "xsl" against "wwxmladapter:scripts"
			// without the dummy would replace "scripts" instead.
			foreach (string possibleLocalPath in possibleLocalPaths.Keys)
			{
				try
				{
					// A name that cannot form a valid URI is skipped silently.
					result.Add(new Uri(possibleScriptUriAsUri, possibleLocalPath).ToString());
				}
				catch
				{
				}
			}
			return result;
		}

		/// <summary>
		/// For every candidate scripts subfolder, builds a URI, maps it through the script-entry
		/// resolver and keeps the local path if a file or directory exists there. The result
		/// therefore holds zero or more existing paths, in candidate order. With no components, the
		/// candidate folder itself is checked.
		/// </summary>
		internal List<string> GetScriptEntryPaths(params string[] pathComponents)
		{
			List<string> result = new List<string>();
			foreach (string possibleScriptEntryUriString in mPossibleScriptEntryUriStrings)
			{
				Uri possibleScriptEntryUri;
				if (pathComponents.Length == 0)
				{
					possibleScriptEntryUri = new Uri(possibleScriptEntryUriString);
				}
				else
				{
					// Each component is resolved against the previous result, so a component
					// replaces the last segment unless that segment ends in "/". For example, from
					// ".../xsl" the components ("common/", "a.xsl") give ".../xsl/common/a.xsl".
					// The components ("common", "a.xsl") give ".../xsl/a.xsl".
					possibleScriptEntryUri = new Uri(possibleScriptEntryUriString + "/dummy.component");
					foreach (string pathComponent in pathComponents)
					{
						possibleScriptEntryUri = new Uri(possibleScriptEntryUri, pathComponent);
					}
				}
				// A null mapping means the URI has no local counterpart, and that candidate is
				// skipped.
				Uri mappedPossibleScriptEntryUri = mScriptEntryResolver.ResolveAbsoluteUri(possibleScriptEntryUri.ToString());
				if (mappedPossibleScriptEntryUri != null)
				{
					string mappedPossibleScriptEntryPath = mappedPossibleScriptEntryUri.LocalPath;
					if (LongPathIO.FileExists(mappedPossibleScriptEntryPath))
					{
						result.Add(mappedPossibleScriptEntryPath);
					}
					else if (LongPathIO.DirectoryExists(mappedPossibleScriptEntryPath))
					{
						result.Add(mappedPossibleScriptEntryPath);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Builds "&lt;NormalLanguage&gt;/&lt;scriptName&gt;" relative to the mapping's
		/// DirectoryUriAsString and maps it to a local path. Because the resolution is relative,
		/// the directory's last segment is kept only when it ends with "/". For example, base
		/// "a:b/c/" gives "a:b/c/&lt;lang&gt;/&lt;name&gt;". The result is null when the resolver
		/// cannot map the URI, and the file's existence is not checked here.
		/// </summary>
		internal string GetScriptPath(ScriptMapInfo scriptMapInfo, string scriptName)
		{
			string result = null;
			Uri possibleScriptUri = new Uri(
				new Uri(scriptMapInfo.DirectoryUriAsString),
				string.Format("{0}/{1}", scriptMapInfo.NormalLanguage, scriptName)
				);
			Uri mappedPossibleScriptUri = mScriptEntryResolver.ResolveAbsoluteUri(possibleScriptUri.ToString());
			if (mappedPossibleScriptUri != null)
			{
				result = mappedPossibleScriptUri.LocalPath;
			}
			return result;
		}

		/// <summary>
		/// Sets the adapter up and reports whether every step finished. An OutOfMemoryException is
		/// rethrown. Any other exception is logged with its inner chain and makes the method return
		/// false, leaving the fields assigned so far in place.
		/// </summary>
		public bool Create(ISyveTiaApplication applicationInstance, Dictionary<string, string> paramConfiguration)
		{
			bool result = false;
			try
			{
				mApplication = applicationInstance as ISyveTiaLicensedApplication;
				Dictionary<string, string> configuration;
				// A null configuration means the static defaults. Either way the entries are
				// copied, so later edits to the caller's dictionary, or to the defaults, do not
				// reach this adapter.
				if (paramConfiguration != null)
				{
					configuration = paramConfiguration;
				}
				else
				{
					configuration = smDefaultConfiguration;
				}
				mConfiguration = new Dictionary<string, string>();
				foreach (KeyValuePair<string, string> pair in configuration)
				{
					mConfiguration[pair.Key] = pair.Value;
				}
				// Clearing the cache makes Checksum include the configuration just copied.
				mChecksum = null;
				string adapterAssemblyDirectory = FileUtil.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
				string adapterDataPath = PathWithCaching.Combine(adapterAssemblyDirectory, "xml");
				mEmptyUri = new Uri(PathWithCaching.Combine(adapterDataPath, "scripts", "common", "xsl", "empty.xml"));
				{
					// The loop guarantees a non-empty GUID. The folder is a fixed path under the
					// system temp directory ending in XmlAdapter and that GUID, so each instance
					// gets its own folder.
					Guid instanceGuid = Guid.Empty;
					while (instanceGuid == Guid.Empty)
					{
						instanceGuid = Guid.NewGuid();
					}
					mDataDirectory = PathWithCaching.Combine(Path.GetTempPath(), "SyveTia", "XmlAdapter", instanceGuid.ToString());
					if (!LongPathIO.DirectoryExists(mDataDirectory))
					{
						LongPathIO.CreateDirectory(mDataDirectory);
					}
				}

				// Requests for "wwxmladapter:" are rewritten to "wwadapter:xml/" and then mapped
				// by the host's IUriMapper. For example, "wwxmladapter:scripts" becomes
				// "wwadapter:xml/scripts".
				UriReplaceSchemeMapper replaceSchemeMapper = new UriReplaceSchemeMapper(SyveTiaContainerApplication.GetService<IUriMapper>());
				replaceSchemeMapper.RegisterReplacementSchemeUri("wwxmladapter", new Uri("wwadapter:xml/"));
				// The candidate list has to be built after the replacement scheme is registered,
				// because its lookup goes through that mapping.
				mPossibleScriptEntryUriStrings = GetPossibleScriptEntryDirectoryUriStrings(replaceSchemeMapper);
				mScriptEntryResolver = new MappingUrlResolver(replaceSchemeMapper, null);
				// ScriptMap and XmlCatalog are given this adapter only after the candidate list
				// and script-entry resolver exist. Any call they make back into
				// GetScriptEntryPaths or GetScriptPath therefore finds those fields set.
				mScriptMap = new ScriptMap(this);
				mXmlCatalog = new XmlCatalog(this, replaceSchemeMapper);
				// Built last because it wraps the catalog. The empty-document URI is its second
				// argument.
				mResolver = new MappingUrlResolver(mXmlCatalog, mEmptyUri);
				result = true;
			}
			catch (OutOfMemoryException)
			{
				throw;
			}
			catch (Exception exc)
			{
				HandleGenericException(exc);
			}
			

			return result;
		}

		/// <summary>
		/// Produces the preview images and their info file through the document's mapped script.
		/// Validate runs outside the try block, so a LicenseException reaches the caller instead of
		/// being logged. The info file is deleted first, so its existence afterwards shows that
		/// this run wrote it.
		/// </summary>
		public bool CreatePreviewImages(IProgress ParamProgress, string ParamDocumentPath, string ParamDocumentWIFPath, string ParamPreviewDirectoryPath, string ParamPreviewImagesInfoPath)
		{
			bool lResult = false;
			Validate();
			try
			{
				ScriptMapInfo scriptMapInfo = LookupScriptMapInfo(ParamDocumentPath);
				if (scriptMapInfo != null)
				{
					LongPathIO.DeleteFile(ParamPreviewImagesInfoPath);
					if (scriptMapInfo.Language == ScriptMapLanguage.IronPython)
					{
						// Python scripts read their inputs from these module globals. The names
						// match the XSL parameter names used in the other branch.
						Dictionary<string, object> globals = new Dictionary<string, object>();
						globals["ParameterDocumentPath"] = ParamDocumentPath;
						globals["ParameterDocumentWIFPath"] = ParamDocumentWIFPath;
						globals["ParameterPreviewDirectoryPath"] = ParamPreviewDirectoryPath;
						globals["ParameterPreviewImagesInfoPath"] = ParamPreviewImagesInfoPath;

						ExecutePythonFile(ParamProgress, scriptMapInfo, "create-preview-images.py", globals);
					}
					else if (scriptMapInfo.Language == ScriptMapLanguage.XSL)
					{
#pragma warning disable 618
						StageInfo progressInfoInit = new StageInfo();
#pragma warning disable 612
						StageInfo progressInfoExit = new StageInfo();
						// The Progress extension lives only as long as this using block and is
						// disposed once the transform is finished.
						using (SyveTia.Common.Xsl.Extension.Progress lExtension = new SyveTia.Common.Xsl.Extension.Progress(ParamProgress, smMemoryThreshold, false, progressInfoInit, progressInfoExit))
						{
						
							string create_preview_images_xsl = GetScriptPath(scriptMapInfo, "create-preview-images.xsl");
							string create_preview_images_debug_xml = PathWithCaching.Combine(mDataDirectory, "create-preview-images-debug.xml");

							try
							{
								// The stylesheet runs over an empty input document. It learns what
								// to do from its parameters, and it writes its real results to the
								// paths it is given.
								XslCompiledTransform transform = MakeLoadedTransform(create_preview_images_xsl);
								XsltArgumentList argumentList = new XsltArgumentList();
								AddExtensionObjects(argumentList, ParamProgress, lExtension);
								argumentList.AddParam("ParameterDocumentPath", "", ParamDocumentPath);
								argumentList.AddParam("ParameterDocumentWIFPath", "", ParamDocumentWIFPath);
								argumentList.AddParam("ParameterPreviewDirectoryPath", "", ParamPreviewDirectoryPath);
								argumentList.AddParam("ParameterPreviewImagesInfoPath", "", ParamPreviewImagesInfoPath);
								// Whatever the stylesheet emits on its main output goes to a debug
								// file in the data directory. That file is deleted in the finally
								// block.
								using (XmlTextWriter writer = MakeTransformWriter(create_preview_images_debug_xml))
								{
									using (XmlReader reader = MakeEmptyReader())
									{
										// Every xsl:message is logged as a warning while this
										// transform runs. The handler is detached afterwards.
										XsltMessageEncounteredEventHandler handler = new XsltMessageEncounteredEventHandler(Transform_XsltMessageEncountered); argumentList.XsltMessageEncountered += handler;
										try
										{
											transform.Transform(reader, argumentList, writer, mResolver);
										}
										finally
										{
											argumentList.XsltMessageEncountered -= handler;
										}
									}
								}
							}
							catch
							{
								Log.User.Error(Messages.ErrorProcessingXslTransformFormat(create_preview_images_xsl));
								throw;
							}
							finally
							{
								if (LongPathIO.FileExists(create_preview_images_debug_xml))
								{
									LongPathIO.DeleteFile(create_preview_images_debug_xml);
								}
							}
						}
					}
					// Success needs both the info file and a progress that was not aborted. An
					// aborted run reports false even if the file exists.
					if (LongPathIO.FileExists(ParamPreviewImagesInfoPath) && !ParamProgress.Abort)
					{
						lResult = true;
					}
				}
			}
			catch (OutOfMemoryException)
			{
				throw;
			}
			catch (Exception exc)
			{
				HandleGenericException(exc);
			}

			return lResult;
		}

		private void OnUpdateStatus(int min, int max, int current, string[] message)
		{
			if (UpdateStatus != null)
			{
				UpdateStatus(new StatusUpdateArgs(min, max, current, message));
			}
		}

		/// <summary>
		/// Logs an error when the configured DITA-OT version compares at or below "1.2" and a
		/// warning when it compares at or below "1.4". The comparison is an ordinal string
		/// comparison. For example, "1.2" gives an error, "1.3" gives a warning and the default
		/// "4.4" gives nothing. It only logs and never blocks the operation.
		/// DuplicateDocumentAndApplySettings is its only caller.
		/// </summary>
		private void DeprecationWarning(Dictionary<string, string> configuration)
		{
			string minimumVersion = "1.2";
			string deprecatedVersion = "1.4";
			if (!configuration.ContainsKey("dita-ot-version"))
			{
				return;
			}
			string ditaVersion = configuration["dita-ot-version"];
			if (string.Compare(ditaVersion, minimumVersion, StringComparison.OrdinalIgnoreCase) <= 0)
			{
				Log.User.Error(Messages.DITAOTVersionUnsupportedFormat(ditaVersion));
			}
			else if (string.Compare(ditaVersion,deprecatedVersion, StringComparison.OrdinalIgnoreCase) <= 0)
			{
				Log.User.Warn(Messages.DITAOTVersionDeprecatedFormat(ditaVersion));
			}
		}

			/// <summary>Duplicates a document and applies dynamic content settings.</summary>		
		public bool DuplicateDocumentAndApplySettings(IProgress ParamProgress, string ParamDocumentPath, string ParamDuplicateDocumentPath, 
			bool ParamReapplyListTemplates, IDictionary ParamVariables, IDictionary ParamConditions, IDictionary ParamConditionExpressions, IList ParamXrefFormats, string ParamType)
		{
			// Copies a document to a new path while applying variables, conditions and
			// cross-reference formats, using the mapped script. The duplicate path is deleted
			// first, and success needs that file to exist afterwards with the progress not
			// aborted. For the XSLTransformer mapping kind, the document is copied unchanged.
			bool lResult = false;
			Validate();
			DeprecationWarning(this.Configuration);
			try
			{
				ScriptMapInfo scriptMapInfo = LookupScriptMapInfo(ParamDocumentPath);
				if (scriptMapInfo != null)
				{
					LongPathIO.DeleteFile(ParamDuplicateDocumentPath);
					if (scriptMapInfo.Language == ScriptMapLanguage.IronPython)
					{
						Dictionary<string, object> globals = new Dictionary<string, object>();
						globals["ParameterDocumentPath"] = ParamDocumentPath;
						globals["ParameterDuplicateDocumentPath"] = ParamDuplicateDocumentPath;
						globals["ParameterReapplyListTemplates"] = ParamReapplyListTemplates;
						globals["ParameterVariables"] = ParamVariables;
						globals["ParameterConditions"] = ParamConditions;
						globals["ParameterXRefFormats"] = ParamXrefFormats;
						globals["ParameterType"] = ParamType;

						ExecutePythonFile(ParamProgress, scriptMapInfo, "duplicate-document-and-apply-settings.py", globals);
					}
					else if (scriptMapInfo.Language == ScriptMapLanguage.XSL)
					{
						StageInfo progressInfoInit = new StageInfo();
						StageInfo progressInfoExit = new StageInfo();
						using (SyveTia.Common.Xsl.Extension.Progress lExtension = new SyveTia.Common.Xsl.Extension.Progress(ParamProgress, smMemoryThreshold, false, progressInfoInit, progressInfoExit))
						{
							
							DuplicateAndApplySettingsXmlParams duplicateAndApplySettingsXmlParams;
							XmlSerializer xmlSerializer;
							ArrayList xrefs = new ArrayList();
							string duplicate_document_and_apply_settings_params_xml = PathWithCaching.Combine(mDataDirectory, "duplicate-document-and-apply-settings-params.xml");
							string duplicate_document_and_apply_settings_debug_xml = PathWithCaching.Combine(mDataDirectory, "duplicate-document-and-apply-settings-debug.xml");

							// The serializable parameter object is sized from the three
							// collections, so in this branch none of them may be null. A null
							// collection throws here, which the outer catch logs and turns into
							// false.
							duplicateAndApplySettingsXmlParams = new DuplicateAndApplySettingsXmlParams(ParamVariables.Count, ParamConditions.Count, ParamXrefFormats.Count);
							ParamVariables.CopyTo(duplicateAndApplySettingsXmlParams.mVariables, 0);
							ParamConditions.CopyTo(duplicateAndApplySettingsXmlParams.mConditions, 0);
							// Each item is cast to XRefReplacement and stored as a DictionaryEntry
							// of its format and its replacement format. An item of another type
							// throws InvalidCastException.
							foreach (XRefReplacement xReplace in ParamXrefFormats)
							{
								xrefs.Add(new DictionaryEntry(xReplace.Format, xReplace.ReplacementFormat));
							}
							xrefs.CopyTo(duplicateAndApplySettingsXmlParams.mXRefs, 0);
							// The parameter file is written in this namespace. The stylesheet
							// finds it through ParameterXmlParamsPath and deletes nothing; the
							// finally block removes it.
							xmlSerializer = new XmlSerializer(typeof(DuplicateAndApplySettingsXmlParams), "urn:SyveTia-XmlToolAdapter-Schema");
							using (TextWriter writer = new StreamWriter(duplicate_document_and_apply_settings_params_xml, false))
							{
								xmlSerializer.Serialize(writer, duplicateAndApplySettingsXmlParams);
								writer.Close();
							}

							string duplicate_document_and_apply_settings_xsl = GetScriptPath(scriptMapInfo, "duplicate-document-and-apply-settings.xsl");
							try
							{
								XslCompiledTransform transform = MakeLoadedTransform(duplicate_document_and_apply_settings_xsl);
								XsltArgumentList argumentList = new XsltArgumentList();
								AddExtensionObjects(argumentList, ParamProgress, lExtension);
								argumentList.AddParam("ParameterDocumentPath", "", ParamDocumentPath);
								argumentList.AddParam("ParameterDuplicateDocumentPath", "", ParamDuplicateDocumentPath);
								// This flag is passed as a bool, so the stylesheet sees an XPath
								// boolean. The PDF operations pass their single-file flag as text
								// instead.
								argumentList.AddParam("ParameterReapplyListTemplates", "", ParamReapplyListTemplates);
								argumentList.AddParam("ParameterType", "", ParamType);
								argumentList.AddParam("ParameterXmlParamsPath", "", duplicate_document_and_apply_settings_params_xml);
								using (XmlTextWriter writer = MakeTransformWriter(duplicate_document_and_apply_settings_debug_xml))
								{
									using (XmlReader reader = MakeEmptyReader())
									{
										XsltMessageEncounteredEventHandler handler = new XsltMessageEncounteredEventHandler(Transform_XsltMessageEncountered); argumentList.XsltMessageEncountered += handler; try { transform.Transform(reader, argumentList, writer, mResolver); } finally { argumentList.XsltMessageEncountered -= handler; }
									}
								}
							}
							catch
							{
								Log.User.Error(Messages.ErrorProcessingXslTransformFormat(duplicate_document_and_apply_settings_xsl));
								throw;
							}
							finally
							{
								if (LongPathIO.FileExists(duplicate_document_and_apply_settings_debug_xml))
								{
									LongPathIO.DeleteFile(duplicate_document_and_apply_settings_debug_xml);
								}
								if (LongPathIO.FileExists(duplicate_document_and_apply_settings_params_xml))
								{
									LongPathIO.DeleteFile(duplicate_document_and_apply_settings_params_xml);
								}
							}
						}
					}
					else if (scriptMapInfo.Language == ScriptMapLanguage.XSLTransformer)
					{
						// Simply copies the file from the source document path to the duplicate document path
						LongPathIO.CopyFile(ParamDocumentPath, ParamDuplicateDocumentPath);
					}

					// Shared by all three branches. An unknown mapping language leaves no file, so
					// it reports false.
					if (LongPathIO.FileExists(ParamDuplicateDocumentPath) && !ParamProgress.Abort)
					{
						lResult = true;
					}
				}
			}
			catch (OutOfMemoryException)
			{
				throw;
			}
			catch (Exception exc)
			{
				HandleGenericException(exc);
			}
			
			return lResult;
		}

		/// <summary>
		/// Writes PostScript for one image. The script mapping is chosen from the "path" entry of
		/// the attribute table. A missing or non-string entry yields null, which goes to
		/// LookupScriptMapInfo like any other path. The whole attribute table is passed to Python
		/// as is, and to XSL as a serialized parameter file.
		/// </summary>
		public bool GeneratePostScriptForImage(IProgress ParamProgress, Hashtable ParamAttributes, string ParamPostScriptPath)
		{  
			bool lResult = false;
			Validate();
			try
			{
				ScriptMapInfo scriptMapInfo = LookupScriptMapInfo(ParamAttributes["path"] as string);
				if (scriptMapInfo != null)
				{
					LongPathIO.DeleteFile(ParamPostScriptPath);
					if (scriptMapInfo.Language == ScriptMapLanguage.IronPython)
					{
						Dictionary<string, object> globals = new Dictionary<string, object>();
						globals["ParameterAttributes"] = ParamAttributes;
						globals["ParameterPostScriptPath"] = ParamPostScriptPath;

						ExecutePythonFile(ParamProgress, scriptMapInfo, "generate-postscript-for-image.py", globals);
					}
					else if (scriptMapInfo.Language == ScriptMapLanguage.XSL)
					{
#pragma warning disable 618
						StageInfo progressInfoInit = new StageInfo();
#pragma warning disable 612
						StageInfo progressInfoExit = new StageInfo();
						using (SyveTia.Common.Xsl.Extension.Progress lExtension = new SyveTia.Common.Xsl.Extension.Progress(ParamProgress, smMemoryThreshold, false, progressInfoInit, progressInfoExit))
						{
						GeneratePostscriptForImageXmlParams generatePostscriptForImageXmlParams;
						XmlSerializer xmlSerializer;
						string get_postscript_for_image_debug_xml = PathWithCaching.Combine(mDataDirectory, "get-postscript-for-image-debug.xml");
						string get_postscript_for_image_params_xml = PathWithCaching.Combine(mDataDirectory, "get-postscript-for-image-params.xml");
						// copy the vars from the param vars to the class so it can be serialized
						generatePostscriptForImageXmlParams = new GeneratePostscriptForImageXmlParams(ParamAttributes.Count);
						ParamAttributes.CopyTo(generatePostscriptForImageXmlParams.mAttributes, 0);
						xmlSerializer = new XmlSerializer(typeof(GeneratePostscriptForImageXmlParams), "urn:SyveTia-XmlToolAdapter-Schema");
						// A file left over from an earlier call is removed before the new
						// parameters are written.
						if (LongPathIO.FileExists(get_postscript_for_image_params_xml))
						{
							LongPathIO.DeleteFile(get_postscript_for_image_params_xml);
						}
						using (TextWriter writer = new StreamWriter(get_postscript_for_image_params_xml, false))
						{
							xmlSerializer.Serialize(writer, generatePostscriptForImageXmlParams);
							writer.Close();
						}

						string generate_postscript_for_image_xsl = GetScriptPath(scriptMapInfo, "generate-postscript-for-image.xsl");
						try
						{
							XslCompiledTransform transform = MakeLoadedTransform(generate_postscript_for_image_xsl);
							XsltArgumentList argumentList = new XsltArgumentList();
							AddExtensionObjects(argumentList, ParamProgress, lExtension);
							argumentList.AddParam("ParameterPostScriptPath", "", ParamPostScriptPath);
							argumentList.AddParam("ParameterXmlParamsPath", "", get_postscript_for_image_params_xml);
							using (XmlTextWriter writer = MakeTransformWriter(get_postscript_for_image_debug_xml))
							{
								using (XmlReader reader = MakeEmptyReader())
								{
									XsltMessageEncounteredEventHandler handler = new XsltMessageEncounteredEventHandler(Transform_XsltMessageEncountered); argumentList.XsltMessageEncountered += handler;
									try
									{
										transform.Transform(reader, argumentList, writer, mResolver);
									}
									finally
									{
										argumentList.XsltMessageEncountered -= handler;
									}
								}
							}
						}
						catch
						{
							Log.User.Error(Messages.ErrorProcessingXslTransformFormat(generate_postscript_for_image_xsl));
							throw;
						}
						finally
						{
							if (LongPathIO.FileExists(get_postscript_for_image_debug_xml))
							{
								LongPathIO.DeleteFile(get_postscript_for_image_debug_xml);
							}
							if (LongPathIO.FileExists(get_postscript_for_image_params_xml))
							{
								LongPathIO.DeleteFile(get_postscript_for_image_params_xml);
							}
						}
						}
					}
					// Success needs the PostScript file to exist and the progress not to be
					// aborted.
					if (LongPathIO.FileExists(ParamPostScriptPath) && !ParamProgress.Abort)
					{
						lResult = true;
					}
				}
			}
			catch (OutOfMemoryException)
			{
				throw;
			}
			catch (Exception exc)
			{
				HandleGenericException(exc);
			}

			return lResult;
		}

		/// <summary>
		/// Sizes the image before delegating to the three-argument overload. With no "image-path",
		/// it delegates at once and changes nothing. Otherwise, positive effective sizes are
		/// converted to points and stored as "width" and "height". For example, 192 × 96 px becomes
		/// 144 × 72 pt. These two entries stay in the caller's table after return; only
		/// "image-path" is put back.
		/// </summary>
		public bool GeneratePostScriptForImage(IProgress ParamProgress, Hashtable ParamAttributes, string ParamPostScriptPath, double ParamEffectiveWidthPx, double ParamEffectiveHeightPx)
		{
			// Intercept the image path — if it's SVG, inject dimensions and pass the modified SVG
			string imagePath = ParamAttributes["image-path"] as string;
			if (string.IsNullOrEmpty(imagePath))
			{
				return GeneratePostScriptForImage(ParamProgress, ParamAttributes, ParamPostScriptPath);
			}

			// Convert CSS px (96 dpi) → CSS pt (72 dpi) for SVG dimensions
			// 1 px = 0.75 pt at 96dpi/72dpi ratio
			double targetWidthPt = ParamEffectiveWidthPx * 72.0 / 96.0;
			double targetHeightPt = ParamEffectiveHeightPx * 72.0 / 96.0;

			if (targetWidthPt > 0 && targetHeightPt > 0)
			{
				ParamAttributes["width"] = string.Format(CultureInfo.InvariantCulture, "{0}pt", targetWidthPt);
				ParamAttributes["height"] = string.Format(CultureInfo.InvariantCulture, "{0}pt", targetHeightPt);
			}

			// Only SVG files are modified
			string svgTempPath = null;
			// The extension test ignores case, so ".SVG" also counts.
			bool isSVG = Path.GetExtension(imagePath).ToLowerInvariant() == ".svg";

			if (isSVG)
			{
				try
				{
					// Set width/height as attributes on the svg root element
					System.Xml.XmlDocument svgDoc = new System.Xml.XmlDocument();
					// Any failure while loading or saving the SVG is logged as a warning, and the
					// original image path is used unchanged.
					svgDoc.Load(imagePath);
					System.Xml.XmlElement svgRoot = svgDoc.DocumentElement;

					// The root is matched by local name only, so a namespaced svg root qualifies.
					// Nothing is written unless both sizes are positive.
					if (svgRoot != null && svgRoot.LocalName == "svg" && targetWidthPt > 0 && targetHeightPt > 0)
					{
						// SVG 1.1: only width/height as attributes — NO style attribute.
						svgRoot.SetAttribute("width", string.Format(CultureInfo.InvariantCulture, "{0}pt", targetWidthPt));
						svgRoot.SetAttribute("height", string.Format(CultureInfo.InvariantCulture, "{0}pt", targetHeightPt));
						// The resized SVG goes to a randomly named file in the temp folder.
						// "image-path" is switched to that file only for the inner call.
						svgTempPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".svg");
						svgDoc.Save(svgTempPath);
						ParamAttributes["image-path"] = svgTempPath;
						SyveTia.Common.Logging.Log.User.Info(string.Format(
							"XMLAdapter: SVG with Graphic Styles applied: {0:F2}pt × {1:F2}pt ({2:F2}px × {3:F2}px)",
							targetWidthPt, targetHeightPt, ParamEffectiveWidthPx, ParamEffectiveHeightPx));
					}
				}
				catch (Exception ex)
				{
					SyveTia.Common.Logging.Log.User.Warn(string.Format(
						"XMLAdapter: Failed SVG dimension injection, using original: {0}", ex.Message));
				}
			}

			// The finally block runs even when the inner call throws. It restores the caller's
			// "image-path" and deletes the temporary SVG, and a failed delete is ignored.
			try
			{
				return GeneratePostScriptForImage(ParamProgress, ParamAttributes, ParamPostScriptPath);
			}
			finally
			{
				// The caller's "image-path" is given back, then the temp SVG is cleaned up
				ParamAttributes["image-path"] = imagePath;
				try
				{
					if (svgTempPath != null && File.Exists(svgTempPath))
					{
						File.Delete(svgTempPath);
					}
				}
				catch { }
			}
		}

		/// <summary>
		/// Writes PostScript for a whole document and returns 1 on success or 0 otherwise. Unlike
		/// the other operations, each branch sets the result itself. A mapping that is neither
		/// IronPython nor XSL therefore yields 0, and the warning naming the original document is
		/// logged.
		/// </summary>
		public long GeneratePostScriptForPDF(IProgress ParamProgress, string ParamOriginalDocumentPath, string ParamDocumentPath, int ParamPageNumberOffset,
			bool ParamSingleFile, IDictionary ParamTocStyles, IDictionary ParamProjectFiles, string ParamPostScriptFilePath)
		{
			long success = 0;
			Validate();

			try
			{
				ScriptMapInfo scriptMapInfo = LookupScriptMapInfo(ParamDocumentPath);
				if (scriptMapInfo != null)
				{
					if (LongPathIO.FileExists(ParamPostScriptFilePath))
					{
						LongPathIO.DeleteFile(ParamPostScriptFilePath);
					}
					if (scriptMapInfo.Language == ScriptMapLanguage.IronPython)
					{
						Dictionary<string, object> globals = new Dictionary<string, object>();
						globals["ParameterOriginalDocumentPath"] = ParamOriginalDocumentPath;
						globals["ParameterDocumentPath"] = ParamDocumentPath;
						globals["ParameterPageNumberOffset"] = ParamPageNumberOffset;
						globals["ParameterSingleFile"] = ParamSingleFile;
						globals["ParameterTocStyles"] = ParamTocStyles;
						globals["ParameterProjectFiles"] = ParamProjectFiles;
						globals["ParameterPostScriptFilePath"] = ParamPostScriptFilePath;

						ExecutePythonFile(ParamProgress, scriptMapInfo, "generate-postscript-for-pdf.py", globals);

						if (LongPathIO.FileExists(ParamPostScriptFilePath) && !ParamProgress.Abort)
						{
							success = 1;
						}
					}
					else if (scriptMapInfo.Language == ScriptMapLanguage.XSL)
					{
						StageInfo progressInfoInit = new StageInfo();
						StageInfo progressInfoExit = new StageInfo();
						using (SyveTia.Common.Xsl.Extension.Progress lExtension = new SyveTia.Common.Xsl.Extension.Progress(ParamProgress, smMemoryThreshold, false, progressInfoInit, progressInfoExit))
						{
							
							GeneratePostscriptForPdfXmlParams generatePostscriptForPdfXmlParams;
							XmlSerializer xmlSerializer;
							string generate_postscript_for_pdf_debug_xml = PathWithCaching.Combine(mDataDirectory, "generate-postscript-for-pdf-debug.xml");
							string generate_postscript_for_pdf_params_xml = PathWithCaching.Combine(mDataDirectory, "generate-postscript-for-pdf-params.xml");

							// Both dictionaries must be non-null here. Their entries are copied as
							// DictionaryEntry items into the serializable parameter object.
							generatePostscriptForPdfXmlParams = new GeneratePostscriptForPdfXmlParams(ParamTocStyles.Count, ParamProjectFiles.Count);
							ParamTocStyles.CopyTo(generatePostscriptForPdfXmlParams.mTocStyles, 0);
							ParamProjectFiles.CopyTo(generatePostscriptForPdfXmlParams.mProjectFiles, 0);
							xmlSerializer = new XmlSerializer(typeof(GeneratePostscriptForPdfXmlParams), "urn:SyveTia-XmlToolAdapter-Schema");
							if (LongPathIO.FileExists(generate_postscript_for_pdf_params_xml))
							{
								LongPathIO.DeleteFile(generate_postscript_for_pdf_params_xml);
							}
							using (TextWriter writer = new StreamWriter(generate_postscript_for_pdf_params_xml, false))
							{
								xmlSerializer.Serialize(writer, generatePostscriptForPdfXmlParams);
								writer.Close();
							}
		
							string generate_postscript_for_pdf_xsl = GetScriptPath(scriptMapInfo, "generate-postscript-for-pdf.xsl");
							try
							{
								XslCompiledTransform transform = MakeLoadedTransform(generate_postscript_for_pdf_xsl);
								XsltArgumentList argumentList = new XsltArgumentList();
								AddExtensionObjects(argumentList, ParamProgress, lExtension);
								argumentList.AddParam("ParameterOriginalDocumentPath", "", ParamOriginalDocumentPath);
								argumentList.AddParam("ParameterDocumentPath", "", ParamDocumentPath);
								// The page offset and single-file flag go to the stylesheet as
								// text. bool.ToString yields "True" or "False", so a stylesheet
								// has to compare with that casing. This parameter is spelled
								// ParameterPostscriptFilePath, unlike the Python global
								// ParameterPostScriptFilePath.
								argumentList.AddParam("ParameterPageNumberOffset", "", ParamPageNumberOffset.ToString());
								argumentList.AddParam("ParameterPostscriptFilePath", "", ParamPostScriptFilePath);
								argumentList.AddParam("ParameterXmlParamsPath", "", generate_postscript_for_pdf_params_xml);
								argumentList.AddParam("ParameterSingleFile", "", ParamSingleFile.ToString());
								using (XmlTextWriter writer = MakeTransformWriter(generate_postscript_for_pdf_debug_xml))
								{
									using (XmlReader reader = MakeEmptyReader())
									{
										XsltMessageEncounteredEventHandler handler = new XsltMessageEncounteredEventHandler(Transform_XsltMessageEncountered); argumentList.XsltMessageEncountered += handler;
										try
										{
											transform.Transform(reader, argumentList, writer, mResolver);
										}
										finally
										{
											argumentList.XsltMessageEncountered -= handler;
										}
										// Checked right after the transform, inside the reader
										// scope. The file's existence and the progress state at
										// that moment decide the result.
										if (LongPathIO.FileExists(ParamPostScriptFilePath) && !ParamProgress.Abort)
										{
											success = 1;
										}
									}
								}
							}
							catch
							{
								Log.User.Error(Messages.ErrorProcessingXslTransformFormat(generate_postscript_for_pdf_xsl));
								throw;
							}
							finally
							{
								if (LongPathIO.FileExists(generate_postscript_for_pdf_debug_xml))
								{
									LongPathIO.DeleteFile(generate_postscript_for_pdf_debug_xml);
								}
								if (LongPathIO.FileExists(generate_postscript_for_pdf_params_xml))
								{
									LongPathIO.DeleteFile(generate_postscript_for_pdf_params_xml);
								}
							}
						}
					}
				}
			}
			catch (OutOfMemoryException)
			{
				throw;
			}
			catch (Exception exc)
			{
				HandleGenericException(exc);
			}

			if (success == 0)
			{
				// The message format receives the original document path, not the working copy.
				Log.User.Warn(string.Format(Messages.PDFPostScriptNotCreated, ParamOriginalDocumentPath));
			}

			return success;
		}

		/// <summary>
		/// Produces the PDF through the mapped script, applying the given PDF settings text. The
		/// XSL branch reuses the PostScript parameter type for the table-of-contents styles and
		/// project files, and it writes generate-pdf-* files in the data directory. If no PDF
		/// results, a warning naming the original document is logged and false is returned.
		/// </summary>
		public bool GeneratePDF(IProgress ParamProgress, string ParamOriginalDocumentPath, string ParamDocumentPath, bool ParamSingleFile,
			IDictionary ParamTocStyles, IDictionary ParamProjectFiles, string ParamPdfSettings, string ParamPdfFilePath)
		{
			bool result = false;
			Validate();

			try
			{
				ScriptMapInfo scriptMapInfo = LookupScriptMapInfo(ParamDocumentPath);
				if (scriptMapInfo != null)
				{
					if (LongPathIO.FileExists(ParamPdfFilePath))
					{
						LongPathIO.DeleteFile(ParamPdfFilePath);
					}
					if (scriptMapInfo.Language == ScriptMapLanguage.IronPython)
					{
						Dictionary<string, object> globals = new Dictionary<string, object>();
						globals["ParameterOriginalDocumentPath"] = ParamOriginalDocumentPath;
						globals["ParameterDocumentPath"] = ParamDocumentPath;
						globals["ParameterSingleFile"] = ParamSingleFile;
						globals["ParameterTocStyles"] = ParamTocStyles;
						globals["ParameterProjectFiles"] = ParamProjectFiles;
						globals["ParameterPdfSettings"] = ParamPdfSettings;
						globals["ParameterPdfFilePath"] = ParamPdfFilePath;

						ExecutePythonFile(ParamProgress, scriptMapInfo, "generate-pdf.py", globals);

						if (LongPathIO.FileExists(ParamPdfFilePath) && !ParamProgress.Abort)
						{
							result = true;
						}
					}
					else if (scriptMapInfo.Language == ScriptMapLanguage.XSL)
					{
						StageInfo progressInfoInit = new StageInfo();
						StageInfo progressInfoExit = new StageInfo();
						using (SyveTia.Common.Xsl.Extension.Progress lExtension = new SyveTia.Common.Xsl.Extension.Progress(ParamProgress, smMemoryThreshold, false, progressInfoInit, progressInfoExit))
						{
							GeneratePostscriptForPdfXmlParams generatePostscriptForPdfXmlParams;
							XmlSerializer xmlSerializer;
							string generate_pdf_debug_xml = PathWithCaching.Combine(mDataDirectory, "generate-pdf-debug.xml");
							string generate_pdf_params_xml = PathWithCaching.Combine(mDataDirectory, "generate-pdf-params.xml");

							generatePostscriptForPdfXmlParams = new GeneratePostscriptForPdfXmlParams(ParamTocStyles.Count, ParamProjectFiles.Count);
							ParamTocStyles.CopyTo(generatePostscriptForPdfXmlParams.mTocStyles, 0);
							ParamProjectFiles.CopyTo(generatePostscriptForPdfXmlParams.mProjectFiles, 0);
							xmlSerializer = new XmlSerializer(typeof(GeneratePostscriptForPdfXmlParams), "urn:SyveTia-XmlToolAdapter-Schema");
							using (TextWriter writer = new StreamWriter(generate_pdf_params_xml, false))
							{
								xmlSerializer.Serialize(writer, generatePostscriptForPdfXmlParams);
								writer.Close();
							}
							string generate_pdf_xsl = GetScriptPath(scriptMapInfo, "generate-pdf.xsl");
							try
							{
								XslCompiledTransform transform = MakeLoadedTransform(generate_pdf_xsl);
								XsltArgumentList argumentList = new XsltArgumentList();
								AddExtensionObjects(argumentList, ParamProgress, lExtension);
								argumentList.AddParam("ParameterOriginalDocumentPath", "", ParamOriginalDocumentPath);
								argumentList.AddParam("ParameterDocumentPath", "", ParamDocumentPath);
								argumentList.AddParam("ParameterPdfSettings", "", ParamPdfSettings);
								argumentList.AddParam("ParameterPdfFilePath", "", ParamPdfFilePath);
								argumentList.AddParam("ParameterXmlParamsPath", "", generate_pdf_params_xml);
								argumentList.AddParam("ParameterSingleFile", "", ParamSingleFile.ToString());
								using (XmlTextWriter writer = MakeTransformWriter(generate_pdf_debug_xml))
								{
									using (XmlReader reader = MakeEmptyReader())
									{
										XsltMessageEncounteredEventHandler handler = new XsltMessageEncounteredEventHandler(Transform_XsltMessageEncountered); argumentList.XsltMessageEncountered += handler;
										try
										{
											transform.Transform(reader, argumentList, writer, mResolver);
										}
										finally
										{
											argumentList.XsltMessageEncountered -= handler;
										}
										if (LongPathIO.FileExists(ParamPdfFilePath) && !ParamProgress.Abort)
										{
											result = true;
										}
									}
								}
							}
							catch
							{
								Log.User.Error(Messages.ErrorProcessingXslTransformFormat(generate_pdf_xsl));
								throw;
							}
							finally
							{
								if (LongPathIO.FileExists(generate_pdf_debug_xml))
								{
									LongPathIO.DeleteFile(generate_pdf_debug_xml);
								}
								if (LongPathIO.FileExists(generate_pdf_params_xml))
								{
									LongPathIO.DeleteFile(generate_pdf_params_xml);
								}
							}
						}
					}
				}
			}
			catch (OutOfMemoryException)
			{
				throw;
			}
			catch (Exception exc)
			{
				HandleGenericException(exc);
			}

			if (!result)
			{
				Log.User.Warn(string.Format(Messages.PDFNotCreated, ParamOriginalDocumentPath));
			}

			return result;
		}

		/// <summary>
		/// Delegates with the same arguments, so it behaves exactly like GeneratePDF.
		/// </summary>
		public bool GeneratePDFWithSaveAs(IProgress ParamProgress, string ParamOriginalDocumentPath, string ParamDocumentPath, bool ParamSingleFile,
			IDictionary ParamTocStyles, IDictionary ParamProjectFiles, string ParamPdfSettings, string ParamPdfFilePath)
		{
			return GeneratePDF(ParamProgress, ParamOriginalDocumentPath, ParamDocumentPath, ParamSingleFile, ParamTocStyles,
				ParamProjectFiles, ParamPdfSettings, ParamPdfFilePath);
		}

		/// <summary>
		/// Logs the text of each xsl:message from a running transform as a user warning.
		/// </summary>
		void Transform_XsltMessageEncountered(object sender, XsltMessageEncounteredEventArgs messageEvent)
		{
			Log.User.Warn(messageEvent.Message);
		}

		/// <summary>
		/// Writes the document's XML output through the mapped script. The XSL branch names the
		/// output parameter ParameterOutputPath, while the Python global is ParameterXmlPath. For
		/// the XSLTransformer kind, an external process does the work. In every case, success is
		/// judged afterwards by the output file and the abort flag.
		/// </summary>
		public bool GenerateXML(IProgress ParamProgress, string ParamDocumentPath, string ParamOriginalDocumentPath, string ParamXmlPath)
		{
			bool lResult = false;
			Validate();
			try
			{
				ScriptMapInfo scriptMapInfo = LookupScriptMapInfo(ParamDocumentPath);
				if (scriptMapInfo != null)
				{
					LongPathIO.DeleteFile(ParamXmlPath);
					if (scriptMapInfo.Language == ScriptMapLanguage.IronPython)
					{
						Dictionary<string, object> globals = new Dictionary<string, object>();
						globals["ParameterDocumentPath"] = ParamDocumentPath;
						globals["ParameterOriginalDocumentPath"] = ParamOriginalDocumentPath;
						globals["ParameterXmlPath"] = ParamXmlPath;

						ExecutePythonFile(ParamProgress, scriptMapInfo, "generate-xml.py", globals);
					}
					else if (scriptMapInfo.Language == ScriptMapLanguage.XSL)
					{
						StageInfo progressInfoInit = new StageInfo();
						StageInfo progressInfoExit = new StageInfo();
						using (SyveTia.Common.Xsl.Extension.Progress lExtension = new SyveTia.Common.Xsl.Extension.Progress(ParamProgress, smMemoryThreshold, false, progressInfoInit, progressInfoExit))
						{
							string generate_xml_xsl = GetScriptPath(scriptMapInfo, "generate-xml.xsl");
							string generate_xml_debug_xml = PathWithCaching.Combine(mDataDirectory, "generate-xml-debug.xml");

							try
							{
								XslCompiledTransform transform = MakeLoadedTransform(generate_xml_xsl);
								XsltArgumentList argumentList = new XsltArgumentList();
								AddExtensionObjects(argumentList, ParamProgress, lExtension);
								argumentList.AddParam("ParameterDocumentPath", "", ParamDocumentPath);
								argumentList.AddParam("ParameterOriginalDocumentPath", "", ParamOriginalDocumentPath);
								argumentList.AddParam("ParameterOutputPath", "", ParamXmlPath);
								using (XmlTextWriter writer = MakeTransformWriter(generate_xml_debug_xml))
								{
									using (XmlReader reader = MakeEmptyReader())
									{
										XsltMessageEncounteredEventHandler handler = new XsltMessageEncounteredEventHandler(Transform_XsltMessageEncountered); argumentList.XsltMessageEncountered += handler;
										try
										{
											transform.Transform(reader, argumentList, writer, mResolver);
										}
										finally
										{
											argumentList.XsltMessageEncountered -= handler;
										}
									}
								}
							}
							catch
							{
								Log.User.Error(Messages.ErrorProcessingXslTransformFormat(generate_xml_xsl));
								throw;
							}
							finally
							{
								if (LongPathIO.FileExists(generate_xml_debug_xml))
								{
									LongPathIO.DeleteFile(generate_xml_debug_xml);
								}
							}
						}
					}
					else if (scriptMapInfo.Language == ScriptMapLanguage.XSLTransformer)
					{
						Dictionary<string, object> globals = new Dictionary<string, object>();
						// The stylesheet location is the mapping directory joined with
						// xsl/transform.xsl and mapped to a local path. If the resolver returns
						// null, reading LocalPath throws, and the outer catch turns that into
						// false.
						var transformXsl = mScriptEntryResolver.ResolveAbsoluteUri(Path.Combine(scriptMapInfo.DirectoryUriAsString, "xsl", "transform.xsl"));
						globals["ParameterTransformPath"] = transformXsl.LocalPath;
						globals["ParameterFilePath"] = ParamDocumentPath;
						globals["ParameterOutputFilePath"] = ParamXmlPath;
						globals["ParameterOriginalDocumentPath"] = ParamOriginalDocumentPath;

						this.XSLTransformWithExecutable(globals);
					}

					if (LongPathIO.FileExists(ParamXmlPath) && !ParamProgress.Abort)
					{
						lResult = true;
					}
				}
			}
			catch (OutOfMemoryException)
			{
				throw;
			}
			catch (Exception exc)
			{
				HandleGenericException(exc);
			}

			return lResult;
		}

		/// <summary>
		/// Fills the caller's list with the paths of the files that make up a book. Success is
		/// judged by the list's total Count, so entries the caller added beforehand also count. Any
		/// mapping that is neither IronPython nor XSL leaves the result false.
		/// </summary>
		public bool GetBookComponents(IProgress ParamProgress, string ParamDocumentPath, IList ParamFilesList)
		{
			bool result = false;
			Validate();
			try
			{
				ScriptMapInfo scriptMapInfo = LookupScriptMapInfo(ParamDocumentPath);
				if (scriptMapInfo != null)
				{
					if (scriptMapInfo.Language == ScriptMapLanguage.IronPython)
					{
						Dictionary<string, object> globals = new Dictionary<string, object>();
						globals["ParameterDocument"] = ParamDocumentPath;
						globals["ParameterFilesList"] = ParamFilesList;

						ExecutePythonFile(ParamProgress, scriptMapInfo, "get-book-components.py", globals);

						if (ParamFilesList.Count > 0 && !ParamProgress.Abort)
						{
							result = true;
						}
					}
					else if (scriptMapInfo.Language == ScriptMapLanguage.XSL)
					{
						StageInfo progressInfoInit = new StageInfo();
						StageInfo progressInfoExit = new StageInfo();
						using (SyveTia.Common.Xsl.Extension.Progress lExtension = new SyveTia.Common.Xsl.Extension.Progress(ParamProgress, smMemoryThreshold, false, progressInfoInit, progressInfoExit))
						{
							
							string get_book_components_xsl = GetScriptPath(scriptMapInfo, "get-book-components.xsl");
							string get_book_components_debug_xml = PathWithCaching.Combine(mDataDirectory, "get-book-components-debug.xml");

							try
							{
								XslCompiledTransform transform = MakeLoadedTransform(get_book_components_xsl);
								XsltArgumentList argumentList = new XsltArgumentList();
								AddExtensionObjects(argumentList, ParamProgress, lExtension);
								argumentList.AddParam("ParameterDocumentPath", "", ParamDocumentPath);
								using (XmlTextWriter writer = MakeTransformWriter(get_book_components_debug_xml))
								{
									using (XmlReader reader = MakeEmptyReader())
									{
										XsltMessageEncounteredEventHandler handler = new XsltMessageEncounteredEventHandler(Transform_XsltMessageEncountered); argumentList.XsltMessageEncountered += handler; try { transform.Transform(reader, argumentList, writer, mResolver); } finally { argumentList.XsltMessageEncountered -= handler; }
									}
								}
								// Here the transform's main output is the result, not just debug
								// data. It is parsed only after the writer has been disposed, so
								// the file is complete on disk.
								XPathDocument doc = new XPathDocument(get_book_components_debug_xml);
								// Matches by local name, so any namespace prefix works. A File
								// element without a path attribute adds an empty string, because
								// GetAttribute returns empty when the attribute is missing.
								XPathNodeIterator pathIterator = doc.CreateNavigator().Select("/node()[local-name() = 'XmlToolAdapter']/node()[local-name() = 'File']");
								while (pathIterator.MoveNext())
								{
									string pathValue = pathIterator.Current.GetAttribute("path", "");
									ParamFilesList.Add(pathValue);
								}
								if (ParamFilesList.Count > 0 && !ParamProgress.Abort)
								{
									result = true;
								}
							}
							catch
							{
								Log.User.Error(Messages.ErrorProcessingXslTransformFormat(get_book_components_xsl));
								throw;
							}
							finally
							{
								if (LongPathIO.FileExists(get_book_components_debug_xml))
								{
									LongPathIO.DeleteFile(get_book_components_debug_xml);
								}
							}
						}
					}
				}
			}
			catch (OutOfMemoryException)
			{
				throw;
			}
			catch (Exception exc)
			{
				HandleGenericException(exc);
			}

			return result;
		}

		public bool GetFileIncludes(string documentPath, IList includes)
		{
			return false;
		}

		/// <summary>
		/// Any document whose book components come back non-empty is treated as a document set.
		/// Every other outcome, including an unmapped document or a logged failure, means a single
		/// file. The full GetBookComponents run happens here, including its license check.
		/// </summary>
		public DocumentEntry.DocumentType GetDocumentType(IProgress progress, string documentPath)
		{
			DocumentEntry.DocumentType result;
			ArrayList docIncludes = new ArrayList();
			if (GetBookComponents(progress, documentPath, docIncludes))
			{
				result = DocumentEntry.DocumentType.DocumentTypeDocumentSet;
			}
			else
			{
				result = DocumentEntry.DocumentType.DocumentTypeSingleFile;
			}
			return result;
		}

		/// <summary>
		/// Collects conditions, variables, styles, marker types, page styles and cross-references
		/// from the listed files into the caller's collections. The first path chooses the script
		/// mapping for all of them, so an empty list throws inside the try block and yields false.
		/// Success depends only on the progress not being aborted.
		/// </summary>
		public bool GetDocumentComponents(IProgress ParamProgress, IList ParamFilePathList, IDictionary ParamConditionsHash, IDictionary ParamConditionExpressionsHash,
			IDictionary ParamVariablesHash, IDictionary ParamParagraphStylesHash, IDictionary ParamCharacterStylesHash, IDictionary ParamTableStylesHash,
			IDictionary ParamMarkerTypesHash, IDictionary ParamGraphicStylesHash, IDictionary ParamPageStylesHash, IList ParamXrefsList)
		{
			bool lResult = false;
			Validate();
			try
			{
				ScriptMapInfo scriptMapInfo = LookupScriptMapInfo(ParamFilePathList[0] as string);
				if (scriptMapInfo != null)
				{
					if (scriptMapInfo.Language == ScriptMapLanguage.IronPython)
					{
						Dictionary<string, object> globals = new Dictionary<string, object>();
						globals["ParameterFilePathList"] = ParamFilePathList;
						globals["ParameterConditionsHash"] = ParamConditionsHash;
						globals["ParameterVariablesHash"] = ParamVariablesHash;
						globals["ParameterParagraphStylesHash"] = ParamParagraphStylesHash;
						globals["ParameterCharacterStylesHash"] = ParamCharacterStylesHash;
						globals["ParameterTableStylesHash"] = ParamTableStylesHash;
						globals["ParameterMarkerTypesHash"] = ParamMarkerTypesHash;
						globals["ParameterGraphicStylesHash"] = ParamGraphicStylesHash;
						globals["ParameterPageStylesHash"] = ParamPageStylesHash;
						globals["ParameterXrefsList"] = ParamXrefsList;

						ExecutePythonFile(ParamProgress, scriptMapInfo, "get-document-components.py", globals);

						if (!ParamProgress.Abort)
						{
							lResult = true;
						}
					}
					else if (scriptMapInfo.Language == ScriptMapLanguage.XSL)
					{
						StageInfo progressInfoInit = new StageInfo();
						StageInfo progressInfoExit = new StageInfo();
						using (SyveTia.Common.Xsl.Extension.Progress lExtension = new SyveTia.Common.Xsl.Extension.Progress(ParamProgress, smMemoryThreshold, false, progressInfoInit, progressInfoExit))
						{

							DocumentComponentsXmlParams documentComponentsXmlParams;
							XmlSerializer xmlSerializer;
							ArrayList xrefs = new ArrayList();
							string document_components_filelist_xml = PathWithCaching.Combine(mDataDirectory, "get-document-components-filelist.xml");
							string document_components_params_xml = PathWithCaching.Combine(mDataDirectory, "get-document-components-params.xml");
							string document_components_result_xml = PathWithCaching.Combine(mDataDirectory, "get-document-components-result.xml");
							string document_components_output_xml = PathWithCaching.Combine(mDataDirectory, "get-document-components-output.xml");

							// The file list is written in the same XmlToolAdapter/File shape that
							// GetBookComponents reads back.
							SerializeFileList(ParamFilePathList, document_components_filelist_xml);
							// Null collections are allowed in this branch. They count as 0 entries
							// and are skipped when copying and when results are routed back.
							documentComponentsXmlParams = new DocumentComponentsXmlParams(
								ParamConditionsHash != null ? ParamConditionsHash.Count : 0,
								ParamVariablesHash != null ? ParamVariablesHash.Count : 0,
								ParamParagraphStylesHash != null ? ParamParagraphStylesHash.Count : 0,
								ParamCharacterStylesHash != null ? ParamCharacterStylesHash.Count : 0,
								ParamTableStylesHash != null ? ParamTableStylesHash.Count : 0,
								ParamMarkerTypesHash != null ? ParamMarkerTypesHash.Count : 0,
								ParamGraphicStylesHash != null ? ParamGraphicStylesHash.Count : 0,
								ParamPageStylesHash != null ? ParamPageStylesHash.Count : 0,
								ParamXrefsList != null ? ParamXrefsList.Count : 0
								);
							if (ParamConditionsHash != null)
							{
								ParamConditionsHash.CopyTo(documentComponentsXmlParams.mConditions, 0);
							}
							if (ParamVariablesHash != null)
							{
								ParamVariablesHash.CopyTo(documentComponentsXmlParams.mVariables, 0);
							}
							if (ParamParagraphStylesHash != null)
							{
								ParamParagraphStylesHash.CopyTo(documentComponentsXmlParams.mParagraphStyles, 0);
							}
							if (ParamCharacterStylesHash != null)
							{
								ParamCharacterStylesHash.CopyTo(documentComponentsXmlParams.mCharacterStyles, 0);
							}
							if (ParamTableStylesHash != null)
							{
								ParamTableStylesHash.CopyTo(documentComponentsXmlParams.mTableStyles, 0);
							}
							if (ParamMarkerTypesHash != null)
							{
								ParamMarkerTypesHash.CopyTo(documentComponentsXmlParams.mMarkerTypes, 0);
							}
							if (ParamGraphicStylesHash != null)
							{
								ParamGraphicStylesHash.CopyTo(documentComponentsXmlParams.mGraphicStyles, 0);
							}
							if (ParamPageStylesHash != null)
							{
								ParamPageStylesHash.CopyTo(documentComponentsXmlParams.mPageStyles, 0);
							}
							if (ParamXrefsList != null)
							{
								foreach (XRefReplacement xReplace in ParamXrefsList)
								{
									xrefs.Add(new DictionaryEntry(xReplace.Format, xReplace.ReplacementFormat));
								}
								xrefs.CopyTo(documentComponentsXmlParams.mXRefs, 0);
							}
							xmlSerializer = new XmlSerializer(typeof(DocumentComponentsXmlParams), "urn:SyveTia-XmlToolAdapter-Schema");
							using (TextWriter writer = new StreamWriter(document_components_params_xml, false))
							{
								xmlSerializer.Serialize(writer, documentComponentsXmlParams);
								writer.Close();
							}

							string document_components_xsl = GetScriptPath(scriptMapInfo, "get-document-components.xsl");
							try
							{
								XslCompiledTransform transform = MakeLoadedTransform(document_components_xsl);
								XsltArgumentList argumentList = new XsltArgumentList();
								AddExtensionObjects(argumentList, ParamProgress, lExtension);
								argumentList.AddParam("ParameterFileListPath", "", document_components_filelist_xml);
								argumentList.AddParam("ParameterXmlParamsPath", "", document_components_params_xml);
								// Results come back through a separate result file named by this
								// parameter. The transform's main output goes to a file that is
								// only deleted.
								argumentList.AddParam("ParameterResultPath", "", document_components_result_xml);
								using (XmlTextWriter writer = MakeTransformWriter(document_components_output_xml))
								{
									using (XmlReader reader = MakeEmptyReader())
									{
										XsltMessageEncounteredEventHandler handler = new XsltMessageEncounteredEventHandler(Transform_XsltMessageEncountered); argumentList.XsltMessageEncountered += handler;
										try
										{
											transform.Transform(reader, argumentList, writer, mResolver);
										}
										finally
										{
											argumentList.XsltMessageEncountered -= handler;
										}
									}
								}
								XPathDocument doc = new XPathDocument(document_components_result_xml);
								// Each child of the root is named after a parameter field, such as
								// mVariables. Each of its children carries Key and Value children.
								// For example, an mVariables entry with Key "Product" and Value
								// "X" sets ParamVariablesHash["Product"] to "X".
								XPathNodeIterator nodeIterator = doc.CreateNavigator().Select("/*[local-name() = 'XmlToolAdapter']/node()");
								while (nodeIterator.MoveNext())
								{
									string rootName = nodeIterator.Current.LocalName;
									XPathNodeIterator componentIterator = nodeIterator.Current.Select("./node()");
									while (componentIterator.MoveNext())
									{
										// A missing Key or Value stays as an empty string, so that
										// pair is still added.
										string resultKey = string.Empty;
										string resultValue = string.Empty;
										XPathNodeIterator keyValueIterator = componentIterator.Current.Select("./node()");
										while (keyValueIterator.MoveNext())
										{
											if (keyValueIterator.Current.LocalName == "Key")
											{
												resultKey = keyValueIterator.Current.Value;
											}
											else if (keyValueIterator.Current.LocalName == "Value")
											{
												resultValue = keyValueIterator.Current.Value;
											}
										}
										// Group names that match no case are ignored. Dictionary
										// groups overwrite earlier keys, while mXRefs entries are
										// appended.
										switch (rootName)
										{
											case "mConditions":
												if (ParamConditionsHash != null)
												{
													AddComponents(ParamConditionsHash, resultKey, resultValue);
												}
												break;
											case "mVariables":
												if (ParamVariablesHash != null)
												{
													AddComponents(ParamVariablesHash, resultKey, resultValue);
												}
												break;
											case "mParagraphStyles":
												if (ParamParagraphStylesHash != null)
												{
													AddComponents(ParamParagraphStylesHash, resultKey, resultValue);
												}
												break;
											case "mCharacterStyles":
												if (ParamCharacterStylesHash != null)
												{
													AddComponents(ParamCharacterStylesHash, resultKey, resultValue);
												}
												break;
											case "mTableStyles":
												if (ParamTableStylesHash != null)
												{
													AddComponents(ParamTableStylesHash, resultKey, resultValue);
												}
												break;
											case "mMarkerTypes":
												if (ParamMarkerTypesHash != null)
												{
													AddComponents(ParamMarkerTypesHash, resultKey, resultValue);
												}
												break;
											case "mGraphicStyles":
												if (ParamGraphicStylesHash != null)
												{
													AddComponents(ParamGraphicStylesHash, resultKey, resultValue);
												}
												break;
											case "mPageStyles":
												if (ParamPageStylesHash != null)
												{
													AddComponents(ParamPageStylesHash, resultKey, resultValue);
												}
												break;
											case "mXRefs":
												if (ParamXrefsList != null)
												{
													AddXRefPairToList(ParamXrefsList, resultKey, resultValue);
												}
												break;
										}
									}
								}
								// Success does not require any components to have been found.
								if (!ParamProgress.Abort)
								{
									lResult = true;
								}
							}
							catch
							{
								Log.User.Error(Messages.ErrorProcessingXslTransformFormat(document_components_xsl));
								throw;
							}
							finally
							{
								// All four working files are removed whether the transform
								// succeeded or threw.
								if (LongPathIO.FileExists(document_components_output_xml))
								{
									LongPathIO.DeleteFile(document_components_output_xml);
								}
								if (LongPathIO.FileExists(document_components_params_xml))
								{
									LongPathIO.DeleteFile(document_components_params_xml);
								}
								if (LongPathIO.FileExists(document_components_filelist_xml))
								{
									LongPathIO.DeleteFile(document_components_filelist_xml);
								}
								if (LongPathIO.FileExists(document_components_result_xml))
								{
									LongPathIO.DeleteFile(document_components_result_xml);
								}
							}
						}
					}
				}
			}
			catch (OutOfMemoryException)
			{
				throw;
			}
			catch (Exception exc)
			{
				HandleGenericException(exc);
			}

			return lResult;
		}

		public string Name
		{
			get
			{
				return smToolName;
			}
		}

		/// <summary>
		/// Starts a process for the document path and reports true once that call returns without
		/// throwing. A missing file gives false without trying. A start failure is written to the
		/// trace and also gives false.
		/// </summary>
		public bool NavigateDiscussion(string docPath, string uniqueID)
		{
			bool bResult = false;
			if (LongPathIO.FileExists(docPath))
			{
				try
				{
					using (System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(docPath)))
					{
					
						bResult = true;
					}
				}
				catch (Exception ex)
				{
					Trace.WriteLine(ex.Message);
				}
			}
			return bResult;
		}

		public bool ReanchorDiscussion(out string uniquePath, out string uniqueID)
		{
			uniquePath = string.Empty;
			uniqueID = string.Empty;
			return false;
		}

		/// <summary>
		/// Returns the shared static dictionary itself, not a copy.
		/// </summary>
		public Dictionary<string, string> DefaultConfiguration
		{
			get
			{
				return smDefaultConfiguration;
			}
		}

		/// <summary>
		/// The live dictionary that Create filled. It is read by Checksum and handed to every
		/// AdapterConfiguration extension.
		/// </summary>
		public Dictionary<string, string> Configuration
		{
			get
			{
				return this.mConfiguration;
			}
		}

		public void Stop()
		{
			mStop = true;
		}

		public bool Stopped()
		{
			return mStop;
		}

		/// <summary>
		/// False until a Validate call has stored a license, and false again after disposal.
		/// </summary>
		public bool EvaluationLicense
		{
			get
			{
				bool result = false;
				if (mLicense != null)
				{
					result = mLicense.IsEvaluationKey;
				}
				return result;
			}
		}

		public bool TemporaryLicense
		{
			get
			{
				bool result = false;
				if (mLicense != null)
				{
					result = mLicense.IsTemporary;
				}
				return result;
			}
		}

		public bool UpdateUniqueIDs(string docPath, Hashtable uniqueIDsHash)
		{
			return true;
		}

		public ISyveTiaLicensedApplication Application
		{
			get
			{
				return mApplication;
			}
		}

		public int PluginID
		{
			get
			{
				return mPluginID;
			}
		}

		public int PluginVersion
		{
			get
			{
				return mPluginVersion;
			}
		}

		public string ProductName
		{
			get
			{
				// This value is used to tell the user what Adapter caused any licensing errors that may have occurred
				return Messages.XmlAdapterProductName;
			}
		}

		/// <summary>
		/// Returns true or throws, and never returns false. The first success stores the license,
		/// so later calls return at once. Both a refusal from LicenseManager and a result that is
		/// not a RuntimeLicense surface as a LicenseException carrying the adapter's message. In
		/// the refusal case, the original exception is attached as the inner exception.
		/// </summary>
		public bool Validate()
		{
			bool result;
			if (mLicense != null)
			{
				result = true;
			}
			else
			{
				try
				{
					mLicense = LicenseManager.Validate(typeof(XmlAdapter), this) as RuntimeLicense;
					if (mLicense != null)
					{
						result = true;
					}
					else
					{
						throw new LicenseException(typeof(XmlAdapter), this, Messages.XmlAdapterLicenseException);
					}
				}
				catch (OutOfMemoryException)
				{
					throw;
				}
#pragma warning disable 0168
				catch (LicenseException e)
				{
					mLicense = null;
					throw new LicenseException(typeof(XmlAdapter), this, Messages.XmlAdapterLicenseException, e);
				}
#pragma warning restore 0168
			}

			return result;
		}

		/// <summary>
		/// On explicit disposal, the license is released and the whole data directory is removed
		/// recursively. The license field is cleared in either case, so a later Validate would have
		/// to obtain a new one.
		/// </summary>
		protected override void OnDispose(bool disposing)
		{
			if (disposing)
			{      
				if (mLicense != null)
				{
					mLicense.Dispose();
				}
				if (LongPathIO.DirectoryExists(mDataDirectory))
				{
					FileUtil.DeleteDirectory(mDataDirectory, true, false);
				}
			}
			mLicense = null;
		}

		/// <summary>
		/// Sets the entry through the indexer, so a repeated key overwrites its earlier value. A
		/// failure, such as a read-only dictionary, is logged and swallowed, so routing continues
		/// with the next component.
		/// </summary>
		void AddComponents(IDictionary ParamHash, string ParamKey, string ParamValue)
		{
			try
			{
				ParamHash[ParamKey] = ParamValue;
			}
			catch (OutOfMemoryException)
			{
				throw;
			}
			catch (Exception exc)
			{
				HandleGenericException(exc);
			}
		}

		/// <summary>
		/// Appends a DocumentXRef for each pair, so duplicate pairs are kept. A failure is logged
		/// and swallowed, like in AddComponents.
		/// </summary>
		void AddXRefPairToList(IList ParamList, string ParamName, string ParamValue)
		{
			try
			{
				ParamList.Add(new DocumentXRef(ParamName, ParamValue));
			}
			catch (OutOfMemoryException)
			{
				throw;
			}
			catch (Exception exc)
			{
				HandleGenericException(exc);
			}
		}

		/// <summary>
		/// Writes a wwxta:XmlToolAdapter root with one wwxta:File element per path, holding the
		/// path in an unqualified "path" attribute. Each item is cast to string, so an item of any
		/// other type throws InvalidCastException.
		/// </summary>
		void SerializeFileList(IList ParamFilePathList, string ParamPath) {
			XmlDocument lDoc = new XmlDocument();
			XmlNode lRoot = lDoc.CreateElement("wwxta", "XmlToolAdapter", "urn:SyveTia-XmlToolAdapter-Schema");
			foreach (string lParamPath in ParamFilePathList)
			{
				XmlNode lFile = lDoc.CreateElement("wwxta", "File", "urn:SyveTia-XmlToolAdapter-Schema");
				XmlAttribute lFilePath = lDoc.CreateAttribute("path");
				lFilePath.Value = lParamPath;
				lFile.Attributes.Append(lFilePath);
				lRoot.AppendChild(lFile);
			}
			lDoc.AppendChild(lRoot);
			using (TextWriter writer = new StreamWriter(ParamPath))
			{
				lDoc.Save(writer);
				writer.Close();
			}
		}
	
		/// <summary>
		/// Describes the document with XmlInfo and asks the script map for a matching entry. If
		/// reading the document fails, each message in the exception chain is logged. An XmlInfo of
		/// four empty strings is then used instead, so Find still runs and its answer for that
		/// empty description decides the outcome.
		/// </summary>
		ScriptMapInfo LookupScriptMapInfo(string pPath)
		{
			XmlInfo xmlInfo;
			try
			{
				xmlInfo = new XmlInfo(pPath);
			}
			catch (Exception ex)
			{
				for (Exception exIt = ex;
					exIt != null;
					exIt = exIt.InnerException)
				{
					Log.User.Error(exIt.Message);
				}
				xmlInfo = new XmlInfo(string.Empty, string.Empty, string.Empty, string.Empty);
			}

			return mScriptMap.Find(xmlInfo);
		}

		/// <summary>
		/// Returns a reader over the single element "&lt;Empty /&gt;", with its own name table each
		/// time. It is the input document of every transform and the source of the Imaging
		/// metafile, since scripts take their real inputs from parameters.
		/// </summary>
		static XmlReader MakeEmptyReader()
		{
			string lEmptyXml = "<Empty />";
#pragma warning disable 618
			NameTable lEmptyNameTable = new NameTable();
			XmlNamespaceManager lEmptyNSM = new XmlNamespaceManager(lEmptyNameTable);
			XmlParserContext lEmptyContext = new XmlParserContext(null, lEmptyNSM, null, XmlSpace.None);
			return new XmlTextReader(lEmptyXml, XmlNodeType.Element, lEmptyContext);
#pragma warning restore 618
		}

		/// <summary>
		/// DTD declarations in the stylesheet are skipped instead of processed. Anything the reader
		/// itself fetches goes through a URL resolver that sends the current user's default
		/// credentials. Imports and includes are resolved by mResolver when the stylesheet is
		/// loaded.
		/// </summary>
		XmlReader MakeXslReader(string ParamPath)
		{
			XmlUrlResolver lUrlResolver = new XmlUrlResolver();
			lUrlResolver.Credentials = CredentialCache.DefaultCredentials;

			XmlReaderSettings lXslSettings = new XmlReaderSettings();
			lXslSettings.DtdProcessing = System.Xml.DtdProcessing.Ignore;
			lXslSettings.XmlResolver = lUrlResolver;

			return XmlReader.Create(ParamPath, lXslSettings);
		}

		/// <summary>
		/// Runs one mapped Python script in a new engine created for this call. If the script file
		/// is missing, nothing runs and no error is raised, so the caller's output check reports
		/// the failure. The caller's globals dictionary is modified in place: after the call it
		/// also holds "__file__" and every extension object, keyed by its namespace string.
		/// </summary>
		void ExecutePythonFile(IProgress ParamProgress, ScriptMapInfo ParamScriptMapInfo, string ParamScriptFile, IDictionary<string, object> ParamGlobals)
		{
			IronPython.Hosting.EngineOptions oEngineOptions = new IronPython.Hosting.EngineOptions();
			if (smDebugXmlAdapter)
			{
				oEngineOptions.ClrDebuggingEnabled = true;
				oEngineOptions.ExceptionDetail = true;
				oEngineOptions.ShowClrExceptions = true;
			}

			IronPython.Hosting.PythonEngine engine = new IronPython.Hosting.PythonEngine(oEngineOptions);
			// Importing "site" first sets up the engine's standard module environment before the
			// script runs.
			engine.Import("site");

			string scriptPath = GetScriptPath(ParamScriptMapInfo, ParamScriptFile);
			if (LongPathIO.FileExists(scriptPath))
			{
				ParamGlobals["__file__"] = scriptPath;
#pragma warning disable 618
				StageInfo progressInfoInit = new StageInfo();
#pragma warning disable 612
				StageInfo progressInfoExit = new StageInfo();
				using (SyveTia.Common.Xsl.Extension.Progress lExtension = new SyveTia.Common.Xsl.Extension.Progress(ParamProgress, smMemoryThreshold, false, progressInfoInit, progressInfoExit))
				{
		
					bool wasEvaluationLicense = Application.EvaluationOnly();
					// The Python path gives Exec a timeout of 300, while the XSL path gives 3600.
					long timeOut = 300;

					XPathDocument metafile;
					using (XmlReader reader = MakeEmptyReader())
					{
#pragma warning disable 6031
						metafile = new XPathDocument(reader);
#pragma warning restore 6031
					}

					bool wasEvaluationPreview = wasEvaluationLicense;
					
					// These entries mirror AddExtensionObjects one for one, so scripts in either
					// language find the same helpers under the same namespace keys.
					ParamGlobals[AdapterConfiguration.NameSpace] = new AdapterConfiguration(this.Configuration);

					ParamGlobals[SyveTia.Common.Xsl.Extension.Progress.NameSpace] = lExtension;
				
					ParamGlobals[SyveTia.Common.Xsl.Extension.Log.NameSpace] =
						new SyveTia.Common.Xsl.Extension.Log();
					ParamGlobals[SyveTia.Common.Xsl.Extension.FileSystem.NameSpace] =
						new SyveTia.Common.Xsl.Extension.FileSystem();
					ParamGlobals[SyveTia.Common.Xsl.Extension.Fonts.NameSpace] =
						new SyveTia.Common.Xsl.Extension.Fonts();
					ParamGlobals[SyveTia.Common.Xsl.Extension.URI.NameSpace] =
						new SyveTia.Common.Xsl.Extension.URI(mResolver);
					ParamGlobals[SyveTia.Common.Xsl.Extension.StringUtilities.NameSpace] =
						SyveTia.Common.Xsl.Extension.StringUtilities.Singleton;
					ParamGlobals[SyveTia.Common.Xsl.Extension.Units.NameSpace] =
						SyveTia.Common.Xsl.Extension.Units.Singleton;
					ParamGlobals[SyveTia.Common.Xsl.Extension.ExslDocument.NameSpace] =
						new SyveTia.Common.Xsl.Extension.ExslDocument(mDataDirectory, mResolver, mEmptyUri, smMemoryThreshold);
					ParamGlobals[SyveTia.Common.Xsl.Extension.Exec.NameSpace] =
						new SyveTia.Common.Xsl.Extension.Exec(ParamProgress, mDataDirectory, timeOut);
					ParamGlobals[SyveTia.Common.Xsl.Extension.MultiSearchReplaceExtension.NameSpace] =
						new SyveTia.Common.Xsl.Extension.MultiSearchReplaceExtension();

					ParamGlobals[SyveTia.Common.Xsl.Extension.NodeSet.NameSpace] =
						new SyveTia.Common.Xsl.Extension.NodeSet();
					ParamGlobals[SyveTia.Common.Xsl.Extension.Environment.NameSpace] =
						new SyveTia.Common.Xsl.Extension.Environment();
					ParamGlobals[SyveTia.Common.Xsl.Extension.ZipExtension.NameSpace] =
						new SyveTia.Common.Xsl.Extension.ZipExtension();
					ParamGlobals[SyveTia.Common.Xsl.Extension.StageInfo.NameSpace] =
						new SyveTia.Common.Xsl.Extension.StageInfo();
					ParamGlobals[SyveTia.Imaging.Xsl.Extension.Imaging.NameSpace] =
						new SyveTia.Imaging.Xsl.Extension.Imaging(metafile, wasEvaluationPreview);

					// The script runs as "__main__" with the prepared dictionary as its globals,
					// and it runs inside the Progress extension's using block so the progress
					// object is still live.
					var module = engine.CreateModule("__main__", ParamGlobals, true);
					engine.ExecuteFile(scriptPath, module);
				}
			}
		}

		/// <summary>
		/// Runs an external Transformer.exe from an installation folder found in the registry. It
		/// passes four quoted arguments: the stylesheet, input, output and original document paths.
		/// For example, the paths a, b, c and d become "a" "b" "c" "d". The exit code is not read;
		/// GenerateXML decides success from the output file.
		/// </summary>
		void XSLTransformWithExecutable(IDictionary<string, object> ParamGlobals)
		{
			// Read from registry
			RegistryKey ePublisherExpressReg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\\SyveTia\\ePublisher Express");
			// The installation path comes from the first version subkey under the key, in the
			// order GetSubKeyNames returns them, through that subkey's "Path" value.
			string versionKeyName = ePublisherExpressReg.GetSubKeyNames()[0];
			RegistryKey versionKey = ePublisherExpressReg.OpenSubKey(versionKeyName);
			string epePath = versionKey.GetValue("Path").ToString();
			versionKey.Close();
			ePublisherExpressReg.Close();

			string transformPath = ParamGlobals["ParameterTransformPath"].ToString();
			string filePath = ParamGlobals["ParameterFilePath"].ToString();
			string outputPath = ParamGlobals["ParameterOutputFilePath"].ToString();
			string originalDocPath = ParamGlobals["ParameterOriginalDocumentPath"].ToString();

			string arguments = string.Format(@"""{0}"" ""{1}"" ""{2}"" ""{3}""", transformPath, filePath, outputPath, originalDocPath);

			ProcessStartInfo processStartInfo = new ProcessStartInfo();
			processStartInfo.FileName = Path.Combine(epePath, "Transformer.exe");
			processStartInfo.Arguments = arguments;
			// The child runs in its installation folder, with no window and all three standard
			// streams redirected.
			processStartInfo.WorkingDirectory = epePath;
			processStartInfo.UseShellExecute = false;
			processStartInfo.RedirectStandardError = true;
			processStartInfo.RedirectStandardInput = true;
			processStartInfo.RedirectStandardOutput = true;
			processStartInfo.CreateNoWindow = true;

			Process proc = new Process();
			proc.StartInfo = processStartInfo;
			proc.Start();
			// Closing standard input right away means the child sees end of input if it reads from
			// it.
			proc.StandardInput.Close();
			// Standard output is read in the background and dropped, so a child that writes much
			// to it never blocks on a full pipe.
			proc.BeginOutputReadLine();
			// Standard error is read line by line until it closes, and each line is logged as a
			// warning. ReadLine blocks until a line arrives or the stream closes, so this loop
			// paces itself on the child's output.
			string line;
			while ((line = proc.StandardError.ReadLine()) != null)
			{
				Log.User.Warn(line);
			}
			// WaitForExit is reached only after standard error has closed, and it then waits for
			// the process to end.
			proc.WaitForExit();
			proc.Dispose();
		}
		
		/// <summary>
		/// Compiles the stylesheet anew on every call; nothing is cached between operations.
		/// XsltSettings(true, true) enables the document() function and embedded script blocks.
		/// mResolver resolves xsl:import and xsl:include while loading.
		/// </summary>
		XslCompiledTransform MakeLoadedTransform(string ParamPath)
		{
			using (XmlReader lXsl = MakeXslReader(ParamPath))
			{
				XsltSettings lSettings = new XsltSettings(true, true);
				XslCompiledTransform lTransform = new XslCompiledTransform(smDebugXSLTransforms);
#pragma warning disable 0612
				lTransform.Load(lXsl, lSettings, mResolver);
#pragma warning restore 0612
				return lTransform;
			}
		}

		/// <summary>
		/// Creates or overwrites the file at the path without indentation. Disposing the returned
		/// writer also closes the underlying stream.
		/// </summary>
		static XmlTextWriter MakeTransformWriter(string ParamPath)
		{
			XmlTextWriter lResult = new XmlTextWriter(new StreamWriter(ParamPath));
			lResult.Formatting = System.Xml.Formatting.None;
			return lResult;
		}

		void HandleGenericException(Exception exception)
		{
			for (Exception exIt = exception; exIt != null; exIt = exIt.InnerException)
			{
				if (exIt is XsltException xe)
				{
					if (xe.LineNumber > 0 && xe.LinePosition > 0)
					{
						Log.User.Error(Common.Resources.Messages.ErrorAtLinePositionSourceUriFormat(xe.LineNumber, xe.LinePosition, xe.SourceUri));
					}
				}
				Log.User.Error(exIt.Message);
			}
		}
	}
#pragma warning restore 0612,618
}
