/*
 * Shows a print task in a window and lets the user copy selected rows' order IDs or tracking
 * numbers to the clipboard, or open the task's PDF. The constructor wraps the task in a private
 * view model and sets it as both the data context and the `_viewModel` field. The handlers then
 * read the selected rows from `listView` and the task from that field.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using JSON.GTA.BLL;
using JSON.GTA.Utilities;
using JSON.GTA.Entity.CaiNiao;
using UserInterfaceFactory = JSON.GTA.BasicLibrary.UserInterfaceFactory;

namespace JSON.GTA.ControlLibrary.CaiNiao
{
    /// <summary>
    /// CaiNiaoPrint.xaml 的交互逻辑
    /// </summary>
    public partial class CaiNiaoPrint
        : BaseWindow
    {
        /// <summary>
        /// Same instance as the DataContext, so the handlers can reach the task without casting.
        /// </summary>
        private ViewModel _viewModel;

        private class ViewModel
            : INotifyPropertyChanged
        {
            #region PropertyChanged

            /// <summary>
            /// The `field:` target puts NonSerialized on the event's backing field, so subscribers
            /// are left out if the view model is serialized.
            /// </summary>
            [field:NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

            #endregion

            private CaiNiaoTaskInfo _taskInfo;

            public CaiNiaoTaskInfo TaskInfo
            {
                get { return _taskInfo; }
                set
                {
                    // A reference check, so assigning the same instance raises no notification,
                    // while a distinct but equal task still does.
                    if (!ReferenceEquals(_taskInfo, value))
                    {
                        _taskInfo = value; OnPropertyChanged("TaskInfo");
                    }
                }
            }

            public ViewModel(CaiNiaoTaskInfo taskInfo)
            {
                TaskInfo = taskInfo;
            }
        }

        public CaiNiaoPrint(CaiNiaoTaskInfo taskInfo)
        {
            InitializeComponent();
            // This runs after InitializeComponent, so the bindings resolve against the view model.
            this.DataContext = _viewModel = new ViewModel(taskInfo);
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 复制订单号
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CopyOrderNumber_Click(object sender, RoutedEventArgs e)
        {
            // Only selected rows are used; with nothing selected the joined text is empty.
            var listViewSelection = listView.GetSelectedItems<CaiNiaoPrintOrder>();
            var orderNumberTxts = new List<string>();
            foreach (var orderPrintInfo in listViewSelection)
            {
                orderNumberTxts.Add(orderPrintInfo.OrderId);
            }
            // Orders A1 and B2 give "A1", a newline, then "B2"; a null OrderId becomes an empty
            // line.
            ClipboardUtility.SetText(string.Join(Environment.NewLine, orderNumberTxts));
        }
        private void CopyTrackingNumber_Click(object sender, RoutedEventArgs e)
        {
            var listViewSelection = listView.GetSelectedItems<CaiNiaoPrintOrder>();
            var trackingNumberTxts = new List<string>();
            foreach (var orderPrintInfo in listViewSelection)
            {
                trackingNumberTxts.Add(orderPrintInfo.TrackingNumber);
            }
            ClipboardUtility.SetText(string.Join(Environment.NewLine, trackingNumberTxts));
        }
        private void OpenFile_Click(object sender, RoutedEventArgs e)
        {
            // An empty or whitespace path skips the confirmation prompt entirely because of the
            // short-circuit.
            if (!string.IsNullOrWhiteSpace(_viewModel.TaskInfo.Setting.PdfPath)
                && UserInterfaceFactory.Message.ConfirmYesNo("是否打开当前文档？(建议使用PDF阅读器打印文档)"))
            {
                ProcessHelper.OpenFile(_viewModel.TaskInfo.Setting.PdfPath);
            }
        }
    }
}
