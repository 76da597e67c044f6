/*
 * Checks that the adapter picks a format by the document's root element: a "doc" root converts and
 * writes its text, while an "other" root fails and writes nothing. A job without a licence throws
 * instead.
 */
using System.ComponentModel;
using System.IO;
using SyveTia.Publish.Adapters.XML.Resources;
using SyveTia.Tools;
using Xunit;

namespace SyveTia.Publish.Adapters.XML.Tests
{
	public class HostTests : AdapterTest
	{
		[Fact]
		public void CreateMapsADocumentToTheFormatWhoseRootElementMatches()
		{
			string lDocument = Write("a.xml", "<doc>some text</doc>");
			Assert.True(mAdapter.GenerateXML(mProgress, lDocument, lDocument, Output("a.out")));
			Assert.Equal("some text", File.ReadAllText(Output("a.out")));

			string lOther = Write("b.xml", "<other>some text</other>");
			Assert.False(mAdapter.GenerateXML(mProgress, lOther, lOther, Output("b.out")));
			Assert.False(File.Exists(Output("b.out")));
		}

		[Fact]
		public void AJobWithoutALicenceThrows()
		{
			// An adapter created here on its own and disposed by the using block; the job must
			// throw rather than return false.
			using (IToolAdapter lAdapter = CreateAdapter(null))
			{
				string lDocument = Write("a.xml", "<doc />");
				LicenseException lException = Assert.Throws<LicenseException>(() => lAdapter.GenerateXML(mProgress, lDocument, lDocument, Output("a.out")));
				Assert.Equal(Messages.XmlAdapterLicenseException, lException.Message);
				Assert.False(File.Exists(Output("a.out")));
			}
		}
	}
}
