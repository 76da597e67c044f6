/*
 * Runs each adapter job on "doc" documents and reads the output back to check which arguments
 * reached the test stylesheets. Failure cases are covered too: without its file, PostScript for
 * PDF gives 0 and a log entry, and NavigateDiscussion refuses a missing path.
 */
using System.Collections;
using System.Diagnostics;
using System.IO;
using SyveTia.Tools;
using SyveTia.Tools.DocumentEntry;
using Xunit;

namespace SyveTia.Publish.Adapters.XML.Tests
{
	/// <summary>
	/// Each job through the test data's XSL format; GenerateXML is HostTests'.
	/// </summary>
	public class XslJobTests : AdapterTest
	{
		[Fact]
		public void CreatePreviewImagesWritesTheInfoFile()
		{
			string lDocument = Write("a.xml", "<doc />");
			Assert.True(mAdapter.CreatePreviewImages(mProgress, lDocument, Output("a.wif"), mWorkFolder, Output("info.xml")));
			Assert.Equal(lDocument, File.ReadAllText(Output("info.xml")));
		}

		[Fact]
		public void DuplicateDocumentAndApplySettingsHandsTheSettingsAndTheTypeToTheStylesheet()
		{
			string lDocument = Write("a.xml", "<doc />");
			// Each table holds at most one pair, the list one XRefReplacement and "T" is the last
			// argument; all should show up in the output.
			Assert.True(mAdapter.DuplicateDocumentAndApplySettings(mProgress, lDocument, Output("b.xml"), false,
				new Hashtable { { "var", "V" } }, new Hashtable { { "cond", "C" } }, new Hashtable(), new ArrayList { new XRefReplacement("F", "R") }, "T"));
			// Pairs print as key then value, the replacement as F then R, and the text after the
			// bar is the last argument.
			Assert.Equal("var V cond C F R|T", File.ReadAllText(Output("b.xml")));
		}

		[Fact]
		public void GeneratePostScriptForImageHandsTheAttributesToTheStylesheet()
		{
			string lDocument = Write("a.xml", "<doc />");
			Assert.True(mAdapter.GeneratePostScriptForImage(mProgress, new Hashtable { { "path", lDocument } }, Output("a.ps")));
			// The table prints as path and its value; with no size given, only "x" follows the
			// bar.
			Assert.Equal("path " + lDocument + "|x", File.ReadAllText(Output("a.ps")));
		}

		[Fact]
		public void GeneratePostScriptForImageWithAnEffectiveSizeSizesATempCopyOfAnSvg()
		{
			string lSvgText = "<svg xmlns='http://www.w3.org/2000/svg' width='1' height='1' />";
			string lSvg = Write("a.svg", lSvgText);
			Hashtable lAttributes = new Hashtable { { "path", Write("a.xml", "<doc />") }, { "image-path", lSvg } };
			Assert.True(mAdapter.GeneratePostScriptForImage(mProgress, lAttributes, Output("a.ps"), 100, 40));
			string lPostScript = File.ReadAllText(Output("a.ps"));
			// The 100 and 40 come out as 75pt and 30pt, three quarters of each, joined by x.
			Assert.EndsWith("|75ptx30pt", lPostScript);
			Assert.Contains("width 75pt", lPostScript);
			// The SVG's own path is not in the output, so a copy was handed on instead.
			Assert.DoesNotContain(lSvg, lPostScript);
			// The original SVG keeps its text: only the copy gets the new size.
			Assert.Equal(lSvgText, File.ReadAllText(lSvg));
		}

		[Fact]
		public void GeneratePostScriptForPdfGivesOneOnlyWhenTheStylesheetWritesTheFile()
		{
			string lDocument = Write("a.xml", "<doc />");
			// The count is 1 because the stylesheet wrote a.ps with the true argument.
			Assert.Equal(1, mAdapter.GeneratePostScriptForPDF(mProgress, lDocument, lDocument, 0, true, new Hashtable(), new Hashtable(), Output("a.ps")));
			Assert.Equal("%!PS", File.ReadAllText(Output("a.ps")));
			// Only true changed to false: the stylesheet writes nothing, the result is 0 and a
			// message names the document.
			string lLog = Log(() => Assert.Equal(0, mAdapter.GeneratePostScriptForPDF(mProgress, lDocument, lDocument, 0, false, new Hashtable(), new Hashtable(), Output("a.ps"))));
			// The file from the first call no longer exists after the second.
			Assert.False(File.Exists(Output("a.ps")));
			Assert.Contains(string.Format(Resources.Messages.PDFPostScriptNotCreated, lDocument), lLog);
		}

		[Fact]
		public void GeneratePdfAndGeneratePdfWithSaveAsWriteThePdf()
		{
			string lDocument = Write("a.xml", "<doc />");
			Assert.True(mAdapter.GeneratePDF(mProgress, lDocument, lDocument, true, new Hashtable(), new Hashtable(), "", Output("a.pdf")));
			Assert.Equal("%PDF", File.ReadAllText(Output("a.pdf")));
			Assert.True(mAdapter.GeneratePDFWithSaveAs(mProgress, lDocument, lDocument, true, new Hashtable(), new Hashtable(), "", Output("b.pdf")));
			Assert.True(File.Exists(Output("b.pdf")));
		}

		[Fact]
		public void GetBookComponentsListsTheFilesAndGetDocumentTypeFollows()
		{
			string lBook = Write("a.xml", "<doc><ref href='x.xml' /><ref href='y.xml' /></doc>");
			ArrayList lFiles = new ArrayList();
			Assert.True(mAdapter.GetBookComponents(mProgress, lBook, lFiles));
			Assert.Equal(new[] { "x.xml", "y.xml" }, lFiles.ToArray());
			Assert.Equal(DocumentEntry.DocumentType.DocumentTypeDocumentSet, mAdapter.GetDocumentType(mProgress, lBook));
			Assert.Equal(DocumentEntry.DocumentType.DocumentTypeSingleFile, mAdapter.GetDocumentType(mProgress, Write("b.xml", "<doc />")));
		}

		[Fact]
		public void GetDocumentComponentsFillsTheDictionariesAndTheXRefsFromTheResultFile()
		{
			string lDocument = Write("a.xml", "<doc><var name='v'>1</var><xref name='X'>format</xref></doc>");
			Hashtable lVariables = new Hashtable();
			ArrayList lXRefs = new ArrayList();
			// Only the document list, the variables table and the XRef list matter here; the other
			// arguments are empty tables or null.
			Assert.True(mAdapter.GetDocumentComponents(mProgress, new ArrayList { lDocument }, new Hashtable(), null, lVariables,
				new Hashtable(), null, null, null, null, null, lXRefs));
			Assert.Equal("1", lVariables["v"]);
			DocumentXRef lXRef = Assert.IsType<DocumentXRef>(Assert.Single(lXRefs));
			Assert.Equal("X", lXRef.Name);
			Assert.Equal("format", lXRef.Value);
		}

		[Fact]
		public void NavigateDiscussionStartsAnExistingDocumentOnly()
		{
			Assert.False(mAdapter.NavigateDiscussion(Output("missing.xml"), ""));
			string lDocument = Write("a.sh", "#!/bin/sh\n");
			// The file must be executable to be started; the true result shows the process began.
			Process.Start("chmod", "+x " + lDocument).WaitForExit();
			Assert.True(mAdapter.NavigateDiscussion(lDocument, ""));
		}
	}
}
