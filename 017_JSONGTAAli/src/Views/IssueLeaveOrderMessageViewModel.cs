/*
 * Holds the dialog's message text and exposes change notification and `IDataErrorInfo` validation
 * for WPF binding. Setting `Content` raises `PropertyChanged` only on a real change. The indexer
 * recomputes the "Content" error from the current text on each call, and `Error` gathers the
 * indexer's results into one string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;


namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 留言ViewModel
    /// </summary>
    public class IssueLeaveOrderMessageViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        private string _content;
        /// <summary>
        /// 留言内容
        /// </summary>
        public string Content
        {
            get
            {
                return this._content;
            }
            set
            {
                // Equal values raise no notification, avoiding redundant updates to bound
                // controls.
                if (this._content != value)
                {
                    this._content = value;
                    this.OnPropertyChanged("Content");
                }
            }
        }

        public string Error
        {
            get
            {
                List<string> errorList = new List<string>();
                errorList.Add(this["Content"]);
                // Blank results are filtered out, so `Error` is an empty string when `Content` is
                // valid.
                return string.Join(Environment.NewLine, errorList.Where(p => !string.IsNullOrEmpty(p)));
            }
        }

        public string this[string columnName]
        {
            get
            {
                if (columnName == "Content")
                {
                    if (string.IsNullOrEmpty(Content))
                    {
                        return "请输入内容";
                    }
                    if (Content.Length > 512)
                    {
                        // Reports the excess count; for example, 520 characters gives 8.
                        return string.Format("描述内容不能超过512,现已超过{0}个字符", (Content.Length - 512));
                    }
                }
                // Any other column name, or valid `Content`, yields an empty string, which binding
                // treats as no error.
                return string.Empty;
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying to a local keeps the handler from becoming null between the check and the
            // call.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
