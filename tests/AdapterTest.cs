using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using SyveTia.Common;
using SyveTia.Common.Xml.Resolver;
using SyveTia.License;
using SyveTia.Tools;
using Xunit;

namespace SyveTia.Publish.Adapters.XML.Tests
{
	/// <summary>
	/// Plays the host: registers its URI mapper (the test data's formats first, the adapter's own
	/// folder second), creates the adapter as the host does and hands each test a licensed one.
	/// </summary>
	public abstract class AdapterTest : IDisposable
	{
		protected static readonly string smBaseFolder = Path.GetDirectoryName(typeof(AdapterTest).Assembly.Location);
		protected readonly string mWorkFolder = Path.Combine(Path.GetTempPath(), "adapter-tests-" + Guid.NewGuid());
		protected readonly HostProgress mProgress = new HostProgress();
		protected readonly IToolAdapter mAdapter;

		static AdapterTest()
		{
			SyveTiaContainerApplication.RegisterService<IUriMapper>(new HostUriMapper(Path.Combine(smBaseFolder, "data"), smBaseFolder));
		}

		protected AdapterTest()
		{
			Directory.CreateDirectory(mWorkFolder);
			mAdapter = Licensed(CreateAdapter(null));
		}

		protected static IToolAdapter CreateAdapter(Dictionary<string, string> ParamConfiguration)
		{
			foreach (Type lType in Assembly.Load("SyveTia.Publish.Adapters.XML").GetTypes())
			{
				if (lType.IsDefined(typeof(ToolAdapterAttribute), false))
				{
					IToolAdapter lAdapter = (IToolAdapter)Activator.CreateInstance(lType);
					Assert.True(lAdapter.Create(new HostApplication(), ParamConfiguration));
					return lAdapter;
				}
			}
			throw new InvalidOperationException("no [ToolAdapter] class");
		}

		/// <summary>
		/// Sets the adapter's cached licence, so that its jobs run behind the licence check.
		/// </summary>
		protected static IToolAdapter Licensed(IToolAdapter ParamAdapter)
		{
			ParamAdapter.GetType().GetField("mLicense", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(ParamAdapter, new RuntimeLicense());
			return ParamAdapter;
		}

		protected string Write(string ParamName, string ParamText)
		{
			File.WriteAllText(Output(ParamName), ParamText);
			return Output(ParamName);
		}

		protected string Output(string ParamName)
		{
			return Path.Combine(mWorkFolder, ParamName);
		}

		/// <summary>
		/// What the host's user log shows while the action runs.
		/// </summary>
		protected static string Log(Action ParamAction)
		{
			TextWriter lError = Console.Error;
			StringWriter lLog = new StringWriter();
			Console.SetError(lLog);
			try
			{
				ParamAction();
			}
			finally
			{
				Console.SetError(lError);
			}
			return lLog.ToString();
		}

		public void Dispose()
		{
			mAdapter.Dispose();
			Directory.Delete(mWorkFolder, true);
		}
	}
}
