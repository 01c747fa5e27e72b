/*
 * Runs a dialog choosing what a one-key evaluation run downloads: order detail or order ID, plus a
 * load-mark flag, all held in SelectAKeyEvaluationViewModel. The constructor restores the last
 * choice from a settings file under the Ali platform settings path through ReadConfig. OK writes
 * the whole view model back as JSON through SaveConfig before closing, while Cancel saves nothing.
 * When the file is not valid JSON, ReadConfig falls back to reading its first line as a boolean,
 * and when no file exists it defaults to order detail. The view model also exposes
 * IsDownloadCenterCount and IsDownloadMsgCount as read-only aliases of the two download flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.IO;
using JSON.GTA.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// SelectAKeyEvaluation.xaml 的交互逻辑
    /// </summary>
    public partial class SelectAKeyEvaluation : BaseWindow
    {
        public SelectAKeyEvaluationViewModel _viewModel;
        public SelectAKeyEvaluation()
        {
            InitializeComponent();
            // ReadConfig must run after this assignment because it writes straight into
            // _viewModel.
            this.DataContext = _viewModel = new SelectAKeyEvaluationViewModel();

            ReadConfig();

        }

        /// <summary>
        /// Selecting the downloadOrderDetail item enables listBox, and any other ComboBoxItem
        /// clears and disables it. A selection that is not a ComboBoxItem, such as null, re-enables
        /// the list and clears it.
        /// </summary>
        private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((comboBox.SelectedItem) is ComboBoxItem)
            {
                if (this.downloadOrderDetail == comboBox.SelectedItem as ComboBoxItem)
                {
                    listBox.IsEnabled = true;
                }
                else
                {
                    listBox.SelectedItems.Clear();
                    listBox.IsEnabled = false;
                }
            }
            else
            {
                listBox.IsEnabled = true;
                listBox.SelectedItems.Clear();
            }
        }


        private void OK_click(object sender, RoutedEventArgs e)
        {
            // Saving comes first because setting DialogResult closes the window. Cancel skips the
            // save, so the file keeps the previous choices.
            SaveConfig();
            this.DialogResult = true;
        }

        private void Cancel_click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void SaveConfig()
        {
            string json = string.Empty;
            json = SerializeHelper.Serialize<SelectAKeyEvaluationViewModel>(_viewModel, SerializeType.Json);
            // WriteAllText replaces any earlier content, so the file holds only the latest JSON.
            File.WriteAllText(GetFilePath(), json);

        }

        private void ReadConfig()
        {
            string disputePath = GetFilePath();
            if (File.Exists(disputePath))
            {
                try
                {
                    // Only the three flags are copied from the stored object, so a ShopId in the
                    // file is not restored.
                    var disputeQueryConfig = SerializeHelper.Deserialize<SelectAKeyEvaluationViewModel>(disputePath, SerializeType.Json);
                    _viewModel.IsDownloadOrderDetail = disputeQueryConfig.IsDownloadOrderDetail;
                    _viewModel.IsDownloadOrderID = disputeQueryConfig.IsDownloadOrderID;
                    _viewModel.IsLoadMark = disputeQueryConfig.IsLoadMark;
                }
                catch
                {
                    // Fallback for a plain-text file split on CRLF, where only the first line is
                    // read. "True" sets IsDownloadOrderDetail, "False" sets IsDownloadOrderID, and
                    // any text that is not a boolean selects order detail.
                    List<string> strRecords = File.ReadAllText(disputePath).Split(new string[] { "\r\n" }, StringSplitOptions.None).ToList();
                    if (strRecords.Count() > 0)
                    {
                        bool isSave;
                        if (bool.TryParse(strRecords[0], out isSave))
                        {
                            if (isSave)
                                _viewModel.IsDownloadOrderDetail = isSave;
                            else
                                _viewModel.IsDownloadOrderID = true;
                        }
                        else
                        {
                            _viewModel.IsDownloadOrderDetail = true;
                        }
                    }
                }
            }
            else
            {
                // With no settings file yet, order detail is the default choice.
                _viewModel.IsDownloadOrderDetail = true;
            }
        }

        /// <summary>
        /// 获取全自动获取评价配置地址
        /// </summary>
        /// <returns></returns>
        private string GetFilePath()
        {
            string path = JSON.GTA.Entity.OnlineShop.GetPlatformSettingPath(ShopType.Ali);
            return System.IO.Path.Combine(path, "SelectAkeyEvalution.txt");
        }

        private void ChkIsLoadMark_Click(object sender, RoutedEventArgs e)
        {
            // GetValueOrDefault maps an indeterminate (null) checkbox state to false.
            _viewModel.IsLoadMark = this.chkIsLoadMark.IsChecked.GetValueOrDefault();
        }
    }



    public class SelectAKeyEvaluationViewModel : INotifyPropertyChanged
    {
        #region 属性

        private bool _isDownloadOrderDetail;
        public bool IsDownloadOrderDetail
        {
            get
            {
                return _isDownloadOrderDetail;
            }
            set
            {
                if (_isDownloadOrderDetail != value)
                {
                    _isDownloadOrderDetail = value;
                    OnPropertyChanged("IsDownloadOrderDetail");
                }
            }
        }

        private bool _isDownloadOrderID;
        public bool IsDownloadOrderID
        {
            get
            {
                return _isDownloadOrderID;
            }

            set
            {
                if (_isDownloadOrderID != value)
                {
                    _isDownloadOrderID = value;
                    OnPropertyChanged("IsDownloadOrderID");
                }
            }
        }

        private bool _isLoadMark;

        public bool IsLoadMark
        {
            get
            {
                return _isLoadMark;
            }
            set
            {
                if (_isLoadMark != value)
                {
                    _isLoadMark = value;
                    OnPropertyChanged("IsLoadMark");
                }
            }
        }


        /// <summary>
        /// 列表项 DownloadCenterCount 的选择（它绑定 IsDownloadOrderDetail）：AKeyEvaluation 与旧订单页按此名读
        /// </summary>
        public bool IsDownloadCenterCount
        {
            // Returns the same value as IsDownloadOrderDetail and has no backing field of its own.
            get { return IsDownloadOrderDetail; }
        }

        /// <summary>
        /// 列表项 DownloadMsgCount 的选择（它绑定 IsDownloadOrderID）
        /// </summary>
        public bool IsDownloadMsgCount
        {
            get { return IsDownloadOrderID; }
        }

        /// <summary>
        /// Plain auto-property: changing it raises no PropertyChanged.
        /// </summary>
        public int[] ShopId
        {
            get;
            set;
        }

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
