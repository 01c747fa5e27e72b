/*
 * Collects package IDs and tracking numbers, either by scanning or from existing invoices, and
 * writes them back to the invoices through OrderBLL. Given a list, the view model starts in edit
 * mode over those rows; given null, it starts empty in scanning mode. ScanAndAddCode treats a code
 * that passes OrderBLL.VerifyForPackageCode as a package ID and selects or creates its row, and
 * treats any other code as a tracking number for the selected row. CheckNewRecordIsComplete guards
 * leaving a partly entered row. SaveLogistics updates every row on a worker thread, and
 * SaveAllCallback raises SaveFinish only when all updates succeeded.
 */
using JSON.GTA.Utilities;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Wish.ViewModels
{
    /// <summary>
    /// 批量输入物流单号视图数据
    /// </summary>
    public class BatchInputLogisticsViewModels:INotifyPropertyChanged
    {
        /// <summary>
        /// Bound to the shop that is current at construction. SaveLogistics uses it for every
        /// invoice update.
        /// </summary>
        private readonly OrderBLL _orderBll;
        public BatchInputLogisticsViewModels(IList<LogisticsInfo> logisticsInfoList)
        {
            _orderBll = OrderBLL.CreateInstance(AppContext.CurrentShop);

            if (logisticsInfoList != null)
            {
                IsEditMode = true;
                Items = new ObservableCollection<LogisticsInfo>(logisticsInfoList);
                // Switching from the initial true to false skips the completeness check and raises
                // IsScanning.
                IsScanning = false;
            }
            else
            {
                Items = new ObservableCollection<LogisticsInfo>();
                IsEditMode = false;
                // _isScanning is already true from its initializer, so this assignment changes
                // nothing and raises no notification.
                IsScanning = true;
            }
        }
        /// <summary>
        /// 是否为编辑模式
        /// </summary>
        public bool IsEditMode { get; private set; }
        /// <summary>
        /// 发生更改时触发
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// 发生更改时触发
        /// </summary>
        /// <param name="propertyName"></param>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        private string _currentInput;
        private LogisticsInfo _selectedItem;
        /// <summary>
        /// Starts true, so an instance without rows is scanning before any setter runs.
        /// </summary>
        private bool _isScanning = true;
        private bool _isWaiting;
        private string _waitMessage;
        private int _finishCount;

        /// <summary>
        /// 列表
        /// </summary>
        public ObservableCollection<LogisticsInfo> Items { get; private set; }
        /// <summary>
        /// 是否正在扫描
        /// </summary>
        public bool IsScanning
        {
            get { return _isScanning; }
            set
            {
                if (value != _isScanning)
                {
                    // Only switching scanning on first validates the selected partial row. If that
                    // check fails, the value is not stored and no notification is raised.
                    // Switching off is never blocked.
                    if (value != false && (CheckNewRecordIsComplete() == false))
                    {
                        return;
                    }
                    _isScanning = value;
                    if (value == true)
                    {
                        // Clearing the selection means a scanned tracking number cannot attach to
                        // the previous package until a package code is scanned again.
                        SelectedItem = null;
                    }
                    OnPropertyChanged("IsScanning");
                }
            }
        }
        /// <summary>
        /// 检查新记录是否已经填写完毕
        /// </summary>
        public bool CheckNewRecordIsComplete()
        {
            // Returns true when there is nothing to check: no selection, a selection not flagged
            // IsPartVerify, or one no longer in Items. For a partial row with an empty PackageId,
            // the user may confirm removing it, and the check then passes. Otherwise, a non-empty
            // Error blocks with a message, a PackageId held by no completed row clears
            // IsPartVerify and passes, and a duplicate PackageId offers a merge.
            if (SelectedItem != null && SelectedItem.IsPartVerify && Items.Contains(SelectedItem))
            {
                if (string.IsNullOrWhiteSpace(SelectedItem.PackageId) && MessageBoxHelper.ConfirmYesNo(Confirms.RemoveNewPackageMessage))
                {
                    Items.Remove(SelectedItem);
                }
                else
                {
                    var error = SelectedItem.Error;
                    if (!string.IsNullOrWhiteSpace(error))
                    {
                        MessageBoxHelper.ShowMessage(error);
                        return false;
                    }
                    // A duplicate is looked for only among completed rows (IsPartVerify false), so
                    // partial rows are never compared with each other here.
                    var repeatItem = Items.FirstOrDefault(item => item.IsPartVerify == false && item.PackageId == SelectedItem.PackageId);
                    if (repeatItem == null)
                    {
                        SelectedItem.IsPartVerify = false;
                    }
                    else
                    {
                        if (MessageBoxHelper.ConfirmYesNo(Lang.PackageCodeRepeatMessage))
                        {
                            // Merge step: the existing row records both its own current tracking
                            // number and the new row's number, then shows the new one as current.
                            // The partial row is dropped and the existing row is selected. The
                            // result is false even after merging, so the caller's action, New or
                            // switching scanning on, does not go ahead.
                            repeatItem.AddTrackingNumber(repeatItem.TrackingNumber);
                            repeatItem.AddTrackingNumber(SelectedItem.TrackingNumber);
                            repeatItem.TrackingNumber = SelectedItem.TrackingNumber;

                            Items.Remove(SelectedItem);
                            SelectedItem = repeatItem;
                        }
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// 扫描代码并添加
        /// </summary>
        /// <param name="val"></param>
        public void ScanAndAddCode(string val)
        {
            // The raw code first goes through LogisticsInfo.ProcessCode, and an empty result ends
            // the scan with no effect.
            val = LogisticsInfo.ProcessCode(val);
            if (val != "")
            {
                if (OrderBLL.VerifyForPackageCode(val))     //包裹单号
                {
                    // A leading W is removed, so W123 and 123 both map to the row with PackageId
                    // 123.
                    if (val.IndexOf("W")==0) { val = val.Substring(1); }
                    var newPackageId = val;
                    var item = Items.FirstOrDefault(i => i.PackageId == newPackageId);
                    if (item == null)
                    {
                        // Scanned rows are created with false, while New passes true. A repeated
                        // package code shows a message and still selects the existing row.
                        item = new LogisticsInfo(false){PackageId = newPackageId };
                        Items.Add(item);
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage(Lang.ScannedPackageCodeMessage);
                    }
                    SelectedItem = item;
                }
                else     //物流单号
                {
                    // Without a selected package, a tracking number has no row to go to and is
                    // rejected with a message.
                    if (SelectedItem != null)
                    {
                        SelectedItem.AddTrackingNumber(val);
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage(Lang.ErrorMessageForPackageCodeInvalidValue);
                    }
                }
            }
        }
        /// <summary>
        /// 新增
        /// </summary>
        public void New()
        {
            // A new row is added only when the current partial row passes the check; the new row
            // becomes the selection.
            if (CheckNewRecordIsComplete())
            {
                var item = new LogisticsInfo(true);
                Items.Add(item);
                SelectedItem = item;
            }
        }
        /// <summary>
        /// 当前输入的文本
        /// </summary>
        public string CurrentInput
        {
            get { return _currentInput; }
            set
            {
                if (_currentInput != value)
                {
                    _currentInput = value;
                    OnPropertyChanged("CurrentInput");
                }
            }
        }
        /// <summary>
        /// 当前选中的项
        /// </summary>
        public LogisticsInfo SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                if (_selectedItem != value)
                {
                    _selectedItem = value;
                    OnPropertyChanged("SelectedItem");
                }
            }
        }

        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    OnPropertyChanged("IsWaiting");
                }
            }
        }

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
        public int FinishCount
        {
            get { return _finishCount; }
            set
            {
                if (_finishCount != value)
                {
                    _finishCount = value;
                    OnPropertyChanged("FinishCount");
                    // Each progress step also rewrites WaitMessage, passing the done count and
                    // Items.Count (for example 3 and 10). This runs on the worker thread, because
                    // the save loop increments FinishCount.
                    WaitMessage = string.Format(Lang.SavingPacketLogisticsMessageFormat, FinishCount, Items.Count);
                }
            }
        }
        /// <summary>
        /// 批量获取物流信息
        /// </summary>
        /// <returns></returns>
        public static IList<LogisticsInfo> BatchGetLogistics(IList<WishInvoice> invoiceList)
        {
            IList<LogisticsInfo> lgsList = new List<LogisticsInfo>();

            foreach (WishInvoice itmInvoice in invoiceList)
            {
                lgsList.Add(new LogisticsInfo(itmInvoice, false));
            }
            return lgsList;
        }
        /// <summary>
        /// 移除行
        /// </summary>
        /// <param name="item"></param>
        public void RemoveItem(LogisticsInfo item)
        {
            // Removal needs confirmation, and cancelling leaves the row in place.
            if (MessageBoxHelper.Confirm(Lang.RemoveInputTrackingNumberItemConfirmMessage))
            {
                Items.Remove(item);
            }
        }
        /// <summary>
        /// 保存物流单号
        /// </summary>
        public void SaveLogistics()
        {
            // IsWaiting is set before the worker starts, and SaveAllCallback clears it.
            IsWaiting = true;
            try
            {
                WaitMessage =string.Format(Lang.WaitUpdatePackage,Items.Count,0);                          
                // The worker receives Items.ToArray(), a snapshot, so rows added or removed during
                // the save do not change this run.
                ThreadProxy.Execute(datas =>
                {
                    List<string> failList = new List<string>();  //记录更新失败的包裹
                    // Reset on the worker. Each row increments it before its update, so the count
                    // covers attempted rows, not only successful ones.
                    FinishCount = 0;

                    foreach (LogisticsInfo item in datas)
                    {
                        FinishCount++;
                        // A null GrossWeight is sent as 0.
                        if (!_orderBll.UpdateInvoice(item.Invoice, item.LocalRemark, item.TrackingNumber, item.ShippingRemark, (!item.GrossWeight.HasValue)?0:(double)item.GrossWeight, item.Shipping, item.ShippingType, false))
                        {
                            failList.Add(item.Invoice.PackageID);
                        }
                    }
                    // Any failure lists all failed package IDs in one message and makes the result
                    // false. SaveFinish is then not raised, even if other rows were saved.
                    if (failList.Count > 0)
                    {
                        MessageBoxHelper.ShowMessage(string.Format(Formats.UpdatePackagesFail, string.Join("、", failList)));
                        return false;
                    }
                    return true;
                }, Items.ToArray(), SaveAllCallback);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        void SaveAllCallback(ThreadProxyCallbackResult result)
        {
            IsWaiting = false;
            // Result carries the bool returned by the worker lambda, so only a save with no failed
            // rows raises SaveFinish.
            if ((bool)result.Result)
            {
                if (SaveFinish != null)
                {
                    SaveFinish(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Raised only after a save in which every row updated.
        /// </summary>
        public event EventHandler SaveFinish;
    }
}
