// Stands in for the host program's XSL extension objects, which no registry serves: each has its
// own namespace and only the constructors that the adapter calls; no stylesheet here calls them.
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using SyveTia.Common.Xml.Resolver;

namespace SyveTia.Common.Xsl.Extension
{
	public class Progress : IDisposable
	{
		public const string NameSpace = "urn:SyveTia-Xsl-Extension-Progress";

		public Progress(IProgress ParamProgress, int ParamMemoryThreshold, bool ParamPreview, StageInfo ParamInit, StageInfo ParamExit)
		{
		}

		public void Dispose()
		{
		}
	}

	public class Log
	{
		public const string NameSpace = "urn:SyveTia-Xsl-Extension-Log";
	}

	public class FileSystem
	{
		public const string NameSpace = "urn:SyveTia-Xsl-Extension-FileSystem";
	}

	public class Fonts
	{
		public const string NameSpace = "urn:SyveTia-Xsl-Extension-Fonts";
	}

	public class URI
	{
		public const string NameSpace = "urn:SyveTia-Xsl-Extension-URI";

		public URI(ExtendedUrlResolver ParamResolver)
		{
		}
	}

	public class StringUtilities
	{
		public const string NameSpace = "urn:SyveTia-Xsl-Extension-StringUtilities";
		public static readonly StringUtilities Singleton = new StringUtilities();
	}

	public class Units
	{
		public const string NameSpace = "urn:SyveTia-Xsl-Extension-Units";
		public static readonly Units Singleton = new Units();
	}

	public class ExslDocument
	{
		public const string NameSpace = "urn:SyveTia-Xsl-Extension-ExslDocument";

		public ExslDocument(string ParamDataDirectory, ExtendedUrlResolver ParamResolver, Uri ParamEmptyUri, int ParamMemoryThreshold)
		{
		}
	}

	public class Exec
	{
		public const string NameSpace = "urn:SyveTia-Xsl-Extension-Exec";

		public Exec(IProgress ParamProgress, string ParamDataDirectory, long ParamTimeOut)
		{
		}
	}

	public class MultiSearchReplaceExtension
	{
		public const string NameSpace = "urn:SyveTia-Xsl-Extension-MultiSearchReplace";
	}

	public class NodeSet
	{
		public const string NameSpace = "urn:SyveTia-Xsl-Extension-NodeSet";
	}

	public class Environment
	{
		public const string NameSpace = "urn:SyveTia-Xsl-Extension-Environment";
	}

	public class ZipExtension
	{
		public const string NameSpace = "urn:SyveTia-Xsl-Extension-Zip";
	}

	public class StageInfo
	{
		public const string NameSpace = "urn:SyveTia-Xsl-Extension-StageInfo";
	}
}

namespace SyveTia.Imaging.Xsl.Extension
{
	public class Imaging
	{
		public const string NameSpace = "urn:SyveTia-Imaging-Xsl-Extension";

		public Imaging(XPathDocument ParamMetafile, bool ParamEvaluationPreview)
		{
		}
	}
}

namespace SyveTia.Tools.Xsl.Extension
{
	public class AdapterConfiguration
	{
		public const string NameSpace = "urn:SyveTia-Tools-Xsl-Extension-AdapterConfiguration";

		public AdapterConfiguration(Dictionary<string, string> ParamConfiguration)
		{
		}
	}
}
