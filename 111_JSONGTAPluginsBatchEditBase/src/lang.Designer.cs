namespace JSON.GTA.Plugins.BatchEditBase {
    using System;
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class lang {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal lang() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.Plugins.BatchEditBase.lang", typeof(lang).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string CalcPlaceMode_Ceil {
            get {
                return ResourceManager.GetString("CalcPlaceMode_Ceil", resourceCulture);
            }
        }
        
        internal static string CalcPlaceMode_RoundingDown {
            get {
                return ResourceManager.GetString("CalcPlaceMode_RoundingDown", resourceCulture);
            }
        }
        
        internal static string CalcPlaceMode_RoundingOffMethod {
            get {
                return ResourceManager.GetString("CalcPlaceMode_RoundingOffMethod", resourceCulture);
            }
        }
        
        internal static string Digit_DecimalFour {
            get {
                return ResourceManager.GetString("Digit_DecimalFour", resourceCulture);
            }
        }
        
        internal static string Digit_DecimalOne {
            get {
                return ResourceManager.GetString("Digit_DecimalOne", resourceCulture);
            }
        }
        
        internal static string Digit_DecimalThree {
            get {
                return ResourceManager.GetString("Digit_DecimalThree", resourceCulture);
            }
        }
        
        internal static string Digit_DecimalTwo {
            get {
                return ResourceManager.GetString("Digit_DecimalTwo", resourceCulture);
            }
        }
        
        internal static string Digit_Hundred {
            get {
                return ResourceManager.GetString("Digit_Hundred", resourceCulture);
            }
        }
        
        internal static string Digit_One {
            get {
                return ResourceManager.GetString("Digit_One", resourceCulture);
            }
        }
        
        internal static string Digit_Ten {
            get {
                return ResourceManager.GetString("Digit_Ten", resourceCulture);
            }
        }
        
        internal static string Digit_TenThousand {
            get {
                return ResourceManager.GetString("Digit_TenThousand", resourceCulture);
            }
        }
        
        internal static string Digit_Thousand {
            get {
                return ResourceManager.GetString("Digit_Thousand", resourceCulture);
            }
        }
        
        internal static string ProcessorAddNumberTitle {
            get {
                return ResourceManager.GetString("ProcessorAddNumberTitle", resourceCulture);
            }
        }
        
        internal static string ProcessorArgumentEmptyValueMessage {
            get {
                return ResourceManager.GetString("ProcessorArgumentEmptyValueMessage", resourceCulture);
            }
        }
        
        internal static string ProcessorArgumentInvalidValueMessage {
            get {
                return ResourceManager.GetString("ProcessorArgumentInvalidValueMessage", resourceCulture);
            }
        }
        
        internal static string ProcessorComboTitle {
            get {
                return ResourceManager.GetString("ProcessorComboTitle", resourceCulture);
            }
        }
        
        internal static string ProcessorDivideNumberTitle {
            get {
                return ResourceManager.GetString("ProcessorDivideNumberTitle", resourceCulture);
            }
        }
        
        internal static string ProcessorMultiplyNumberTitle {
            get {
                return ResourceManager.GetString("ProcessorMultiplyNumberTitle", resourceCulture);
            }
        }
        
        internal static string ProcessorNumberKeepDigitDescribeFormat {
            get {
                return ResourceManager.GetString("ProcessorNumberKeepDigitDescribeFormat", resourceCulture);
            }
        }
        
        internal static string ProcessorNumberKeepDigitTitle {
            get {
                return ResourceManager.GetString("ProcessorNumberKeepDigitTitle", resourceCulture);
            }
        }
        
        internal static string ProcessorReplaceNumberTitle {
            get {
                return ResourceManager.GetString("ProcessorReplaceNumberTitle", resourceCulture);
            }
        }
        
        internal static string ProcessorSubtractNumberTitle {
            get {
                return ResourceManager.GetString("ProcessorSubtractNumberTitle", resourceCulture);
            }
        }
        
        internal static string ProcessorZeroNumberErrorMessage {
            get {
                return ResourceManager.GetString("ProcessorZeroNumberErrorMessage", resourceCulture);
            }
        }
    }
}
