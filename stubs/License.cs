// Stands in for the host program's SyveTia.License library and its licence server, which are
// not rebuilt: the provider always refuses, and the host's application answers unpaid.
using System;
using System.ComponentModel;
using SyveTia.Common;

namespace SyveTia.License
{
	/// <summary>
	/// The licence server's stand-in: it grants no licence, so LicenseManager.Validate fails.
	/// </summary>
	public class SyveTiaLicenseProvider : LicenseProvider
	{
		public override System.ComponentModel.License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			return null;
		}
	}

	public class RuntimeLicense : System.ComponentModel.License
	{
		public override string LicenseKey
		{
			get { return string.Empty; }
		}

		public bool IsEvaluationKey
		{
			get { return false; }
		}

		public bool IsTemporary
		{
			get { return false; }
		}

		public override void Dispose()
		{
		}
	}

	public interface ISyveTiaLicensedApplication : ISyveTiaApplication
	{
		bool EvaluationOnly();
	}

	public interface ISyveTiaLicensedProduct
	{
		bool EvaluationLicense { get; }

		bool TemporaryLicense { get; }

		ISyveTiaLicensedApplication Application { get; }

		int PluginID { get; }

		int PluginVersion { get; }

		string ProductName { get; }

		bool Validate();
	}

	/// <summary>
	/// The host's application object handed to Create: an unpaid, evaluation-only host.
	/// </summary>
	public class HostApplication : ISyveTiaLicensedApplication
	{
		public bool EvaluationOnly()
		{
			return true;
		}
	}
}
