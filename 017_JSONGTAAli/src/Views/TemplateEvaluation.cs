/*
 * Holds one evaluation template (title, content, level 1 to 5 and a storage id) and lets a
 * data-bound view show changes and validation messages. The Title, Content and Level setters raise
 * PropertyChanged and set IsUpdate only when the value actually changes, so IsUpdate works as a
 * dirty flag. Validation runs through the string indexer, and Error combines its Title and Content
 * results.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 模板评价
    /// </summary>
    [Serializable]
    public class TemplateEvaluation : INotifyPropertyChanged, IDataErrorInfo
    {
        #region INotifyPropertyChanged
        /// <summary>
        /// The event uses an explicit backing field so that NonSerialized can apply to it, which
        /// keeps subscribers out of serialized copies of this class.
        /// </summary>
        [NonSerialized]
        private  PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _propertyChanged += value;
            }
            remove
            {
                _propertyChanged -= value;
            }
        }
        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private string _title;
        private string _content;
        private int _level;
        private int _sqlId;

        /// <summary>
        /// Returns a new list on every read, so changes a caller makes to it are lost.
        /// </summary>
        public List<int> Levels
        {
            get
            {
                return new List<int> { 1, 2, 3, 4, 5 };
            }
        }
        /// <summary>
        /// 模板标题
        /// </summary>
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                if (_title != value)
                {
                    // Only these three setters mark the object changed; setting SqlId does not.
                    IsUpdate = true;
                    _title = value;
                    OnPropertyChanged("Title");
                }
            }
        }

        public bool IsUpdate { get; set; }

        /// <summary>
        /// 模板内容
        /// </summary>
        public string Content
        {
            get
            {
                return _content;
            }
            set
            {
                if (_content != value)
                {
                    IsUpdate = true;
                    _content = value;
                    OnPropertyChanged("Content");
                }
            }
        }

        /// <summary>
        /// 模板级别
        /// </summary>
        public int Level
        {
            get
            {
                return _level;
            }
            set
            {
                if (_level != value)
                {
                    IsUpdate = true;
                    _level = value;
                    OnPropertyChanged("Level");
                }
            }
        }

        public int SqlId
        {
            get
            {
                return _sqlId;
            }
            set
            {
                if (_sqlId != value)
                {
                    _sqlId = value;
                    OnPropertyChanged("SqlId");
                }
            }
        }

        /// <summary>
        /// Each assignment goes through its setter and sets IsUpdate, so the flag is reset last to
        /// leave a new object marked unchanged.
        /// </summary>
        public TemplateEvaluation()
        {
            Title = lang.NewMessageTitle;
            Content = String.Empty;
            Level = 5;
            IsUpdate = false;
        }

        public string Error
        {
            get
            {
                // Only Title and Content are checked here; Level and SqlId have no rules. For
                // example, a blank title and valid content give just the title message, with no
                // newline.
                List<string> errors = new List<string>(2);
                errors.Add(this["Title"]);
                errors.Add(this["Content"]);
                // Valid fields return String.Empty, so removing the blank entries leaves only real
                // messages to join.
                errors.RemoveAll(x => string.IsNullOrWhiteSpace(x));
                if (errors.Count == 0) return string.Empty;
                return string.Join(Environment.NewLine, errors);
            }
        }
        /// <summary>
        /// Returns an empty string when a column is valid or has no rule.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Title":
                        return !string.IsNullOrWhiteSpace(Title) ? String.Empty :
                            JSON.GTA.Ali.lang.EvaluationTitleNoEmpty;
                    case "Content":
                        if (string.IsNullOrWhiteSpace(Content)) return "内容不能空";
                        // The pattern fails if Content has any character in the range U+4E00 to
                        // U+9FA5 (CJK ideographs), so "abc" passes and any text with such a
                        // character is rejected.
                        if (!string.IsNullOrWhiteSpace(Content) && !System.Text.RegularExpressions.Regex.IsMatch(Content, "^[^\\u4e00-\\u9fa5]{0,}$"))
                        {
                            return "评价内容不能输入中文";
                        }

                        break;
                }
                return String.Empty;
            }
        }

        public static TemplateEvaluation Empty
        {
            get;
            private set;
        }

        static TemplateEvaluation()
        {
            // The object initializer runs after the constructor has cleared IsUpdate, so Empty is
            // left with IsUpdate true whenever this title differs from the default title.
            Empty = new TemplateEvaluation() { Title = JSON.GTA.Ali.lang.EmptyMessageTemplateInfoTitle };
        }
        #endregion
    }
}
