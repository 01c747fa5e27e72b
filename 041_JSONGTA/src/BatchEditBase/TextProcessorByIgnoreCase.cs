/*
 * Base for text processors whose argument is a text plus an ignore-case flag. The nested Info
 * holds both, notifies bindings when either changes, reports blank text as an error, and saves and
 * loads itself as JSON. The processor itself only supplies a fresh Info as the default argument.
 */
using Newtonsoft.Json.Linq;
using System.ComponentModel;

namespace JSON.GTA.BatchEditBase
{
    /// <summary>
    /// 忽略大小写处理器
    /// </summary>
    public abstract class TextProcessorByIgnoreCase : TextProcessorBase<TextProcessorByIgnoreCase.Info>
    {
        /// <summary>
        /// 参数信息
        /// </summary>
        public class Info : ProcessorConvert, IDataErrorInfo
        {
            /// <summary>
            /// OnPropertyChanged does nothing while no handler is attached.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

            private string _text;
            /// <summary>
            /// 需要添加的文本
            /// </summary>
            public string Text
            {
                get { return _text; }
                set
                {
                    // Notifies only on an actual change.
                    if (_text != value)
                    {
                        _text = value;
                        OnPropertyChanged("Text");
                    }
                }
            }

            /// <summary>
            /// Case is ignored by default.
            /// </summary>
            private bool _ignoreCase = true;
            /// <summary>
            /// 忽略大小写
            /// </summary>
            public bool IgnoreCase
            {
                get { return _ignoreCase; }
                set
                {
                    if (_ignoreCase != value)
                    {
                        _ignoreCase = value;
                        OnPropertyChanged("IgnoreCase");
                    }
                }
            }

            #region IDataErrorInfo 成员

            public string Error
            {
                // Only Text is validated, so Error is empty whenever Text is filled in.
                get { return this["Text"]; }
            }

            public string this[string columnName]
            {
                get
                {
                    // Uses IsNullOrWhiteSpace, so text made only of spaces also counts as missing.
                    if (columnName == "Text" && string.IsNullOrWhiteSpace(Text))
                    {
                        return  lang.ProcessorArgumentEmptyValueMessage;
                    }
                    return string.Empty;
                }
            }

            #endregion

            public override string ToString()
            {
                // Formats the text with the localized pattern, and appends the ignore-case note
                // when that flag is set.
                string str = string.Format(lang.TextProcessorInfoFormat, Text);
                if (IgnoreCase) str += lang.ProcessorIgnoreCaseMessage;
                return str;
            }

            public override string SerializeObject()
            {
                // The property names must match the keys read back in DeserializeObject.
                var params2 = new { Text = Text, IgnoreCase = IgnoreCase};
                return base.SerializeObject(params2);
            }

            public override void DeserializeObject(string Data)
            {
                // Assigning through the properties fires change notifications during loading.
                JObject jsonObject = JObject.Parse(Data);
                Text = jsonObject.Value<string>("Text");
                IgnoreCase = jsonObject.Value<bool>("IgnoreCase");            
            }
        }


        public abstract override string Title { get; }

        protected abstract override string Process(string value, Info argument);
        public TextProcessorByIgnoreCase(bool isMultiline)
            : base(isMultiline)
        { 
        }

        protected override Info GetArgumentDefault()
        {
            return new Info();
        }

    }
}
