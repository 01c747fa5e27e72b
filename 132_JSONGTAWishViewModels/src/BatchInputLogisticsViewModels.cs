/*
 * Collects logistics entries, each holding a package ID and tracking numbers, either from existing
 * entries in edit mode or by scanning codes. A scanned code that passes the package-code check
 * creates or reselects an entry, and any other code is added as a tracking number to the selected
 * entry. Pending records marked IsPartVerify must pass CheckNewRecordIsComplete, which validates,
 * discards or merges them, before scanning resumes or another record is added. SaveLogistics
 * writes every entry through OrderBLL on a worker thread and reports progress through FinishCount.
 * On success SaveAllCallback raises SaveFinish.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;

namespace JSON.GTA.Wish.ViewModels
{
    /// <summary>
    /// 扫描运单和单号视图模型
    /// </summary>
    public class BatchInputLogisticsViewModels : INotifyPropertyChanged
    {
        /// <summary>
        /// Bound to the shop current at construction and used by the background save.
        /// </summary>
        private readonly OrderBLL _orderBll;

        public BatchInputLogisticsViewModels(IList<LogisticsInfo> logisticsInfoList)
        {
            _orderBll = OrderBLL.CreateInstance(AppContext.CurrentShop);

            // A null list starts a fresh scanning session, while a non-null list opens those
            // entries for editing with scanning off.
            if (logisticsInfoList != null)
            {
                IsEditMode = true;
                Items = new ObservableCollection<LogisticsInfo>(logisticsInfoList);
                // Turning scanning off skips the completeness check, because the setter checks
                // only when switching scanning on.
                IsScanning = false;
            }
            else
            {
                Items = new ObservableCollection<LogisticsInfo>();
                IsEditMode = false;
                IsScanning = true;
            }
        }

        /// <summary>
        /// 是否为编辑模式（编辑模式下扫描则可编辑条目）
        /// </summary>
        public bool IsEditMode { get; private set; }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        /// <summary>
        /// 扫描结果集
        /// </summary>
        public ObservableCollection<LogisticsInfo> Items { get; private set; }

        #region 选择扫描编辑模式

        /// <summary>
        /// Starts as true, so the scanning branch of the constructor returns early in the setter
        /// and raises no change.
        /// </summary>
        private bool _isScanning = true;

        /// <summary>
        /// 当前状态是否为扫描
        /// </summary>
        public bool IsScanning
        {
            get => _isScanning;
            set
            {
                if (value == _isScanning) return;
                // Switching to scanning is refused, and the value is left unchanged, while a
                // pending record is incomplete or was just merged.
                if (value && !CheckNewRecordIsComplete()) return;

                _isScanning = value;
                if (value)
                    SelectedItem = null; //切换为扫描模式时清空当前选择对象
                OnPropertyChanged("IsScanning");
            }
        }


        /// <summary>
        /// 检查当未验证的新记录是否已经输入完整，如果不完整则弹出提示信息并返回false
        /// </summary>
        /// <returns></returns>
        public bool CheckNewRecordIsComplete()
        {
            // The check applies only when the selection is a pending record that is still in the
            // list; in every other case it passes.
            if (SelectedItem != null && SelectedItem.IsPartVerify && Items.Contains(SelectedItem))
            {
                // A pending record without a package ID can be dropped after confirmation. If the
                // user declines, the record goes through the validation below instead.
                if (string.IsNullOrWhiteSpace(SelectedItem.PackageId) &&
                    MessageBoxHelper.ConfirmYesNo(Confirms.RemoveNewPackageMessage))
                {
                    Items.Remove(SelectedItem);
                }
                else
                {
                    var errorInfo = SelectedItem.Error;

                    // A non-empty Error blocks the action, and the record stays pending and
                    // selected.
                    if (!string.IsNullOrWhiteSpace(errorInfo))
                    {
                        MessageBoxHelper.ShowMessage(errorInfo);
                        return false;
                    }

                    // Looks for an already verified entry with the same package ID that the
                    // pending record would duplicate.
                    var logisticsInfo =
                        Items.FirstOrDefault(item => !item.IsPartVerify && item.PackageId == SelectedItem.PackageId);

                    if (logisticsInfo == null)
                    {
                        // With no duplicate, the record becomes verified and the check passes.
                        SelectedItem.IsPartVerify = false;
                    }
                    else
                    {
                        //合并处理
                        if (MessageBoxHelper.ConfirmYesNo(Lang.PackageCodeRepeatMessage))
                        {
                            logisticsInfo.AddTrackingNumber(logisticsInfo.TrackingNumber);
                            
                            logisticsInfo.AddTrackingNumber(SelectedItem.TrackingNumber);
                            
                            //为避免误操作报“单号重复”错误，此处应按照顺序将当前输入的单号（不管之前是否已经有相同单号）加入运单中，此处属于特例情况
                            logisticsInfo.TrackingNumber = SelectedItem.TrackingNumber;
                            
                            Items.Remove(SelectedItem);
                            SelectedItem = logisticsInfo;
                        }
                        
                        // Returns false whether or not the merge was accepted, so the caller's
                        // action is cancelled and the user stays on the merged entry or on the
                        // unresolved pending record.
                        return false;
                    }
                }
            }

            return true;
        }

        #endregion

        /// <summary>
        /// 扫描条目
        /// </summary>
        public void ScanAndAddCode(string val)
        {
            // Input is normalised first, and a code that normalises to an empty string is ignored.
            val = LogisticsInfo.ProcessCode(val);
            if (val == "") return;

            if (OrderBLL.VerifyForPackageCode(val))
            {
                // A leading "W" is dropped after verification, so "W12345" and "12345" select the
                // same entry, "12345".
                if (val.IndexOf("W") == 0) val = val.Substring(1);

                var item = Items.FirstOrDefault(i => i.PackageId == val);

                // A new package code gets its own entry, while a repeated one only shows a notice
                // and reselects the existing entry.
                if (item == null)
                {
                    item = new LogisticsInfo(false) { PackageId = val };
                    Items.Add(item);
                }
                else
                {
                    MessageBoxHelper.ShowMessage(Lang.ScannedPackageCodeMessage);
                }

                SelectedItem = item;
            }
            else
            {
                // A code that is not a package code is treated as a tracking number for the
                // selected entry; without a selection it is rejected with a message.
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

        /// <summary>
        /// 新增空记录
        /// </summary>
        public void New()
        {
            // Adds a blank pending record only after any earlier pending record has been resolved.
            if (CheckNewRecordIsComplete())
            {
                var logisticsInfo = new LogisticsInfo(true);
                Items.Add(logisticsInfo);
                SelectedItem = logisticsInfo;
            }
        }

        private string _currentInput;

        #region 数据绑定扩展属性

        /// <summary>
        /// 当前输入（绑定用文本框）
        /// </summary>
        public string CurrentInput
        {
            get => _currentInput;
            set
            {
                if (_currentInput != value)
                {
                    _currentInput = value;
                    OnPropertyChanged("CurrentInput");
                }
            }
        }

        private LogisticsInfo _selectedItem;

        /// <summary>
        /// 选择项（绑定用数据表格）
        /// </summary>
        public LogisticsInfo SelectedItem
        {
            get => _selectedItem;

            set
            {
                if (_selectedItem != value)
                {
                    _selectedItem = value;
                    OnPropertyChanged("SelectedItem");
                }
            }
        }

        private bool _isWaiting;

        /// <summary>
        /// 当前是否正在等待后台线程操作数据
        /// </summary>
        public bool IsWaiting
        {
            get => _isWaiting;
            set
            {
                if (_isWaiting == value) return;
                _isWaiting = value;
                OnPropertyChanged("IsWaiting");
            }
        }

        private string _waitMessage;

        /// <summary>
        /// 提示后台线程正在进行的操作的消息
        /// </summary>
        public string WaitMessage
        {
            get => _waitMessage;
            set
            {
                if (_waitMessage == value) return;
                _waitMessage = value;
                OnPropertyChanged("WaitMessage");
            }
        }

        private int _finishCount;

        public int FinishCount
        {
            get => _finishCount;
            set
            {
                if (_finishCount != value)
                {
                    _finishCount = value;
                    OnPropertyChanged("FinishCount");
                    // Each change also rewrites the wait text as progress. For example, the third
                    // of five items gives the format FinishCount 3 and Items.Count 5. It is set
                    // from the worker thread.
                    WaitMessage = string.Format(Lang.SavingPacketLogisticsMessageFormat, FinishCount, Items.Count);
                }
            }
        }

        #endregion

        /// <summary>
        /// 根据提供的发票数组一次性获取所有物流项
        /// </summary>
        /// <param name="invoiceList"></param>
        /// <returns></returns>
        public static IList<LogisticsInfo> BatchGetLogistics(IList<WishInvoice> invoiceList)
        {
            // Builds one entry per invoice, keeping the invoice order; an empty list gives an
            // empty result.
            IList<LogisticsInfo> result = new List<LogisticsInfo>();

            foreach (var invoice in invoiceList)
            {
                result.Add(new LogisticsInfo(invoice, false));
            }

            return result;
        }

        /// <summary>
        /// 移除指定项
        /// </summary>
        /// <param name="item"></param>
        public void RemoveItem(LogisticsInfo item)
        {
            // The entry is removed only after the user confirms.
            if (MessageBoxHelper.Confirm(Lang.RemoveInputTrackingNumberItemConfirmMessage))
                Items.Remove(item);
        }

        /// <summary>
        /// 保存物流项至本地数据库
        /// </summary>
        public void SaveLogistics()
        {
            try
            {
                IsWaiting = true;
                // Shows the starting progress, with the item count and zero finished.
                WaitMessage = string.Format(WishLang.WaitUpdatePackage, Items.Count, 0);//正在保存运单信息（3/5）...
                ThreadProxy.Execute(
                    datas =>
                    {
                        // Collects the package IDs whose update failed so they can all be reported
                        // together.
                        var errorInfo = new List<string>();
                        FinishCount = 0;
                        foreach (var logisticsInfo in datas)
                        {
                            // Incremented before each update, so the progress text counts the item
                            // currently being saved.
                            FinishCount++;

                            // A missing gross weight is sent as 0.
                            if (!_orderBll.UpdateInvoice(logisticsInfo.Invoice, logisticsInfo.LocalRemark,
                                logisticsInfo.TrackingNumber, logisticsInfo.ShippingRemark,
                                logisticsInfo.GrossWeight != null ? (double) logisticsInfo.GrossWeight : 0,
                                logisticsInfo.Shipping, logisticsInfo.ShippingType))
                            {
                                errorInfo.Add(logisticsInfo.Invoice.PackageID);
                            }
                        }

                        // Any failure shows the joined package IDs and returns false, so
                        // SaveAllCallback does not raise SaveFinish.
                        if (errorInfo.Count > 0)
                        {
                            MessageBoxHelper.ShowMessage(string.Format(Formats.UpdatePackagesFail,
                                string.Join("、", errorInfo)));
                            return false;
                        }

                        // The save loops over an array snapshot of Items rather than the live
                        // collection.
                        return true;
                    },Items.ToArray(), SaveAllCallback);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Clears the wait state and raises SaveFinish only when the worker returned true.
        /// </summary>
        private void SaveAllCallback(ThreadProxyCallbackResult result)
        {
            IsWaiting = false;
            bool isSuccess = (bool) result.Result;
            if (isSuccess && SaveFinish != null)
                SaveFinish(this, EventArgs.Empty);
        }

        /// <summary>
        /// 保存完毕事件
        /// </summary>
        public event EventHandler SaveFinish;
    }
}
