// Stands in for the XML parts of the host program's SyveTia.Common library and for the host's
// URI mapper service, which no registry serves.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace SyveTia.Common.Xml
{
	/// <summary>
	/// What identifies a document's kind: its root element's local name, the DOCTYPE's public and
	/// system ids and the root's namespace URI, each empty when absent. The DTD is not fetched.
	/// </summary>
	public class XmlInfo
	{
		public XmlInfo(string ParamRootElementName, string ParamPublicId, string ParamSystemUri, string ParamNamespaceUri)
		{
			RootElementName = ParamRootElementName;
			PublicId = ParamPublicId;
			SystemUri = ParamSystemUri;
			NamespaceUri = ParamNamespaceUri;
		}

		/// <summary>
		/// Throws when the file can't be read as XML.
		/// </summary>
		public XmlInfo(string ParamPath) : this(string.Empty, string.Empty, string.Empty, string.Empty)
		{
			XmlReaderSettings lSettings = new XmlReaderSettings();
			lSettings.DtdProcessing = DtdProcessing.Parse;
			lSettings.XmlResolver = null;
			using (XmlReader lReader = XmlReader.Create(ParamPath, lSettings))
			{
				while (lReader.NodeType != XmlNodeType.Element && lReader.Read())
				{
					if (lReader.NodeType == XmlNodeType.DocumentType)
					{
						PublicId = lReader.GetAttribute("PUBLIC") ?? string.Empty;
						SystemUri = lReader.GetAttribute("SYSTEM") ?? string.Empty;
					}
				}
				RootElementName = lReader.LocalName;
				NamespaceUri = lReader.NamespaceURI;
			}
		}

		public string RootElementName { get; private set; }

		public string PublicId { get; private set; }

		public string SystemUri { get; private set; }

		public string NamespaceUri { get; private set; }
	}
}

namespace SyveTia.Common.Xml.Resolver
{
	public interface IUriMapper
	{
		List<Uri> PossibleMappedUris(string ParamUri);

		Uri MapUri(string ParamUri);
	}

	/// <summary>
	/// Rewrites a registered scheme onto a base URI before the inner mapper sees it: with
	/// "wwxmladapter" registered as "wwadapter:xml/", "wwxmladapter:scripts/x" becomes
	/// "wwadapter:xml/scripts/x". Anything else passes through.
	/// </summary>
	public class UriReplaceSchemeMapper : IUriMapper
	{
		IUriMapper mMapper;
		Dictionary<string, Uri> mReplacements = new Dictionary<string, Uri>(StringComparer.OrdinalIgnoreCase);

		public UriReplaceSchemeMapper(IUriMapper ParamMapper)
		{
			mMapper = ParamMapper;
		}

		public void RegisterReplacementSchemeUri(string ParamScheme, Uri ParamReplacement)
		{
			mReplacements[ParamScheme] = ParamReplacement;
		}

		string Replace(string ParamUri)
		{
			int lColon = ParamUri.IndexOf(':');
			Uri lReplacement;
			if (lColon > 0 && mReplacements.TryGetValue(ParamUri.Substring(0, lColon), out lReplacement))
			{
				return lReplacement.OriginalString + ParamUri.Substring(lColon + 1);
			}
			return ParamUri;
		}

		public List<Uri> PossibleMappedUris(string ParamUri)
		{
			return mMapper.PossibleMappedUris(Replace(ParamUri));
		}

		public Uri MapUri(string ParamUri)
		{
			return mMapper.MapUri(Replace(ParamUri));
		}
	}

	/// <summary>
	/// The host's own URI mapper: "wwadapter:" URIs map onto each base folder in order, so
	/// "wwadapter:xml/scripts" becomes "&lt;base folder&gt;/xml/scripts".
	/// </summary>
	public class HostUriMapper : IUriMapper
	{
		const string Scheme = "wwadapter:";
		string[] mBaseFolders;

		public HostUriMapper(params string[] ParamBaseFolders)
		{
			mBaseFolders = ParamBaseFolders;
		}

		/// <summary>
		/// Absolute URIs of other schemes come back unchanged; a string that is no absolute URI,
		/// such as a public id, gives an empty list.
		/// </summary>
		public List<Uri> PossibleMappedUris(string ParamUri)
		{
			List<Uri> lResult = new List<Uri>();
			Uri lUri;
			if (!Uri.TryCreate(ParamUri, UriKind.Absolute, out lUri))
			{
				return lResult;
			}
			if (ParamUri.StartsWith(Scheme, StringComparison.OrdinalIgnoreCase))
			{
				string lRelativePath = Uri.UnescapeDataString(ParamUri.Substring(Scheme.Length));
				foreach (string lBaseFolder in mBaseFolders)
				{
					lResult.Add(new Uri(Path.GetFullPath(Path.Combine(lBaseFolder, lRelativePath))));
				}
			}
			else
			{
				lResult.Add(lUri);
			}
			return lResult;
		}

		/// <summary>
		/// The first candidate that exists on disk, else the first; null for no absolute URI.
		/// </summary>
		public Uri MapUri(string ParamUri)
		{
			List<Uri> lCandidates = PossibleMappedUris(ParamUri);
			foreach (Uri lCandidate in lCandidates)
			{
				if (lCandidate.IsFile && (File.Exists(lCandidate.LocalPath) || Directory.Exists(lCandidate.LocalPath)))
				{
					return lCandidate;
				}
			}
			return lCandidates.Count > 0 ? lCandidates[0] : null;
		}
	}

	public abstract class ExtendedUrlResolver : XmlUrlResolver
	{
		public abstract Uri ResolveAbsoluteUri(string ParamUri);
	}

	/// <summary>
	/// Resolves through a mapper what the mapper knows (custom schemes, catalog public ids) and the
	/// rest as XmlUrlResolver does; an entity that can't be opened yields the fallback document
	/// where one is given.
	/// </summary>
	public class MappingUrlResolver : ExtendedUrlResolver
	{
		IUriMapper mMapper;
		Uri mFallbackUri;

		public MappingUrlResolver(IUriMapper ParamMapper, Uri ParamFallbackUri)
		{
			mMapper = ParamMapper;
			mFallbackUri = ParamFallbackUri;
		}

		public override Uri ResolveAbsoluteUri(string ParamUri)
		{
			return mMapper.MapUri(ParamUri);
		}

		public override Uri ResolveUri(Uri ParamBaseUri, string ParamRelativeUri)
		{
			Uri lMapped = mMapper.MapUri(ParamRelativeUri);
			if (lMapped != null)
			{
				return lMapped;
			}
			// A public id that no catalog names is no URI reference: giving none makes the reader
			// go on to the system id.
			if (!Uri.IsWellFormedUriString(ParamRelativeUri, UriKind.RelativeOrAbsolute))
			{
				return null;
			}
			return base.ResolveUri(ParamBaseUri, ParamRelativeUri);
		}

		public override object GetEntity(Uri ParamAbsoluteUri, string ParamRole, Type ParamOfObjectToReturn)
		{
			try
			{
				return base.GetEntity(ParamAbsoluteUri, ParamRole, ParamOfObjectToReturn);
			}
			catch (IOException) when (mFallbackUri != null)
			{
				return base.GetEntity(mFallbackUri, ParamRole, ParamOfObjectToReturn);
			}
		}
	}
}
