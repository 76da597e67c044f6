/*
 * Describes the root element of an XmlToolAdapter parameter document that lists document
 * components. It holds nine arrays of key/value entries: conditions, variables, paragraph,
 * character, table, graphic and page styles, marker types, and cross-references. The counted
 * constructor presizes every array so callers can fill slots by index. The empty constructor
 * leaves the arrays null so XmlSerializer can fill them when reading.
 */
using System.Collections;
using System.Xml.Serialization;

namespace SyveTia.Publish.Adapters.XML
{
	[XmlRootAttribute("XmlToolAdapter", Namespace="urn:SyveTia-XmlToolAdapter-Schema", IsNullable=false)]
	
	public class DocumentComponentsXmlParams 
	{
		public DictionaryEntry[] mConditions;
		public DictionaryEntry[] mVariables;
		public DictionaryEntry[] mParagraphStyles;
		public DictionaryEntry[] mCharacterStyles;
		public DictionaryEntry[] mTableStyles;
		public DictionaryEntry[] mMarkerTypes;
		public DictionaryEntry[] mGraphicStyles;
		public DictionaryEntry[] mPageStyles;
		public DictionaryEntry[] mXRefs;

		public DocumentComponentsXmlParams()
		{

		}

		/// <summary>
		/// Each count sets the size of one array of default entries whose Key and Value are null; a
		/// negative count throws OverflowException.
		/// </summary>
		public DocumentComponentsXmlParams(
			int	ParamConditionsCount, 
			int	ParamVariablesCount, 
			int	ParamParagraphStylesCount, 
			int	ParamCharacterStylesCount, 
			int	ParamTableStylesCount, 
			int	ParamMarkerTypesCount, 
			int	ParamGraphicStylesCount, 
			int	ParamPageStylesCount, 
			int	ParamXRefsCount) 
		{
			mConditions = new DictionaryEntry[ParamConditionsCount];
			mVariables = new DictionaryEntry[ParamVariablesCount];
			mParagraphStyles = new DictionaryEntry[ParamParagraphStylesCount];
			mCharacterStyles = new DictionaryEntry[ParamCharacterStylesCount];
			mTableStyles = new DictionaryEntry[ParamTableStylesCount];
			mMarkerTypes = new DictionaryEntry[ParamMarkerTypesCount];
			mGraphicStyles = new DictionaryEntry[ParamGraphicStylesCount];
			mPageStyles = new DictionaryEntry[ParamPageStylesCount];
			mXRefs = new DictionaryEntry[ParamXRefsCount];
		}

		
	}
}
