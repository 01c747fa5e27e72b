namespace JSON.GTA.BatchEditBase {
    /// <summary>
    ///   一个强类型的资源类，用于查找本地化的字符串等。
    /// </summary>
    // 此类是由 StronglyTypedResourceBuilder
    // 类通过类似于 ResGen 或 Visual Studio 的工具自动生成的。
    // 若要添加或移除成员，请编辑 .ResX 文件，然后重新运行 ResGen
    // (以 /str 作为命令选项)，或重新生成 VS 项目。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class lang {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal lang() {
        }
        
        /// <summary>
        ///   返回此类使用的缓存的 ResourceManager 实例。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("JSON.GTA.BatchEditBase.lang", typeof(lang).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   使用此强类型资源类，为所有资源查找
        ///   替代当前线程的 CurrentUICulture 属性。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   查找类似 添加字段 的本地化字符串。
        /// </summary>
        internal static string AddCustomPropertiesProcessor {
            get {
                return ResourceManager.GetString("AddCustomPropertiesProcessor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 输入格式不符合要求 的本地化字符串。
        /// </summary>
        internal static string ArgumentExceptionMessage {
            get {
                return ResourceManager.GetString("ArgumentExceptionMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 向上进位 的本地化字符串。
        /// </summary>
        internal static string CalcPlaceMode_Ceil {
            get {
                return ResourceManager.GetString("CalcPlaceMode_Ceil", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 向下舍去 的本地化字符串。
        /// </summary>
        internal static string CalcPlaceMode_RoundingDown {
            get {
                return ResourceManager.GetString("CalcPlaceMode_RoundingDown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 四舍五入 的本地化字符串。
        /// </summary>
        internal static string CalcPlaceMode_RoundingOffMethod {
            get {
                return ResourceManager.GetString("CalcPlaceMode_RoundingOffMethod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 角 的本地化字符串。
        /// </summary>
        internal static string Digit_DecimalFour {
            get {
                return ResourceManager.GetString("Digit_DecimalFour", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 十进位 的本地化字符串。
        /// </summary>
        internal static string Digit_DecimalOne {
            get {
                return ResourceManager.GetString("Digit_DecimalOne", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 分 的本地化字符串。
        /// </summary>
        internal static string Digit_DecimalThree {
            get {
                return ResourceManager.GetString("Digit_DecimalThree", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 百进位 的本地化字符串。
        /// </summary>
        internal static string Digit_DecimalTwo {
            get {
                return ResourceManager.GetString("Digit_DecimalTwo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 百位 的本地化字符串。
        /// </summary>
        internal static string Digit_Hundred {
            get {
                return ResourceManager.GetString("Digit_Hundred", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 个位 的本地化字符串。
        /// </summary>
        internal static string Digit_One {
            get {
                return ResourceManager.GetString("Digit_One", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 十位 的本地化字符串。
        /// </summary>
        internal static string Digit_Ten {
            get {
                return ResourceManager.GetString("Digit_Ten", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 万位 的本地化字符串。
        /// </summary>
        internal static string Digit_TenThousand {
            get {
                return ResourceManager.GetString("Digit_TenThousand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 千位 的本地化字符串。
        /// </summary>
        internal static string Digit_Thousand {
            get {
                return ResourceManager.GetString("Digit_Thousand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 首字母为小写 的本地化字符串。
        /// </summary>
        internal static string FirstLetterToLowerTextTitle {
            get {
                return ResourceManager.GetString("FirstLetterToLowerTextTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 首字母为大写 的本地化字符串。
        /// </summary>
        internal static string FirstLetterToUpperTextTitle {
            get {
                return ResourceManager.GetString("FirstLetterToUpperTextTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 转化为大写 的本地化字符串。
        /// </summary>
        internal static string FirstToUpperTextTitle {
            get {
                return ResourceManager.GetString("FirstToUpperTextTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 输入的数字格式非法，非法输入会导致处理出错！ 的本地化字符串。
        /// </summary>
        internal static string InvalidNumberMessage {
            get {
                return ResourceManager.GetString("InvalidNumberMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 加法 的本地化字符串。
        /// </summary>
        internal static string ProcessorAddNumberTitle {
            get {
                return ResourceManager.GetString("ProcessorAddNumberTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 增加% 的本地化字符串。
        /// </summary>
        internal static string ProcessorAddPercentageTitle {
            get {
                return ResourceManager.GetString("ProcessorAddPercentageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 ‘空’输入会导致处理出错！ 的本地化字符串。
        /// </summary>
        internal static string ProcessorArgumentEmptyValueMessage {
            get {
                return ResourceManager.GetString("ProcessorArgumentEmptyValueMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 输入的内容不符合要求，非法输入会导致处理出错！ 的本地化字符串。
        /// </summary>
        internal static string ProcessorArgumentInvalidValueMessage {
            get {
                return ResourceManager.GetString("ProcessorArgumentInvalidValueMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 将文本放在内容的后面 的本地化字符串。
        /// </summary>
        internal static string ProcessorBehindAddTextDescribeFormat {
            get {
                return ResourceManager.GetString("ProcessorBehindAddTextDescribeFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 内容后面添加文本 的本地化字符串。
        /// </summary>
        internal static string ProcessorBehindAddTextTitle {
            get {
                return ResourceManager.GetString("ProcessorBehindAddTextTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 从内容的后部删除 {0} 个字符 的本地化字符串。
        /// </summary>
        internal static string ProcessorBehindRemoveTextDescribeFormat {
            get {
                return ResourceManager.GetString("ProcessorBehindRemoveTextDescribeFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 删除后部字符 的本地化字符串。
        /// </summary>
        internal static string ProcessorBehindRemoveTextTitle {
            get {
                return ResourceManager.GetString("ProcessorBehindRemoveTextTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 无法转换为对应的内容 的本地化字符串。
        /// </summary>
        internal static string ProcessorComboDescribeEmptyMessage {
            get {
                return ResourceManager.GetString("ProcessorComboDescribeEmptyMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 {0} 转换为 {1} 的本地化字符串。
        /// </summary>
        internal static string ProcessorComboDescribeFormat {
            get {
                return ResourceManager.GetString("ProcessorComboDescribeFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 状态转换 的本地化字符串。
        /// </summary>
        internal static string ProcessorComboTitle {
            get {
                return ResourceManager.GetString("ProcessorComboTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 除法 的本地化字符串。
        /// </summary>
        internal static string ProcessorDivideNumberTitle {
            get {
                return ResourceManager.GetString("ProcessorDivideNumberTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 { 类型：{0}，忽略大小写：{1} } 的本地化字符串。
        /// </summary>
        internal static string ProcessorFindAndReplaceOptionsFormat {
            get {
                return ResourceManager.GetString("ProcessorFindAndReplaceOptionsFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 将 {0} 并 {1} 匹配的内容替换为空. 的本地化字符串。
        /// </summary>
        internal static string ProcessorFindAndReplaceTextInfoEmptyFormat {
            get {
                return ResourceManager.GetString("ProcessorFindAndReplaceTextInfoEmptyFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 将 {0} 并 {1} 替换为 {2}。 的本地化字符串。
        /// </summary>
        internal static string ProcessorFindAndReplaceTextInfoFormat {
            get {
                return ResourceManager.GetString("ProcessorFindAndReplaceTextInfoFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 按文本替换 的本地化字符串。
        /// </summary>
        internal static string ProcessorFindAndReplaceTextTitle {
            get {
                return ResourceManager.GetString("ProcessorFindAndReplaceTextTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 将文本放在内容的前面 的本地化字符串。
        /// </summary>
        internal static string ProcessorFrontAddTextDescribeFormat {
            get {
                return ResourceManager.GetString("ProcessorFrontAddTextDescribeFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 内容前面添加文本 的本地化字符串。
        /// </summary>
        internal static string ProcessorFrontAddTextTitle {
            get {
                return ResourceManager.GetString("ProcessorFrontAddTextTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 从内容的前部删除 {0} 个字符 的本地化字符串。
        /// </summary>
        internal static string ProcessorFrontRemoveTextDescribeFormat {
            get {
                return ResourceManager.GetString("ProcessorFrontRemoveTextDescribeFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 删除前部字符 的本地化字符串。
        /// </summary>
        internal static string ProcessorFrontRemoveTextTitle {
            get {
                return ResourceManager.GetString("ProcessorFrontRemoveTextTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 忽略大小写。 的本地化字符串。
        /// </summary>
        internal static string ProcessorIgnoreCaseMessage {
            get {
                return ResourceManager.GetString("ProcessorIgnoreCaseMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 递加追加 的本地化字符串。
        /// </summary>
        internal static string ProcessorIncreaseAddTextTitle {
            get {
                return ResourceManager.GetString("ProcessorIncreaseAddTextTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 乘法 的本地化字符串。
        /// </summary>
        internal static string ProcessorMultiplyNumberTitle {
            get {
                return ResourceManager.GetString("ProcessorMultiplyNumberTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 保留{0}位 的本地化字符串。
        /// </summary>
        internal static string ProcessorNumberKeepDigitDescribeFormat {
            get {
                return ResourceManager.GetString("ProcessorNumberKeepDigitDescribeFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 保留小数 的本地化字符串。
        /// </summary>
        internal static string ProcessorNumberKeepDigitTitle {
            get {
                return ResourceManager.GetString("ProcessorNumberKeepDigitTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 替换文本为{0}。 的本地化字符串。
        /// </summary>
        internal static string ProcessorReplaceAllTextDescribeEmptyMessage {
            get {
                return ResourceManager.GetString("ProcessorReplaceAllTextDescribeEmptyMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 替换文本为{0}，{1}。 的本地化字符串。
        /// </summary>
        internal static string ProcessorReplaceAllTextDescribeFormat {
            get {
                return ResourceManager.GetString("ProcessorReplaceAllTextDescribeFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 替换文本 的本地化字符串。
        /// </summary>
        internal static string ProcessorReplaceAllTextTitle {
            get {
                return ResourceManager.GetString("ProcessorReplaceAllTextTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 替换数字 的本地化字符串。
        /// </summary>
        internal static string ProcessorReplaceNumberTitle {
            get {
                return ResourceManager.GetString("ProcessorReplaceNumberTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 减法 的本地化字符串。
        /// </summary>
        internal static string ProcessorSubtractNumberTitle {
            get {
                return ResourceManager.GetString("ProcessorSubtractNumberTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 减少% 的本地化字符串。
        /// </summary>
        internal static string ProcessorSubtractPercentageTitle {
            get {
                return ResourceManager.GetString("ProcessorSubtractPercentageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 被除数不能为0 的本地化字符串。
        /// </summary>
        internal static string ProcessorZeroNumberErrorMessage {
            get {
                return ResourceManager.GetString("ProcessorZeroNumberErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   查找类似 {0} | {1} 的本地化字符串。
        /// </summary>
        internal static string TextProcessorInfoFormat {
            get {
                return ResourceManager.GetString("TextProcessorInfoFormat", resourceCulture);
            }
        }
    }
}
