// Stands in for the host program's SyveTia.Tools library, which no registry serves: the adapter
// contract that the host calls and the types that the adapter and the host exchange.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using SyveTia.Common;

namespace SyveTia.Tools
{
	/// <summary>
	/// What the host calls on an adapter, after Create.
	/// </summary>
	public interface IToolAdapter : IDisposable
	{
		event UpdateStatusEventHandler UpdateStatus;

		string Name { get; }

		string Checksum { get; }

		Dictionary<string, string> DefaultConfiguration { get; }

		Dictionary<string, string> Configuration { get; }

		bool Create(ISyveTiaApplication applicationInstance, Dictionary<string, string> paramConfiguration);

		bool CheckForUniqueId(string filename, string uniqueID);

		void CheckForUniqueIds(Hashtable fileUniqueHash);

		bool CreatePreviewImages(IProgress ParamProgress, string ParamDocumentPath, string ParamDocumentWIFPath, string ParamPreviewDirectoryPath, string ParamPreviewImagesInfoPath);

		bool DuplicateDocumentAndApplySettings(IProgress ParamProgress, string ParamDocumentPath, string ParamDuplicateDocumentPath,
			bool ParamReapplyListTemplates, IDictionary ParamVariables, IDictionary ParamConditions, IDictionary ParamConditionExpressions, IList ParamXrefFormats, string ParamType);

		bool GeneratePostScriptForImage(IProgress ParamProgress, Hashtable ParamAttributes, string ParamPostScriptPath);

		bool GeneratePostScriptForImage(IProgress ParamProgress, Hashtable ParamAttributes, string ParamPostScriptPath, double ParamEffectiveWidthPx, double ParamEffectiveHeightPx);

		long GeneratePostScriptForPDF(IProgress ParamProgress, string ParamOriginalDocumentPath, string ParamDocumentPath, int ParamPageNumberOffset,
			bool ParamSingleFile, IDictionary ParamTocStyles, IDictionary ParamProjectFiles, string ParamPostScriptFilePath);

		bool GeneratePDF(IProgress ParamProgress, string ParamOriginalDocumentPath, string ParamDocumentPath, bool ParamSingleFile,
			IDictionary ParamTocStyles, IDictionary ParamProjectFiles, string ParamPdfSettings, string ParamPdfFilePath);

		bool GeneratePDFWithSaveAs(IProgress ParamProgress, string ParamOriginalDocumentPath, string ParamDocumentPath, bool ParamSingleFile,
			IDictionary ParamTocStyles, IDictionary ParamProjectFiles, string ParamPdfSettings, string ParamPdfFilePath);

		bool GenerateXML(IProgress ParamProgress, string ParamDocumentPath, string ParamOriginalDocumentPath, string ParamXmlPath);

		bool GetBookComponents(IProgress ParamProgress, string ParamDocumentPath, IList ParamFilesList);

		bool GetFileIncludes(string documentPath, IList includes);

		DocumentEntry.DocumentEntry.DocumentType GetDocumentType(IProgress progress, string documentPath);

		bool GetDocumentComponents(IProgress ParamProgress, IList ParamFilePathList, IDictionary ParamConditionsHash, IDictionary ParamConditionExpressionsHash,
			IDictionary ParamVariablesHash, IDictionary ParamParagraphStylesHash, IDictionary ParamCharacterStylesHash, IDictionary ParamTableStylesHash,
			IDictionary ParamMarkerTypesHash, IDictionary ParamGraphicStylesHash, IDictionary ParamPageStylesHash, IList ParamXrefsList);

		bool NavigateDiscussion(string docPath, string uniqueID);

		bool ReanchorDiscussion(out string uniquePath, out string uniqueID);

		bool UpdateUniqueIDs(string docPath, Hashtable uniqueIDsHash);

		void Stop();

		bool Stopped();
	}

	/// <summary>
	/// Marks the class that the host creates as the adapter.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class ToolAdapterAttribute : Attribute
	{
		public ToolAdapterAttribute(string ParamName)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class ToolAdapterExtensionAttribute : Attribute
	{
		public ToolAdapterExtensionAttribute(string ParamExtension, string ParamDocumentType)
		{
		}
	}

	public delegate void UpdateStatusEventHandler(StatusUpdateArgs ParamArgs);

	public class StatusUpdateArgs : EventArgs
	{
		public StatusUpdateArgs(int ParamMin, int ParamMax, int ParamCurrent, string[] ParamMessage)
		{
		}
	}

	public static class ToolAdapterUtilities
	{
		/// <summary>
		/// "key=value" strings ordered by key.
		/// </summary>
		public static List<string> ConfigurationToOrderedList(Dictionary<string, string> ParamConfiguration)
		{
			List<string> lKeys = new List<string>(ParamConfiguration.Keys);
			lKeys.Sort(StringComparer.Ordinal);
			List<string> lResult = new List<string>();
			foreach (string lKey in lKeys)
			{
				lResult.Add(string.Format("{0}={1}", lKey, ParamConfiguration[lKey]));
			}
			return lResult;
		}

		/// <summary>
		/// The hex MD5 of the UTF-8 text.
		/// </summary>
		public static string StringToMD5Checksum(string ParamText)
		{
			using (MD5 lMD5 = MD5.Create())
			{
				byte[] lHash = lMD5.ComputeHash(Encoding.UTF8.GetBytes(ParamText));
				return BitConverter.ToString(lHash).Replace("-", string.Empty).ToLowerInvariant();
			}
		}
	}

	public class XRefReplacement
	{
		public XRefReplacement(string ParamFormat, string ParamReplacementFormat)
		{
			Format = ParamFormat;
			ReplacementFormat = ParamReplacementFormat;
		}

		public string Format { get; private set; }

		public string ReplacementFormat { get; private set; }
	}

	public class DocumentXRef
	{
		public DocumentXRef(string ParamName, string ParamValue)
		{
			Name = ParamName;
			Value = ParamValue;
		}

		public string Name { get; private set; }

		public string Value { get; private set; }
	}
}

namespace SyveTia.Tools.DocumentEntry
{
	public class DocumentEntry
	{
		public enum DocumentType
		{
			DocumentTypeSingleFile,
			DocumentTypeDocumentSet
		}
	}
}
