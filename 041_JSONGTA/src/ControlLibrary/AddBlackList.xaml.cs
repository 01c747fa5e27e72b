/*
 * A dialog that collects a reason for blacklisting. The constructor fills a display-name-to-enum
 * dictionary that feeds the combo box, and the properties raise PropertyChanged when their values
 * change. The IDataErrorInfo indexer checks the selected reason and the free-text description, and
 * choosing Other switches OtherDescribeText on. OK sets DialogResult to true only when the
 * combined Error text is blank; otherwise it shows the messages and the window stays open.
 */
using JSON.GTA.API.Contract;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// AddBlackList.xaml 的交互逻辑
    /// </summary>
    public partial class AddBlackList : BaseWindow, INotifyPropertyChanged, IDataErrorInfo
    {
        //描述原因内容
        private ReportReasonsType _selectedReasonsType;
        //当选择框为其他时,编辑框改变状态
        private bool _otherDescribeText;

        /// <summary>
        /// Free-text reason. The indexer requires it only when Other is selected, and rejects it
        /// above 10 characters whatever the selection.
        /// </summary>
        private string _otherDescribe;

        [field: NonSerialized] public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The null check avoids an exception when nothing has subscribed yet.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Keyed by display name, so two enum members with the same display name would make Add
        /// throw in the constructor.
        /// </summary>
        public Dictionary<string, ReportReasonsType> ReasonsTypes { get; private set; } = new Dictionary<string, ReportReasonsType>();
        public AddBlackList()
        {
            InitializeComponent();

            // Every enum name is included, None among them, and Enum.Parse turns each name back
            // into its value.
            foreach (var item in Enum.GetNames(typeof(ReportReasonsType)))
            {
                ReportReasonsType state = (ReportReasonsType)Enum.Parse(typeof(ReportReasonsType), item);
                ReasonsTypes.Add(state.GetDisplayName(), state);
            }
            this.comboxType.ItemsSource = this.ReasonsTypes;
        }

        /// <summary>
        /// 确定按钮事件
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Error joins the indexer's messages, so any non-blank text means at least one rule
            // fails.
            if (!string.IsNullOrWhiteSpace(this.Error))
            {
                MessageBoxHelper.ShowMessage(this.Error);
                return;
            }
            this.DialogResult = true;
        }

        /// <summary>
        /// 取消按钮事件
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// 选择框选项
        /// </summary>
        public ReportReasonsType SelectedReasonsType
        {
            get { return _selectedReasonsType; }
            set
            {
                // Repeated assignments of the same value do nothing and raise no notification.
                if (_selectedReasonsType != value)
                {
                    // OtherDescribeText is updated before the new value is stored, so its
                    // notification is raised before the SelectedReasonsType one.
                    if (value == ReportReasonsType.Other)
                    {
                        this.OtherDescribeText = true;
                    }
                    else
                    {
                        this.OtherDescribeText = false;
                    }
                    _selectedReasonsType = value;
                    OnPropertyChanged("SelectedReasonsType");
                }
            }

        }

        /// <summary>
        /// 编辑选项状态
        /// </summary>
        public bool OtherDescribeText
        {
            get { return _otherDescribeText; }
            set
            {
                if (_otherDescribeText != value)
                {
                    _otherDescribeText = value;
                    OnPropertyChanged("OtherDescribeText");
                }
            }
        }

        /// <summary>
        /// 其他原因的回显
        /// </summary>
        public string OtherDescribe
        {
            get { return _otherDescribe; }
            set
            {
                if (_otherDescribe != value)
                {
                    _otherDescribe = value;
                    OnPropertyChanged("OtherDescribe");
                }
            }
        }
        /// <summary>
        /// Example: with Other selected and OtherDescribe blank, only the request to fill in a
        /// reason is returned. With None selected and no text, only the request to choose a reason
        /// is returned.
        /// </summary>
        public string Error
        {
            get
            {
                List<string> errors = new List<string>
                {
                    this["OtherDescribe"],
                    this["SelectedReasonsType"]
                };

                return string.Join(Environment.NewLine, errors.Where(m => !string.IsNullOrWhiteSpace(m)));
            }
        }

        public string this[string columnName]
        {
            get
            {
                if (columnName == "SelectedReasonsType")
                {
                    if (this.SelectedReasonsType == ReportReasonsType.None)
                    {
                        return "请选择一项拉黑原因!";
                    }
                }
                else if (columnName == "OtherDescribe")
                {
                    // Length counts UTF-16 characters, so an 11-character description fails. The
                    // limit applies even when the reason is not Other.
                    if (this.SelectedReasonsType == ReportReasonsType.Other && string.IsNullOrWhiteSpace(this.OtherDescribe))
                    {
                        return "请填写原因!";
                    }
                    else if(!string.IsNullOrWhiteSpace(this.OtherDescribe)&&OtherDescribe.Length>10)
                    {
                        return "描述原因超出限定字符(10),请简要说明原因!";
                    }
                }
                // An empty string means the column passed; Error filters these out.
                return string.Empty;
            }
        }
    }
}
