/*
 * Holds the rows of a batch logistics entry screen, with one selected row and flags bound to the
 * view. Turning on scanning first runs CheckNewRecordIsComplete, which either drops an empty new
 * row, rejects it with its validation error, or merges it into an earlier row that has the same
 * package code. SaveAll sends each row to OrderBLL on a background thread and copies the saved
 * values into the matching packages of _orderBll.Datas. It raises SaveFinish only when every
 * update succeeds. The weighing flag is written to a text file in the DHgate platform settings
 * folder.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary.WPF;
using JSON.GTA.ControlLibrary;
using JSON.GTA.DHGate.BLL;
using JSON.GTA.DHGate.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Utilities.Devices;
using JSON.GTA.Utilities;

namespace JSON.GTA.DHGate.ViewModels
{

    public class BatchInputLogisticsViewModel : INotifyPropertyChanged
    {
        OrderBLL _orderBll;
        public ObservableCollection<LogisticsInfo> Items { get; private set; }

        private LogisticsInfo _selectedItem;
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

        private bool _isScanning;
        public bool IsScanning
        {
            get { return _isScanning; }
            set
            {
                if (value != _isScanning)
                {
                    // Turning scanning on is refused when the pending new row is not complete: the
                    // flag stays false and no change is raised. Turning it off is never blocked.
                    if (value && !CheckNewRecordIsComplete()) return;
                    _isScanning = value;
                    if (value)
                    {
                        SelectedItem = null;
                    }
                    OnPropertyChanged("IsScanning");
                }
            }
        }

        private bool _isWeighing;
        public bool IsWeighing
        {
            get { return _isWeighing; }
            set
            {
                if (_isWeighing != value)
                {
                    _isWeighing = value;
                    OnPropertyChanged("IsWeighing");
                    // Each change stores bool.ToString ("True" or "False") on disk. FilePath
                    // creates the folder first.
                    File.WriteAllText(this.FilePath(), value.ToString());
                }
            }
        }

        private string _currentInput;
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
        /// The directory is created on demand so that the write in IsWeighing cannot fail because
        /// the folder is missing.
        /// </summary>
        private string FilePath()
        {
            var path = OnlineShop.GetPlatformSettingPath(ShopType.DhGate);
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
            return Path.Combine(path, "BatchInputIsWeighing.txt");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        private bool _isWaiting;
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

        private string _waitMessage;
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

        /// <summary>
        /// Returns true without prompting when nothing is selected, when the selected row is no
        /// longer a partial (new) row, or when it has already left Items.
        /// </summary>
        public bool CheckNewRecordIsComplete()
        {
            if ((SelectedItem != null) && SelectedItem.IsPartVerify && Items.Contains(SelectedItem))
            {
                // A new row with a blank package code is removed only if the user confirms, and
                // the check then passes. If the user declines, the row goes through the validation
                // in the else branch instead.
                if (string.IsNullOrWhiteSpace(SelectedItem.PackageCode) && MessageBoxHelper.ConfirmYesNo(Confirms.RemoveNewPackageMessage))
                {
                    Items.Remove(SelectedItem);
                }
                else
                {
                    #region 预校验
                    // Any non-empty Error text is shown to the user and blocks the action.
                    string checkResult = SelectedItem.Error;

                    if (!string.IsNullOrWhiteSpace(checkResult))
                    {
                        MessageBoxHelper.ShowMessage(checkResult);
                        return false;
                    }

                    // Looks for an already completed row with the same package code. If there is
                    // none, the new row is marked complete and the check passes.
                    var lastItem = Items.FirstOrDefault(item => !item.IsPartVerify && item.PackageCode == SelectedItem.PackageCode);
                    if (lastItem == null) SelectedItem.IsPartVerify = false;
                    else
                    {
                        // Returns false whatever the answer, so scanning does not start on this
                        // call. Confirming merges the new row into the earlier one and selects it.
                        if (MessageBoxHelper.ConfirmYesNo(Lang.PackageCodeRepeatMessage))
                        {
                            // Example: the earlier row has tracking A and the new row has B for
                            // the same package. The earlier row gets A and B added, its
                            // TrackingNumber becomes B, and the new row is removed.
                            lastItem.AddTrackingNumber(lastItem.TrackingNumber);
                            lastItem.AddTrackingNumber(SelectedItem.TrackingNumber);
                            lastItem.TrackingNumber = SelectedItem.TrackingNumber;
                            Items.Remove(SelectedItem);
                            SelectedItem = lastItem;
                        }
                        return false;
                    }
                    #endregion

                }
            }
            return true;
        }

        public void SaveAll()
        {
            IsWaiting = true;
            // The work runs through ThreadProxy on an array snapshot of Items, not the live
            // collection. IsWaiting stays true until the callback.
            ThreadProxy.Execute((datas) =>
            {
                var errors = new List<string>();
                // FinishCount is bumped before each update. Each change rewrites WaitMessage
                // through the FinishCount setter.
                FinishCount = 0;
                foreach (var item in datas)
                {
                    FinishCount++;
                    // Convert.ToInt64 throws on a non-numeric package code. It runs before the
                    // update call.
                    var packageId = Convert.ToInt64(item.PackageCode);
                    // When an update fails, its package code is recorded and the local copy is
                    // skipped. The loop continues with the remaining rows.
                    if (!_orderBll.UpdateParce(item.PackageCode, item.ShippingType.Name, item.TrackingNumber, item.Memo, item.Weight, item.PostAccountId, item.PostAccountName, item.PostAccountAddress, item.ReturnPostOffice))
                    {
                        errors.Add(item.PackageCode);
                        continue;
                    }
                    // Writes the saved values into every cached package whose id matches, so the
                    // in-memory invoices agree with what was sent.
                    foreach (var invoice in _orderBll.Datas)
                    {
                        foreach (var package in invoice.ContainPackages)
                        {
                            if (package.PackageId == packageId)
                            {
                                package.ShippingType = item.ShippingType.Name;
                                package.TrackingNumber = item.TrackingNumber;
                                package.ShippingRemark = item.Memo;
                                package.GrossWeight = item.Weight;
                                package.PostAccountId = item.PostAccountId;
                                package.PostAccountName = item.PostAccountName;
                                package.PostAccountAddress = item.PostAccountAddress;
                                package.ReturnPostOffice = item.ReturnPostOffice;
                            }
                        }
                    }
                }
                if (errors.Count > 0)
                {
                    // The failed package codes are joined with "、" into a single message.
                    MessageBoxHelper.ShowMessage(string.Format(Formats.UpdatePackagesFail, string.Join("、", errors)));
                    return false;
                }
                return true;
            }, Items.ToArray(), (result) =>
            {
                IsWaiting = false;
                // IsWaiting is cleared whether or not the save succeeded. SaveFinish fires only
                // when the worker returned true.
                if ((bool)result.Result && SaveFinish != null) SaveFinish(this, EventArgs.Empty);
            });
        }
        public event EventHandler SaveFinish;
        private int _finishCount;
        public int FinishCount
        {
            get { return _finishCount; }
            set
            {
                if (_finishCount != value)
                {
                    _finishCount = value;
                    OnPropertyChanged("FinishCount");
                    // Example: for the third of 10 rows, the progress format receives 3 and 10.
                    WaitMessage = string.Format(Lang.SavingPacketLogisticsMessageFormat, FinishCount, Items.Count);
                }
            }
        }

        internal void RefreshShippingTypeList()
        {
            // Refreshes the shipping types for the current shop in the background.
            // ApplyShippingTypes runs on completion even if the refresh failed.
            ThreadProxy.Execute(ShippingTypeBLL.Instance.Refresh, _orderBll.CurrentShop, result =>
            {
                ApplyShippingTypes(result);
            });

        }

        /// <summary>
        /// A non-null list opens the view in edit mode, and Items holds a copy of the given rows.
        /// Null starts an empty list in entry mode.
        /// </summary>
        public BatchInputLogisticsViewModel(IList<LogisticsInfo> logisticsInfoList)
        {
            _orderBll = OrderBLL.CreateInstance(AppContext.CurrentShop);

            if (logisticsInfoList != null)
            {
                this.IsEditMode = true;
                this.Items = new ObservableCollection<LogisticsInfo>(logisticsInfoList);
            }
            else
            {
                this.IsEditMode = false;
                this.Items = new ObservableCollection<LogisticsInfo>();
            }
        }

        public bool IsEditMode { private set; get; }

        public static System.Collections.ObjectModel.ObservableCollection<MemberAliLogisticsWay> Logisticses
        {
            get
            {
                return LogisticsBLL.EnsureInstance().Logisticses;
            }
        }

        public void RemoveItem(LogisticsInfo item)
        {
            // The row is removed only after the user confirms.
            if (MessageBoxHelper.Confirm(Lang.RemoveInputTrackingNumberItemConfirmMessage))
                Items.Remove(item);
        }


        /// <summary>
        /// Relinks each row's ShippingType by matching ShippingTypeName against the current list; a
        /// row with no match gets null. This runs before the error check, so rows are rematched
        /// even after a failed refresh.
        /// </summary>
        private void ApplyShippingTypes(ThreadProxyCallbackResult result)
        {
            var shippingTypeList = ShippingTypeBLL.Instance.Datas;
            for (int i = 0; i < Items.Count; i++)
            {
                Items[i].ShippingType = shippingTypeList.FirstOrDefault(s => s.Name == Items[i].ShippingTypeName);
            }
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
        }
    }
}
