// Stands in for the host program's SyveTia.Common library, which no registry serves: only the
// members that the adapter calls, and what the example and the tests need to play the host.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;

namespace SyveTia.Common
{
	public abstract class DisposableBase : IDisposable
	{
		~DisposableBase()
		{
			OnDispose(false);
		}

		public void Dispose()
		{
			OnDispose(true);
			GC.SuppressFinalize(this);
		}

		protected abstract void OnDispose(bool disposing);
	}

	public static class FileUtil
	{
		public static string GetDirectoryName(string ParamPath)
		{
			return Path.GetDirectoryName(ParamPath);
		}

		public static void DeleteDirectory(string ParamPath, bool ParamRecursive, bool ParamThrowOnError)
		{
			try
			{
				Directory.Delete(ParamPath, ParamRecursive);
			}
			catch (Exception) when (!ParamThrowOnError)
			{
			}
		}
	}

	public static class PathWithCaching
	{
		public static string Combine(params string[] ParamParts)
		{
			return Path.Combine(ParamParts);
		}
	}

	/// <summary>
	/// The host's service registry: the host registers its services before it loads an adapter.
	/// </summary>
	public static class SyveTiaContainerApplication
	{
		static readonly Dictionary<Type, object> smServices = new Dictionary<Type, object>();

		public static void RegisterService<T>(T ParamService)
		{
			smServices[typeof(T)] = ParamService;
		}

		public static T GetService<T>()
		{
			object lService;
			return smServices.TryGetValue(typeof(T), out lService) ? (T)lService : default(T);
		}
	}

	public interface ISyveTiaApplication
	{
	}

	public interface IProgress
	{
		bool Abort { get; }
	}

	/// <summary>
	/// The host's progress object handed to the jobs: not aborted unless the caller says so.
	/// </summary>
	public class HostProgress : IProgress
	{
		public bool Abort { get; set; }
	}
}

namespace SyveTia.Common.Util
{
	public static class AppConfig
	{
		public static string Get(string ParamKey, string ParamDefault)
		{
			return ConfigurationManager.AppSettings[ParamKey] ?? ParamDefault;
		}
	}
}

namespace SyveTia.Common.IO
{
	public static class LongPathIO
	{
		public static bool FileExists(string ParamPath)
		{
			return File.Exists(ParamPath);
		}

		public static bool DirectoryExists(string ParamPath)
		{
			return Directory.Exists(ParamPath);
		}

		/// <summary>
		/// In name order, as the host's file system lists them.
		/// </summary>
		public static string[] GetDirectories(string ParamPath)
		{
			string[] lResult = Directory.GetDirectories(ParamPath);
			Array.Sort(lResult, StringComparer.OrdinalIgnoreCase);
			return lResult;
		}

		public static void CreateDirectory(string ParamPath)
		{
			Directory.CreateDirectory(ParamPath);
		}

		public static void CopyFile(string ParamSourcePath, string ParamDestinationPath)
		{
			File.Copy(ParamSourcePath, ParamDestinationPath, true);
		}

		/// <summary>
		/// A missing file is no error.
		/// </summary>
		public static void DeleteFile(string ParamPath)
		{
			if (File.Exists(ParamPath))
			{
				File.Delete(ParamPath);
			}
		}
	}
}

namespace SyveTia.Common.Logging
{
	/// <summary>
	/// The host's user log: each message goes to standard error with its level.
	/// </summary>
	public class Log
	{
		public static readonly Log User = new Log();

		public void Info(string ParamMessage)
		{
			Write("INFO", ParamMessage);
		}

		public void Warn(string ParamMessage)
		{
			Write("WARN", ParamMessage);
		}

		public void Error(string ParamMessage)
		{
			Write("ERROR", ParamMessage);
		}

		static void Write(string ParamLevel, string ParamMessage)
		{
			Console.Error.WriteLine("{0}: {1}", ParamLevel, ParamMessage);
		}
	}
}

namespace SyveTia.Common.Resources
{
	public static class Messages
	{
		public static string ErrorAtLinePositionSourceUriFormat(object ParamLine, object ParamPosition, object ParamSourceUri)
		{
			return string.Format("Error at line {0}, position {1} of '{2}'.", ParamLine, ParamPosition, ParamSourceUri);
		}
	}
}
