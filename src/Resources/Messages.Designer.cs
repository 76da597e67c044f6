namespace SyveTia.Publish.Adapters.XML.Resources {


    [System.CodeDom.Compiler.GeneratedCodeAttribute("DMKSoftware.CodeGenerators.Tools.StronglyTypedResourceBuilderEx", "2.4.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Messages {
        
        // Keys for the ResourceManager.
        public class ResourceNames  {
            public const string DITAOTVersionDeprecated = "DITAOTVersionDeprecated";
            public const string DITAOTVersionUnsupported = "DITAOTVersionUnsupported";
            public const string DuplicateDocTypeHandler = "DuplicateDocTypeHandler";
            public const string ErrorProcessingXslTransform = "ErrorProcessingXslTransform";
            public const string PDFNotCreated = "PDFNotCreated";
            public const string PDFPostScriptNotCreated = "PDFPostScriptNotCreated";
            public const string XmlAdapterLicenseException = "XmlAdapterLicenseException";
            public const string XmlAdapterProductName = "XmlAdapterProductName";
        }

        private static global::System.Resources.ResourceManager _resourceManager;
        private static global::System.Globalization.CultureInfo _resourceCulture;
        private static object _internalSyncObject;

        public Messages() {
        }
        
        public static object InternalSyncObject {
            get {
                if ((_internalSyncObject == null)) {
                    global::System.Threading.Interlocked.CompareExchange(ref _internalSyncObject, new object(), null);
                }
                return _internalSyncObject;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((_resourceManager == null)) 
                {
					lock (InternalSyncObject)
					{
						if ((_resourceManager == null)) 
						{
							global::System.Threading.Interlocked.Exchange(ref _resourceManager, new global::System.Resources.ResourceManager("SyveTia.Publish.Adapters.XML.Resources.Messages", typeof(Messages).Assembly));
						}
					}
				}
				return _resourceManager;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return _resourceCulture;
            }
            set {
                _resourceCulture = value;
            }
        }
		
        public static string DITAOTVersionDeprecated {
            get {
                return ResourceManager.GetString("DITAOTVersionDeprecated", _resourceCulture);
            }
        }
		
        public static string DITAOTVersionUnsupported {
            get {
                return ResourceManager.GetString("DITAOTVersionUnsupported", _resourceCulture);
            }
        }
		
        public static string DuplicateDocTypeHandler {
            get {
                return ResourceManager.GetString("DuplicateDocTypeHandler", _resourceCulture);
            }
        }
		
        public static string ErrorProcessingXslTransform {
            get {
                return ResourceManager.GetString("ErrorProcessingXslTransform", _resourceCulture);
            }
        }
		
        public static string PDFNotCreated {
            get {
                return ResourceManager.GetString("PDFNotCreated", _resourceCulture);
            }
        }
		
        public static string PDFPostScriptNotCreated {
            get {
                return ResourceManager.GetString("PDFPostScriptNotCreated", _resourceCulture);
            }
        }
		
        public static string XmlAdapterLicenseException {
            get {
                return ResourceManager.GetString("XmlAdapterLicenseException", _resourceCulture);
            }
        }
		
        public static string XmlAdapterProductName {
            get {
                return ResourceManager.GetString("XmlAdapterProductName", _resourceCulture);
            }
        }

        public static string DITAOTVersionDeprecatedFormat(object arg0)
		{
			return string.Format(_resourceCulture, DITAOTVersionDeprecated, arg0);
		}
		
        public static string DITAOTVersionUnsupportedFormat(object arg0)
		{
			return string.Format(_resourceCulture, DITAOTVersionUnsupported, arg0);
		}
		
        public static string DuplicateDocTypeHandlerFormat(object arg0, object arg1, object arg2, object arg3)
		{
			return string.Format(_resourceCulture, DuplicateDocTypeHandler, arg0, arg1, arg2, arg3);
		}
		
        public static string ErrorProcessingXslTransformFormat(object arg0)
		{
			return string.Format(_resourceCulture, ErrorProcessingXslTransform, arg0);
		}
		
        public static string PDFNotCreatedFormat(object arg0)
		{
			return string.Format(_resourceCulture, PDFNotCreated, arg0);
		}
		
        public static string PDFPostScriptNotCreatedFormat(object arg0)
		{
			return string.Format(_resourceCulture, PDFPostScriptNotCreated, arg0);
		}
	}
}
