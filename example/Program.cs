// The host's part and no more: it registers the host's URI mapper, creates the adapter as the host
// does and runs GenerateXML for the document named on the command line.
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using SyveTia.Common;
using SyveTia.Common.Xml.Resolver;
using SyveTia.License;
using SyveTia.Tools;

namespace SyveTia.Publish.Adapters.XML.Example
{
	static class Program
	{
		static int Main(string[] ParamArgs)
		{
			if (ParamArgs.Length < 2)
			{
				Console.Error.WriteLine("usage: Example.exe <document> <output> [user folder with xml/scripts/<format>/]");
				return 2;
			}
			string lAdapterFolder = AppDomain.CurrentDomain.BaseDirectory;
			// A user's format folder overrides an installed one of the same name.
			string[] lBaseFolders = ParamArgs.Length > 2 ? new[] { Path.GetFullPath(ParamArgs[2]), lAdapterFolder } : new[] { lAdapterFolder };
			SyveTiaContainerApplication.RegisterService<IUriMapper>(new HostUriMapper(lBaseFolders));

			Type lAdapterType = null;
			foreach (Type lType in Assembly.Load("SyveTia.Publish.Adapters.XML").GetTypes())
			{
				if (lType.IsDefined(typeof(ToolAdapterAttribute), false))
				{
					lAdapterType = lType;
				}
			}
			using (IToolAdapter lAdapter = (IToolAdapter)Activator.CreateInstance(lAdapterType))
			{
				if (!lAdapter.Create(new HostApplication(), null))
				{
					return 1;
				}
				Console.WriteLine("Name: {0}", lAdapter.Name);
				Console.WriteLine("Checksum: {0}", lAdapter.Checksum);
				try
				{
					string lDocument = Path.GetFullPath(ParamArgs[0]);
					bool lResult = lAdapter.GenerateXML(new HostProgress(), lDocument, lDocument, Path.GetFullPath(ParamArgs[1]));
					Console.WriteLine("GenerateXML: {0}", lResult);
					return lResult ? 0 : 1;
				}
				catch (LicenseException lException)
				{
					Console.WriteLine("Licence refused: {0}", lException.Message);
					return 3;
				}
			}
		}
	}
}
