namespace LANDEFEN.UI.UILib.ToolBar {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class StringTable {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal StringTable() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("LANDEFEN.UI.UILib.ToolBar.StringTable", typeof(StringTable).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string BlockStylesText {
            get {
                return ResourceManager.GetString("BlockStylesText", resourceCulture);
            }
        }
        
        internal static string ByBlockLayerText {
            get {
                return ResourceManager.GetString("ByBlockLayerText", resourceCulture);
            }
        }
        
        internal static string ByInsertLayerText {
            get {
                return ResourceManager.GetString("ByInsertLayerText", resourceCulture);
            }
        }
        
        internal static string ByLayerText {
            get {
                return ResourceManager.GetString("ByLayerText", resourceCulture);
            }
        }
        
        internal static string DefaultStrokeName {
            get {
                return ResourceManager.GetString("DefaultStrokeName", resourceCulture);
            }
        }
        
        internal static string FontText {
            get {
                return ResourceManager.GetString("FontText", resourceCulture);
            }
        }
        
        internal static string ImageText {
            get {
                return ResourceManager.GetString("ImageText", resourceCulture);
            }
        }
        
        internal static string ListBoxItemTextFormatString {
            get {
                return ResourceManager.GetString("ListBoxItemTextFormatString", resourceCulture);
            }
        }
        
        internal static string None {
            get {
                return ResourceManager.GetString("None", resourceCulture);
            }
        }
        
        internal static string PtText {
            get {
                return ResourceManager.GetString("PtText", resourceCulture);
            }
        }
        
        internal static string SizeText {
            get {
                return ResourceManager.GetString("SizeText", resourceCulture);
            }
        }
        
        internal static string StrokeButtonText {
            get {
                return ResourceManager.GetString("StrokeButtonText", resourceCulture);
            }
        }
        
        internal static string StrokeReassign {
            get {
                return ResourceManager.GetString("StrokeReassign", resourceCulture);
            }
        }
        
        internal static string TextText {
            get {
                return ResourceManager.GetString("TextText", resourceCulture);
            }
        }
        
        internal static string ToolShortcutNameFormatString {
            get {
                return ResourceManager.GetString("ToolShortcutNameFormatString", resourceCulture);
            }
        }
        
        internal static string ToolTipFormatString {
            get {
                return ResourceManager.GetString("ToolTipFormatString", resourceCulture);
            }
        }
        
        internal static string VariesText {
            get {
                return ResourceManager.GetString("VariesText", resourceCulture);
            }
        }
    }
}
