/*
 * Window that shows the content of one handover record and saves a PDF for each slave big bag. The
 * nested ViewModel starts loading the handover content as soon as it is created, keyed by the
 * record's HandoverContentCode and the shop of its first package record, and exposes the result as
 * Datas. Print_Click asks for a file name, then runs ViewModel.Print through ThreadProxy, which
 * fetches the PDF, writes it and offers to open it. CallbackMethod clears the wait state and
 * reports errors, and IsWaiting with WaitMessage drive the busy display for both operations.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Logistics;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace JSON.GTA.Ali.Views.CaiNiaoReceipt
{
    /// <summary>
    /// SubbagDetails.xaml 的交互逻辑
    /// </summary>
    public partial class SubbagDetails : BaseWindow
    {
        ViewModel ViewModels;
        public SubbagDetails(AliReceiptRecord aliReceiptRecord)
        {
            InitializeComponent();
            DataContext = ViewModels = new ViewModel(aliReceiptRecord);

        }
        void Print_Click(object sender, RoutedEventArgs e)
        {
            // The hyperlink's DataContext must be the bag row it sits in, because its
            // order_content_id selects the PDF.
            CaiNiaoHandoverSlaveBigbag bigbag = (CaiNiaoHandoverSlaveBigbag)(sender as Hyperlink).DataContext;
            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.DefaultExt = "*.pdf";
            saveFileDialog.Filter = "txt files(*.pdf)|*.pdf";
            saveFileDialog.RestoreDirectory = true;
            // The default name is the current time as digits, and hh gives the 12-hour clock hour.
            saveFileDialog.FileName = DateTime.Now.ToString("yyyyMMddhhmmss");

            if (saveFileDialog.ShowDialog() == true)
            {
                // The wait state is set only after the user confirms the save dialog, so a
                // cancelled save leaves the window idle.
                ViewModels.IsWaiting = true;
                ViewModels.WaitMessage = "正在获取打印数据.....";
                ThreadProxy.Execute<string, CaiNiaoHandoverSlaveBigbag>(ViewModels.Print, saveFileDialog.FileName, bigbag, 
                        CallbackMethod);
            }
        }

        private void CallbackMethod(ThreadProxyCallbackResult obj)
        {
            // Setting IsWaiting to false already nulls WaitMessage through its setter, and the
            // empty string then replaces that null.
            ViewModels.IsWaiting = false;
            ViewModels.WaitMessage ="";
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
        }

        public class ViewModel : INotifyPropertyChanged
        {
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            bool _isWaiting;
            /// <summary>
            /// 是等待标识
            /// </summary>
            public bool IsWaiting
            {
                get { return _isWaiting; }
                // Clearing the flag also clears WaitMessage. A message must therefore be set after
                // IsWaiting becomes true, never before it becomes false.
                set
                {
                    if (_isWaiting != value)
                    {
                        _isWaiting = value;
                        OnPropertyChanged("IsWaiting");
                        if (!_isWaiting)
                        {
                            WaitMessage = null;
                        }
                    }
                }
            }

            /// <summary>
            /// 当属性改变时触发
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            /// <summary>
            /// 触发当属性改变的事件
            /// </summary>
            /// <param name="propertyName">属性名</param>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                {
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            string _waitMessage;
            /// <summary>
            /// 是等待消息
            /// </summary>
            public string WaitMessage
            {
                get { return _waitMessage; }
                set
                {
                    if (_waitMessage != value)
                    {
                        _waitMessage = value;
                        OnPropertyChanged("WaitMessage");
                    }
                }
            }

            CaiNiaoHandoverContent _datas;
            public CaiNiaoHandoverContent Datas
            {
                get { return _datas; }
                set
                {
                    if (_datas != value)
                    {
                        _datas = value;
                        OnPropertyChanged("Datas");
                    }
                }
            }

            AliReceiptRecord AliReceiptRecord;

            /// <summary>
            /// Needs at least one package record, because the shop for the query is read from the
            /// first one. IsWaiting is set before WaitMessage so the message survives. The callback
            /// turns waiting off, which also clears the message, then shows the error or stores the
            /// result in Datas.
            /// </summary>
            public ViewModel(AliReceiptRecord aliReceiptRecord)
            {
                this.AliReceiptRecord = aliReceiptRecord;
                IsWaiting = true;
                WaitMessage = "正在加载....";
                ThreadProxy.Execute<string, OnlineShop, CaiNiaoHandoverContent>(ReceiptRecordBLL.CreateInstance().CaiNiaoHandoverContentQuery,
                    aliReceiptRecord.HandoverData.HandoverContentCode, aliReceiptRecord.PackageRecords.FirstOrDefault().CurrentShop, o =>
                {
                    IsWaiting = false;
                    if (o.HasError)
                    {
                        MessageBoxHelper.ShowMessage(o.Error.Message);
                    }
                    else
                    {
                        Datas =o.Result as CaiNiaoHandoverContent;
                    }
                });
            }
            public void Print(string fileName,CaiNiaoHandoverSlaveBigbag ali)
            {
                // Uses the same first-record shop as the load, and writes the PDF bytes to
                // fileName as a one-item list through JointBytes before the open prompt.
                var bytes = ReceiptRecordBLL.CreateInstance().CainiaoHandoverPdfGet(ali.order_content_id, AliReceiptRecord.PackageRecords.FirstOrDefault().CurrentShop);
                LogisticsClientHelper.JointBytes(new List<byte[]> { bytes }, fileName);
                Open(fileName);
            }
            /// <summary>
            /// Asks before opening. Process.Start hands the file to the application registered for
            /// its type, and any failure is shown as a message instead of being thrown.
            /// </summary>
            public static void Open(string fileName)
            {
                if (MessageBoxHelper.ConfirmYesNo("是否打开当前文档？"))
                {
                    try
                    {
                        Process.Start(fileName);
                    }
                    catch
                    {
                        MessageBoxHelper.ShowMessage(string.Format("无法打开文件：{0}，请检查是否安装相关软件", fileName));
                    }
                }
            }
        }
    }
}
