using System.Collections;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Win32;
using Xunit;

namespace SyveTia.Publish.Adapters.XML.Tests
{
	/// <summary>
	/// Jobs through the test data's xsl-transformer format, run by the host's Transformer.exe.
	/// </summary>
	public class TransformerTests : AdapterTest
	{
		public TransformerTests()
		{
			// The host installer's part: where Transformer.exe is. Closing the key writes it.
			using (RegistryKey lKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\SyveTia\ePublisher Express\1.0"))
			{
				lKey.SetValue("Path", smBaseFolder);
			}
		}

		[Fact]
		public void GenerateXmlRunsTheTransformThroughTransformerExe()
		{
			string lDocument = Write("a.xml", "<tdoc>some text</tdoc>");
			Assert.Equal("", Log(() => Assert.True(mAdapter.GenerateXML(mProgress, lDocument, lDocument, Output("a.out")))));
			Assert.EndsWith("<out>some text</out>", File.ReadAllText(Output("a.out")));
			// The stylesheet's message echoes the document to standard output, more than a pipe holds.
			lDocument = Write("a.xml", "<tdoc>" + new string('x', 100000) + "</tdoc>");
			Task<bool> lJob = Task.Run(() => mAdapter.GenerateXML(mProgress, lDocument, lDocument, Output("a.out")));
			Assert.True(lJob.Wait(60000) && lJob.Result);
		}

		[Fact]
		public void EachLineThatTransformerExeWritesToStandardErrorIsAWarning()
		{
			string lDocument = Write("a.xml", "<tdoc>some text</other>");
			string lLog = Log(() => Assert.False(mAdapter.GenerateXML(mProgress, lDocument, lDocument, Output("a.out"))));
			Assert.StartsWith("WARN: The 'tdoc' start tag", lLog);
			Assert.Single(lLog.Trim().Split('\n'));
		}

		[Fact]
		public void DuplicateDocumentAndApplySettingsCopiesTheDocument()
		{
			string lDocument = Write("a.xml", "<tdoc>some text</tdoc>");
			Assert.True(mAdapter.DuplicateDocumentAndApplySettings(mProgress, lDocument, Output("b.xml"), false, null, null, null, null, ""));
			Assert.Equal("<tdoc>some text</tdoc>", File.ReadAllText(Output("b.xml")));
		}
	}
}
