/*
 * Runs find-and-replace over the custom names of SKU properties in a batch edit. Each item's
 * CustomAttrValue is passed through StringUtility.Replace with the find text, the replacement text
 * and the IgnoreCase and FullWord flags from the argument, and the list is changed in place. The
 * argument is the namespace-level Info class declared here, not the Info classes nested in other
 * processors. It checks that FindText is not empty, describes itself in ToString, and saves its
 * four settings as JSON with matching key names.
 */
using System;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Utilities;
namespace JSON.GTA.Ali.BatchEdit.Processor
{
    /// <summary>
    /// 1,批量替换比率:查找替换（wish规格属性）
    /// </summary>
    class SkupropertyCustomReplaceProcessor : ProcessorBase<System.Collections.Generic.List<AliProductSkuProperty>, Info>
    {
        public override string Title
        {
            get { return "查找替换"; }
        }
        public override string DataTemplateKey
        {
            get { return "FindAndReplaceTextProcessor"; }
        }
        protected override Info GetArgumentDefault()
        {
            return new Info();
        }

        protected override System.Collections.Generic.List<AliProductSkuProperty> Process(System.Collections.Generic.List<AliProductSkuProperty> value, Info argument)
        {
            // Items are rewritten only when the list passes IsEmptyAndGreaterThanZero; otherwise
            // the input is returned as it came.
            if (value.IsEmptyAndGreaterThanZero())
            {
                foreach (var item in value)
                {
                    item.CustomAttrValue = StringUtility.Replace(item.CustomAttrValue, argument.FindText, argument.ReplaceText, argument.IgnoreCase, argument.FullWord);
                }

            }
            return value;
        }
    }

    /// <summary>
    /// 替换文本参数。
    /// </summary>
    class Info : ProcessorConvert, System.ComponentModel.IDataErrorInfo
    {
        #region 属性定义
        /// <summary>
        /// 返回要查找的文本。
        /// </summary>
        private string _findText;
        /// <summary>
        /// Shared by the setter notification, the indexer and DeserializeObject, so the property
        /// name, the validated column and the JSON key stay identical.
        /// </summary>
        private const string FindTextColumnName = "FindText";
        public string FindText
        {
            get { return this._findText; }
            set
            {
                if (this._findText != value)
                {
                    this._findText = value;
                    this.OnPropertyChanged(FindTextColumnName);
                    // Also notifies a "Describe" property, so anything bound to it refreshes when
                    // the search text changes.
                    this.OnPropertyChanged("Describe");
                }
            }
        }

        /// <summary>
        /// 返回要用来替换的文本。
        /// </summary>
        private string _replaceText;
        public string ReplaceText
        {
            get { return this._replaceText; }
            set
            {
                if (this._replaceText != value)
                {
                    this._replaceText = value;
                    this.OnPropertyChanged("ReplaceText");
                }
            }
        }

        /// <summary>
        /// 返回或设置一个值，该值指示是否忽略大小写。
        /// </summary>
        private bool _ignoreCase = true;
        /// <summary>
        /// Defaults to true and is passed as the ignore-case flag to StringUtility.Replace.
        /// </summary>
        public bool IgnoreCase
        {
            get { return this._ignoreCase; }
            set
            {
                if (this._ignoreCase != value)
                {
                    this._ignoreCase = value;
                    this.OnPropertyChanged("IgnoreCase");
                }
            }
        }

        /// <summary>
        /// 全字，不是查找完整的关键词，就是关键词的一部分。
        /// </summary>
        private bool _fullWord =false;
        public bool FullWord
        {
            get { return _fullWord; }
            set
            {
                if (_fullWord != value)
                {
                    this._fullWord = value;
                    this.OnPropertyChanged("FullWord");
                }
            }
        }
        #endregion

        #region 实现 IDataErrorInfo 接口的错误信息处理
        /// <summary>
        /// 获取此对象的错误信息。
        /// </summary>
        public string Error
        {
            // Only FindText is validated, so the object-level error equals that column's message.
            get { return this[FindTextColumnName]; }
        }
        /// <summary>
        /// 获取指定属性的错误信息。
        /// </summary>
        /// <param name="columnName">要查询其错误消息的属性的名称。</param>
        /// <returns></returns>
        public string this[string columnName]
        {
            get
            {
                if (columnName == Info.FindTextColumnName)
                {
                    // IsNullOrEmpty lets a whitespace-only search text through. A null or empty
                    // ReplaceText is allowed and is shown as empty in ToString.
                    if (string.IsNullOrEmpty(this.FindText))
                    {
                        return "请输入内容。";
                    }
                }
                return string.Empty;
            }
        }
        #endregion

        #region 实现处理器属性
        /// <summary>
        /// 将当前对象转换为字符串。 
        /// </summary>
        /// <returns>当前 System.String 形式的对象。</returns>
        public override string ToString()
        {
            // Builds the summary from FindText and ReplaceText and appends the ignore-case note
            // when that flag is set; FullWord does not appear in the summary. Example: FindText
            // "red", a null ReplaceText and IgnoreCase true select the first format and then
            // append the ignore-case sentence.
            string describe;
            if (string.IsNullOrEmpty(ReplaceText))
            {
                describe = string.Format("“{0}”；替换的内容：空", FindText);
            }
            else
            {
                describe = string.Format("“{0}”；替换的内容：“{1}”", FindText, ReplaceText);
            }
            if (IgnoreCase)
            {
                describe += "并忽略大小写。";
            }
            return describe;
        }
        #endregion
        #region  重写保存处理器参数方法
        /// <summary>
        /// 序列化为保存处理器参数。
        /// </summary>
        /// <returns>已序列化为所有属性值的 JSON 字符串。</returns>
        public override string SerializeObject()
        {
            return base.SerializeObject(new { this.FindText, this.ReplaceText, this.IgnoreCase, this.FullWord });
        }


        /// <summary>
        /// 反序列化处理器参数。
        /// </summary>
        /// <param name="Data">已序列化为所有属性值的 JSON 字符串。</param>
        public override void DeserializeObject(string Data)
        {
            Newtonsoft.Json.Linq.JObject jsonModel = Newtonsoft.Json.Linq.JObject.Parse(Data);
            // The keys mirror the anonymous property names used in SerializeObject.
            this.FindText = jsonModel.Value<String>(FindTextColumnName);
            this.ReplaceText = jsonModel.Value<String>("ReplaceText");
            this.IgnoreCase = jsonModel.Value<Boolean>("IgnoreCase");
            this.FullWord = jsonModel.Value<Boolean>("FullWord");
        }
        #endregion
    }

}
