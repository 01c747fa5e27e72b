/*
 * Replaces a search text within each value, with options for case-insensitive and whole-word
 * matching. The nested Info holds the search text, the replacement and the two flags. It raises
 * change notifications for binding, reports a missing search text as an error, and writes and
 * reads itself as JSON. The processor supplies a fresh Info as the default argument, checks it in
 * VerifyArgument, and hands the replacement itself to StringUtility.Replace.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json.Linq;
using JSON.GTA.Utilities;

namespace JSON.GTA.BatchEditBase
{
    /// <summary>
    /// 查找替换处理器
    /// </summary>
    public class FindAndReplaceTextProcessor : TextProcessorBase<FindAndReplaceTextProcessor.Info>
    {
        /// <summary>
        /// 参数信息
        /// </summary>
        public class Info : ProcessorConvert, IDataErrorInfo
        {
            /// <summary>
            /// Raised by the setters below. OnPropertyChanged does nothing while no handler is
            /// attached.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

            private string _findText;

            /// <summary>
            /// Shared by the FindText setter and the validation indexer, so the notified name and
            /// the validated column name stay the same.
            /// </summary>
            private const string FindTextColumnName="FindText";

            /// <summary>
            /// 查找文本
            /// </summary>
            public string FindText
            {
                get { return _findText; }
                set
                {
                    // A change also notifies "Describe", so anything bound to that name refreshes
                    // with the new search text.
                    if (_findText != value)
                    {
                        _findText = value;
                        OnPropertyChanged(FindTextColumnName);
                        OnPropertyChanged("Describe");
                    }
                }
            }

            private string _replaceText;
            /// <summary>
            /// 替换文本
            /// </summary>
            public string ReplaceText
            {
                get { return _replaceText; }
                set
                {
                    if (_replaceText != value)
                    {
                        _replaceText = value;
                        OnPropertyChanged("ReplaceText");
                    }
                }
            }

            /// <summary>
            /// Case is ignored by default for a new Info.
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

            private bool _fullWord;
            /// <summary>
            /// 全字匹配
            /// </summary>
            public bool FullWord
            {
                get { return _fullWord; }
                set
                {
                    if (_fullWord != value)
                    {
                        _fullWord = value;
                        OnPropertyChanged("FullWord");
                    }
                }
            }

            #region IDataErrorInfo 成员

            /// <summary>
            /// Only the search text is validated, so an empty result means the whole Info is valid.
            /// </summary>
            public string Error
            {
                get { return this[FindTextColumnName]; }
            }

            public string this[string columnName]
            {
                get
                {
                    // Any other column name, or a FindText that is set, yields an empty string,
                    // meaning no error.
                    if (columnName == FindTextColumnName)
                    {
                        if (string.IsNullOrEmpty(FindText))
                        {
                            return lang.ProcessorArgumentEmptyValueMessage;
                        }
                    }
                    return string.Empty;
                }
            }

            #endregion

            /// <summary>
            /// The shorter format is used when ReplaceText is null or empty, and the ignore-case
            /// note is appended when that flag is set. FullWord does not appear in this text.
            /// </summary>
            public override string ToString()
            {
                string str;
                if (string.IsNullOrEmpty(ReplaceText))
                {
                    str = string.Format(lang.ProcessorFindAndReplaceTextInfoEmptyFormat, FindText);
                }
                else
                {
                    str = string.Format(lang.ProcessorFindAndReplaceTextInfoFormat, FindText, ReplaceText);
                }

                if (IgnoreCase)
                {
                    str += lang.ProcessorIgnoreCaseMessage;
                }
                return str;
            }

            public override string SerializeObject()
            {
                // Only these four options are written. The property names must match the keys read
                // back in DeserializeObject.
                var params2 = new { FindText = FindText, ReplaceText = ReplaceText, IgnoreCase = IgnoreCase, FullWord = FullWord };
                return base.SerializeObject(params2);
            }

            public override void DeserializeObject(string Data)
            {
                // Each value is assigned through its property, so loading also fires change
                // notifications.
                JObject jsonObject = JObject.Parse(Data);
                this.FindText = jsonObject.Value<string>("FindText");
                ReplaceText = jsonObject.Value<string>("ReplaceText");
                IgnoreCase = jsonObject.Value<bool>("IgnoreCase");
                FullWord = jsonObject.Value<bool>("FullWord");
            }
        }

        public FindAndReplaceTextProcessor(bool isMultiline)
            : base(isMultiline)
        { 
        }

        public override string Title
        {
            get { return lang.ProcessorFindAndReplaceTextTitle; }
        }

        public override string DataTemplateKey
        {
            get { return "FindAndReplaceTextProcessor"; }
        }

        protected override Info GetArgumentDefault()
        {
            return new Info();
        }

        protected override string VerifyArgument(Info argument)
        {
            // A null argument gives the invalid-value message. Otherwise the Info's Error is
            // returned, which is empty when FindText is set.
            return argument?.Error??lang.ProcessorArgumentInvalidValueMessage;
        }

        protected override string Process(string value, Info argument)
        {
            // The replacement call is skipped for a null or empty value, a null argument, or
            // identical search and replacement texts.
            if (string.IsNullOrEmpty(value) || argument == null || argument.FindText == argument.ReplaceText)
            {
                return value;
            }
            else
            {
                // Both flags are passed straight through, so case and whole-word behaviour are
                // decided by StringUtility.Replace.
                return StringUtility.Replace(value, argument.FindText, argument.ReplaceText, argument.IgnoreCase, argument.FullWord);
            }
        }
    }
}
