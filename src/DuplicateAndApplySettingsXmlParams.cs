/*
 * Holds variable, condition and cross-reference entries as key/value arrays under the same
 * XmlToolAdapter root and namespace; the arrays stay null unless the counted constructor sizes
 * them.
 */
using System.Collections;
using System.Xml.Serialization;

namespace SyveTia.Publish.Adapters.XML
{
	[XmlRootAttribute("XmlToolAdapter", Namespace="urn:SyveTia-XmlToolAdapter-Schema", IsNullable=false)]
	
	public class DuplicateAndApplySettingsXmlParams 
	{
		public DictionaryEntry[] mVariables;
		public DictionaryEntry[] mConditions;
		public DictionaryEntry[] mXRefs;

		public DuplicateAndApplySettingsXmlParams()
		{

		}

		public DuplicateAndApplySettingsXmlParams(int ParamVariablesCount, 
			int	ParamConditionsCount, 
			int	ParamXRefsCount) 
		{
			mVariables = new DictionaryEntry[ParamVariablesCount];
			mConditions = new DictionaryEntry[ParamConditionsCount];
			mXRefs = new DictionaryEntry[ParamXRefsCount];
		}

		
	}
}
