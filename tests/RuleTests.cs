using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using SyveTia.Publish.Adapters.XML.Resources;
using SyveTia.Tools;
using Xunit;

namespace SyveTia.Publish.Adapters.XML.Tests
{
	/// <summary>
	/// The rules that the jobs rest on.
	/// </summary>
	public class RuleTests : AdapterTest
	{
		string Xml(string ParamDocumentText)
		{
			string lDocument = Write("a.xml", ParamDocumentText);
			Assert.True(mAdapter.GenerateXML(mProgress, lDocument, lDocument, Output("a.out")));
			return File.ReadAllText(Output("a.out"));
		}

		[Fact]
		public void TheFirstFolderKeepsAKeyAndTheMostSpecificKeyWins()
		{
			string lLog = Log(() => CreateAdapter(null).Dispose());
			Assert.Contains(string.Format(Messages.DuplicateDocTypeHandler, "dup", "", "", ""), lLog);
			// Alt comes before Xsl, so it keeps the plain "ndoc" that Xsl's entry claims too.
			Assert.Equal("Alt", Xml("<ndoc>x</ndoc>"));
			// Root and namespace come before the root alone, whichever folder claims them.
			Assert.Equal("x", Xml("<ndoc xmlns='urn:n'>x</ndoc>"));
			// Root, public id and system id come before root and public id alone.
			Assert.Equal("x", Xml("<!DOCTYPE pdup PUBLIC 'P' 'S'><pdup xmlns='urn:n'>x</pdup>"));
		}

		[Fact]
		public void AStylesheetIncludedByAPublicIdIsFoundThroughTheCatalog()
		{
			// Alt's catalog.xml maps the same public id as Xsl's; the first one read keeps it.
			string lDocument = Write("a.xml", "<dup />");
			Assert.True(mAdapter.GeneratePDF(mProgress, lDocument, lDocument, true, new Hashtable(), new Hashtable(), "", Output("a.pdf")));
			Assert.Equal("Alt", File.ReadAllText(Output("a.pdf")));
		}

		[Fact]
		public void AFailingStylesheetIsLoggedAndTheJobFails()
		{
			string lDocument = Write("a.xml", "<ndoc />");
			string lLog = Log(() => Assert.False(mAdapter.CreatePreviewImages(mProgress, lDocument, "", mWorkFolder, Output("info.xml"))));
			Assert.Contains(string.Format(Messages.ErrorProcessingXslTransform, Path.Combine(smBaseFolder, "data", "xml", "scripts", "Alt", "xsl", "create-preview-images.xsl")), lLog);
			Assert.Contains("broken stylesheet", lLog);
		}

		[Fact]
		public void AnAbortedJobFails()
		{
			string lDocument = Write("a.xml", "<doc />");
			mProgress.Abort = true;
			Assert.False(mAdapter.GenerateXML(mProgress, lDocument, lDocument, Output("a.out")));
			// The stylesheet did write the output: the abort alone fails the job.
			Assert.True(File.Exists(Output("a.out")));
		}

		[Theory]
		[InlineData("1.2", "ERROR: ", "DITAOTVersionUnsupported")]
		[InlineData("1.4", "WARN: ", "DITAOTVersionDeprecated")]
		[InlineData("4.4", null, null)]
		public void AnOldDitaOtVersionIsReported(string ParamVersion, string ParamLevel, string ParamMessage)
		{
			using (IToolAdapter lAdapter = Licensed(CreateAdapter(new Dictionary<string, string> { { "dita-ot-version", ParamVersion } })))
			{
				string lLog = Log(() => lAdapter.DuplicateDocumentAndApplySettings(mProgress, Write("a.xml", "<other />"), Output("b.xml"), false, null, null, null, null, ""));
				if (ParamMessage == null)
				{
					Assert.DoesNotContain("DITA", lLog);
				}
				else
				{
					Assert.Contains(ParamLevel + string.Format(Messages.ResourceManager.GetString(ParamMessage), ParamVersion), lLog);
				}
			}
		}

		[Fact]
		public void DisposeRemovesTheDataFolder()
		{
			IToolAdapter lAdapter = CreateAdapter(null);
			string lDataFolder = (string)lAdapter.GetType().GetField("mDataDirectory", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(lAdapter);
			Assert.True(Directory.Exists(lDataFolder));
			lAdapter.Dispose();
			Assert.False(Directory.Exists(lDataFolder));
		}

		[Fact]
		public void TheChecksumChangesWithTheConfiguration()
		{
			Dictionary<string, string> lConfiguration = new Dictionary<string, string>(mAdapter.DefaultConfiguration) { ["dita-ot-version"] = "4.3" };
			using (IToolAdapter lAdapter = CreateAdapter(lConfiguration))
			{
				Assert.NotEqual(mAdapter.Checksum, lAdapter.Checksum);
				Assert.True(lAdapter.Create(new SyveTia.License.HostApplication(), null));
				Assert.Equal(mAdapter.Checksum, lAdapter.Checksum);
			}
		}
	}
}
