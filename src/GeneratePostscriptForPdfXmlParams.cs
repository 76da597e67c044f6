/*
 * Carries table-of-contents style and project file entries as two key/value arrays under the
 * XmlToolAdapter root; the counted constructor allocates both at the given sizes, while
 * deserialization uses the empty constructor.
 */
using System.Collections;
using System.Xml.Serialization;

namespace SyveTia.Publish.Adapters.XML
{
	[XmlRootAttribute("XmlToolAdapter", Namespace="urn:SyveTia-XmlToolAdapter-Schema", IsNullable=false)]
	
	public class GeneratePostscriptForPdfXmlParams 
	{
		public DictionaryEntry[] mTocStyles;
		public DictionaryEntry[] mProjectFiles;

		public GeneratePostscriptForPdfXmlParams()
		{

		}

		public GeneratePostscriptForPdfXmlParams(int ParamTocStylesCount, int ParamProjectFilesCount) 
		{
			mTocStyles = new DictionaryEntry[ParamTocStylesCount];
			mProjectFiles = new DictionaryEntry[ParamProjectFilesCount];
		}
	}
}
