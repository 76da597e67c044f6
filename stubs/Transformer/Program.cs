// Stands in for the host program's Transformer.exe, which is not rebuilt: it applies a stylesheet
// to a document and writes the output file.
using System;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace SyveTia.Transformer
{
	static class Program
	{
		/// <summary>
		/// Arguments: the stylesheet, the document, the output path and the original document.
		/// </summary>
		static int Main(string[] ParamArgs)
		{
			try
			{
				XslCompiledTransform lTransform = new XslCompiledTransform();
				lTransform.Load(ParamArgs[0], XsltSettings.Default, new XmlUrlResolver());
				// The document is read before the output is made, so a document that can't be read
				// leaves no output behind.
				XPathDocument lDocument = new XPathDocument(ParamArgs[1]);
				using (XmlWriter lWriter = XmlWriter.Create(ParamArgs[2], lTransform.OutputSettings))
				{
					lTransform.Transform(lDocument, lWriter);
				}
				return 0;
			}
			catch (Exception lException)
			{
				Console.Error.WriteLine(lException.Message);
				return 1;
			}
		}
	}
}
