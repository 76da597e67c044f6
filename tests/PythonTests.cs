/*
 * Checks jobs on "pdoc" documents: the list passed to GetBookComponents comes back holding the
 * book path plus ".part", which makes the book a document set, and a raising script fails
 * GenerateXML.
 */
using System.Collections;
using SyveTia.Tools.DocumentEntry;
using Xunit;

namespace SyveTia.Publish.Adapters.XML.Tests
{
	/// <summary>
	/// Jobs through the test data's Python format, run by IronPython.
	/// </summary>
	public class PythonTests : AdapterTest
	{
		[Fact]
		public void AScriptFillsTheListThatTheJobPasses()
		{
			string lBook = Write("a.xml", "<pdoc />");
			ArrayList lFiles = new ArrayList();
			Assert.True(mAdapter.GetBookComponents(mProgress, lBook, lFiles));
			Assert.Equal(new[] { lBook + ".part" }, lFiles.ToArray());
			Assert.Equal(DocumentEntry.DocumentType.DocumentTypeDocumentSet, mAdapter.GetDocumentType(mProgress, lBook));
		}

		[Fact]
		public void AScriptThatRaisesFailsTheJobAndIsLogged()
		{
			string lDocument = Write("a.xml", "<pdoc />");
			// Log captures what the job logs, and the job returns false instead of throwing.
			string lLog = Log(() => Assert.False(mAdapter.GenerateXML(mProgress, lDocument, lDocument, Output("a.out"))));
			Assert.Contains("ERROR: broken script", lLog);
		}
	}
}
