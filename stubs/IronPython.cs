// Stands in for the hosting API of the IronPython release that the adapter was written against,
// which no registry serves: only the members that the adapter calls, handed on to IronPython 3.4.
using System.Collections.Generic;
using System.IO;
using IronPython.Compiler;
using IronPython.Runtime;
using Microsoft.Scripting.Hosting;
using Microsoft.Scripting.Hosting.Providers;
using Microsoft.Scripting.Runtime;

namespace IronPython.Hosting
{
	public class EngineOptions
	{
		public bool ClrDebuggingEnabled { get; set; }

		public bool ExceptionDetail { get; set; }

		public bool ShowClrExceptions { get; set; }
	}

	public class PythonEngine
	{
		ScriptEngine mEngine;

		public PythonEngine(EngineOptions ParamOptions)
		{
			Dictionary<string, object> lOptions = new Dictionary<string, object>();
			lOptions["Debug"] = ParamOptions.ClrDebuggingEnabled;
			lOptions["ExceptionDetail"] = ParamOptions.ExceptionDetail;
			lOptions["ShowClrExceptions"] = ParamOptions.ShowClrExceptions;
			mEngine = Python.CreateEngine(lOptions);
			// The lib folder beside IronPython.dll, whichever program hosts it.
			ICollection<string> lSearchPaths = mEngine.GetSearchPaths();
			lSearchPaths.Add(Path.Combine(Path.GetDirectoryName(typeof(Python).Assembly.Location), "lib"));
			mEngine.SetSearchPaths(lSearchPaths);
		}

		public void Import(string ParamModuleName)
		{
			Python.ImportModule(mEngine, ParamModuleName);
		}

		/// <summary>
		/// A module named ParamName whose namespace is ParamGlobals itself, so what a script
		/// assigns reaches the caller's dictionary.
		/// </summary>
		public ScriptScope CreateModule(string ParamName, IDictionary<string, object> ParamGlobals, bool ParamPublish)
		{
			ParamGlobals["__name__"] = ParamName;
			ScriptScope lScope = mEngine.CreateScope(ParamGlobals);
			if (ParamPublish)
			{
				PythonContext lContext = (PythonContext)HostingHelpers.GetLanguageContext(mEngine);
				ScopeExtension lExtension = lContext.EnsureScopeExtension(HostingHelpers.GetScope(lScope));
				// The scope's module is reached by reflection: IronPython keeps its type internal.
				PythonModule lModule = (PythonModule)lExtension.GetType().GetProperty("Module").GetValue(lExtension);
				lContext.PublishModule(ParamName, lModule);
			}
			return lScope;
		}

		public void ExecuteFile(string ParamPath, ScriptScope ParamModule)
		{
			// Compiled under the module's own name, which a plain run would replace with "<module>".
			PythonCompilerOptions lOptions = (PythonCompilerOptions)mEngine.GetCompilerOptions(ParamModule);
			lOptions.ModuleName = ParamModule.GetVariable<string>("__name__");
			mEngine.CreateScriptSourceFromFile(ParamPath).Compile(lOptions).Execute(ParamModule);
		}
	}
}
