/*
 * Bindable state for the arbitration dialog: the reason list, the selected reason and the
 * description text. It reports description errors through IDataErrorInfo, and each setter raises a
 * change notification only when the value actually changes.
 */
using JSON.GTA.Ali.Entity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Ali.Views
{
    public class SubmitArbiInfoViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        private ObservableCollection<IssueReasonEnum> _issueReasonList;
        private IssueReasonEnum _selectIssueReason;
        private string _detailContent;


        public ObservableCollection<IssueReasonEnum> IssueReasonList
        {
            get
            {
                return _issueReasonList;
            }

            set
            {
                if (_issueReasonList == value)
                {
                    return;
                }
                _issueReasonList = value;
                OnPropertyChanged("IssueReasonList;");
            }
        }

        public IssueReasonEnum SelectIIssueReason
        {
            get
            {
                return _selectIssueReason;
            }

            set
            {
                if (_selectIssueReason == value)
                {
                    return;
                }
                _selectIssueReason = value;
                OnPropertyChanged("SelectIIssueReason;");
            }
        }

        public string DetailContnet
        {
            get
            {
                return _detailContent;
            }

            set
            {
                if (_detailContent == value)
                {
                    return;
                }
                _detailContent = value;
                OnPropertyChanged("DetailContnet;");
            }
        }
        /// <summary>
        /// Only DetailContnet is validated, so this holds at most one message; blank messages are
        /// filtered out before joining.
        /// </summary>
        public string Error
        {
            get { return string.Join(Environment.NewLine, (new List<string> { this["DetailContnet"] }).Where(e => !string.IsNullOrWhiteSpace(e))); }
        }

        /// <summary>
        /// Unknown column names yield an empty string, which bindings treat as valid.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == "DetailContnet")
                {
                    // IsNullOrEmpty lets whitespace-only text pass here, although
                    // ValiDetailContent in the window rejects it.
                    if (string.IsNullOrEmpty(DetailContnet))
                    {
                        return "请输入内容";
                    }
                    if (DetailContnet.Length > 512)
                    {
                        // The message reports how far over the limit the text is. For example, 520
                        // characters gives 520 - 512 = 8.
                        return $"描述内容不能超过512,现已超过{DetailContnet.Length - 512}个字符";
                    }
                }
                return string.Empty;
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }



}
