/*
 * Wraps one array of attribute entries under the XmlToolAdapter root; the counted constructor
 * presizes it with empty entries, while the parameterless one leaves it null.
 */
using System.Collections;
using System.Xml.Serialization;

namespace SyveTia.Publish.Adapters.XML
{
	[XmlRootAttribute("XmlToolAdapter", Namespace="urn:SyveTia-XmlToolAdapter-Schema", IsNullable=false)]
	
	public class GeneratePostscriptForImageXmlParams 
	{
		public DictionaryEntry[] mAttributes;

		public GeneratePostscriptForImageXmlParams()
		{

		}

		public GeneratePostscriptForImageXmlParams(int ParamAttributesCount)
		{
			mAttributes = new DictionaryEntry[ParamAttributesCount];
		}
	}
}
