/*
 * Runs a batch screen where packages are scanned or edited, and their tracking numbers, weights
 * and other logistics details are entered and then saved through the order layer. The static
 * CreateLogisticsInfoList overloads build the LogisticsInfo rows that the constructor takes for
 * edit mode. With no rows, the view model starts empty in scanning mode. ScanAndAddCode sends each
 * scanned value either to a new or existing row (a package code) or to the selected row (a weight
 * or a tracking number). New and the IsScanning setter first call CheckNewRecordIsComplete to
 * validate or merge a manually added row. SaveAll and RefreshLogisticses do their work through
 * ThreadProxy and report progress through IsWaiting and WaitMessage, and the weighing switch is
 * kept in a text file under the Ali platform settings folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using JSON.GTA.Ali.BLL;
using Order = JSON.GTA.Ali.BLL.Order;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.ComponentModel;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using JSON.GTA.Entity;
using SpeechLib;
using Application = System.Windows.Application;

namespace JSON.GTA.Ali.ViewModels
{
    /// <summary>
    /// One Items collection is shared by scanning, manual entry, saving and refresh. SelectedItem
    /// is the row that non-package scans and the completeness check act on.
    /// </summary>
    public class BatchInputLogisticsViewModel:INotifyPropertyChanged
    {

        #region CreateLogisticsInfoList

        /// <summary>
        /// Returns null for a null list and an empty list for an empty one. Otherwise it keeps the
        /// packets whose SendGoodsOperator passes the shop's filter and wraps each one in a
        /// LogisticsInfo bound to orderBLL, in the input order.
        /// </summary>
        public static List<LogisticsInfo> CreateLogisticsInfoList(Order orderBLL, IList<OrderPacketInfo> packageList)
        {
            if (packageList != null)
            {
                var results = new List<LogisticsInfo>();

                //选中货已出库状态的信息可以也进行编辑
                List<OrderPacketInfo> tempPacketList = packageList.Where(t => t.SendGoodsOperator == SendGoodsOperator.SELLER_SEND_GOODS || t.SendGoodsOperator == SendGoodsOperator.AuthorizeInvertPrint).ToList();

                if (orderBLL.CurrentShop.Setting != null)
                {
                    var setting = orderBLL.CurrentShop.Setting as AliShopSetting;
                    if (setting != null && setting.IsOpenWarehouse)
                    {
                        // When the shop's setting is an AliShopSetting with IsOpenWarehouse, the
                        // filter widens from the two listed operators to every operator except
                        // Default.
                        tempPacketList = packageList.Where(t => t.SendGoodsOperator != SendGoodsOperator.Default).ToList();
                    }
                }

                foreach (var info in tempPacketList)
                {
                    results.Add(new LogisticsInfo(orderBLL, info));
                }

                return results;
            }
            return null;
        }

        /// <summary>
        /// Applies the same filter as the packet overload, one order at a time, and concatenates
        /// the rows in order sequence. Each order is judged by its own CurrentShop setting, so
        /// orders from different shops can be filtered differently.
        /// </summary>
        public static List<LogisticsInfo> CreateLogisticsInfoList(Order orderBLL, IList<AliOrder> orders)
        {
            if (orders != null)
            {
                var results = new List<LogisticsInfo>();


                foreach (AliOrder order in orders)
                {
                    //选中货已出库状态的信息可以也进行编辑
                    List<OrderPacketInfo> tempPacketList = order.OrderPacketInfoList.Where(t => t.SendGoodsOperator == SendGoodsOperator.SELLER_SEND_GOODS || t.SendGoodsOperator == SendGoodsOperator.AuthorizeInvertPrint).ToList();


                    if (order.CurrentShop.Setting != null)
                    {
                        var setting = order.CurrentShop.Setting as AliShopSetting;
                        if (setting != null && setting.IsOpenWarehouse)
                        {
                            tempPacketList = order.OrderPacketInfoList.Where(t => t.SendGoodsOperator != SendGoodsOperator.Default).ToList();
                        }
                    }

                    foreach (var info in tempPacketList)
                    {
                        // Every row is bound to the shared orderBLL, not to the AliOrder it came
                        // from.
                        results.Add(new LogisticsInfo(orderBLL, info));
                    }
                }
                return results;
            }
            return null;
        } 

        #endregion

        #region Property

        private readonly Order _orderBLL;
        private readonly LogisticsBLL _logisticsBLL;
        private bool _isWeighing;

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private int _index = 1;
        private bool _isScanning = true;

        /// <summary>
        /// True only when the constructor was given an existing row list.
        /// </summary>
        public bool IsEditMode { get; private set; }

        /// <summary>
        /// Returns 1, 2, 3 and so on, on successive calls.
        /// </summary>
        private int GetIndex()
        {
            return this._index++;
        }

        /// <summary>
        /// A non-null list is copied into Items and switches scanning off. The setter's
        /// completeness check runs only when scanning is turned on, so switching it off here cannot
        /// be blocked.
        /// </summary>
        public BatchInputLogisticsViewModel(Order orderBLL, IList<LogisticsInfo> logisticsInfoList)
        {
            this._orderBLL = orderBLL;
            this._logisticsBLL = LogisticsBLL.EnsureInstance();
            if (logisticsInfoList != null)
            {
                this.IsEditMode = true;
                this.Items = new System.Collections.ObjectModel.ObservableCollection<LogisticsInfo>(logisticsInfoList);
                this.IsScanning = false;
            }
            else
            {
                this.Items = new System.Collections.ObjectModel.ObservableCollection<LogisticsInfo>();
                this.IsEditMode = false;
                // _isScanning already starts as true, so this assignment changes nothing and
                // raises no notification.
                this.IsScanning = true;
            }

            // Restores the weighing switch saved by the IsWeighing setter, whose file holds the
            // text of a bool.
            if (File.Exists(FilePath()))
            {
                IsWeighing = Convert.ToBoolean(File.ReadAllText(FilePath(), Encoding.UTF8));
            }
        }

        /// <summary>
        /// Creates the platform settings folder if it is missing on every call, so both reading and
        /// writing the flag file can rely on it.
        /// </summary>
        private string FilePath()
        {
            string settingPath = OnlineShop.GetPlatformSettingPath(ShopType.Ali);
            if (!Directory.Exists(settingPath))
            {
                Directory.CreateDirectory(settingPath);
            }
            return Path.Combine(settingPath, "BatchInputIsWeighing.txt");
        }

        /// <summary>
        /// Set once a weight has been taken for the selected row and cleared by every package-code
        /// scan. It limits each package to one weight reading.
        /// </summary>
        private bool IsWeight { get; set; }

        /// <summary>
        /// For example, with weighing on: scanning a valid code "P1" creates or selects its row,
        /// then "12.5" becomes that row's weight, and any further non-package scan is reported as
        /// invalid until the next package code. With weighing off, "12.5" would instead be added as
        /// a tracking number, and any number of tracking numbers can follow.
        /// </summary>
        public void ScanAndAddCode(string val)
        {
            val = LogisticsInfo.ProcessCode(val);
            // A value that processes to an empty string is ignored without any message.
            if (val != "")
            {

                if (Order.VerifyForPackageCode(val))
                {
                    // A package is matched by exact PackageCode, so scanning the same code twice
                    // reselects the existing row instead of adding a second one.
                    var info = Items.FirstOrDefault(item => item.PackageCode == val);

                    if (info == null)
                    {
                        info = new LogisticsInfo(_orderBLL, false);
                        info.PackageCode = val;
                        Items.Add(info);
                    }
                    else
                    {
                        // Speaks a fixed phrase with the first installed speech voice. Any speech
                        // failure is swallowed so that it cannot stop the scan.
                        try
                        {
                            string str2 = "包裹重复扫描！";
                            SpeechVoiceSpeakFlags sVSFDefault = SpeechVoiceSpeakFlags.SVSFDefault;
                            ISpeechVoice ispeechVoice = new SpVoice();
                            ispeechVoice.Voice = ispeechVoice.GetVoices(string.Empty, string.Empty).Item(0);
                            ispeechVoice.Speak(str2, sVSFDefault);
                        }
                        catch (Exception)
                        {


                        }
                        finally
                        {
                            // Placed in finally so the on-screen message appears whether or not
                            // the speech succeeded.
                            JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(Lang.ScannedPackageCodeMessage);
                        }
                      
                    }
                    // Selecting the row makes it the target of the following weight and
                    // tracking-number scans.
                    this.SelectedItem = info;
                    IsWeight = false;
                }
                else
                {
                    if (SelectedItem != null && !IsWeight)
                    {

                        double value;
                        // A value counts as a weight only when weighing is on and it parses to a
                        // number strictly between 0 and 100. Anything else, such as "0" or "150",
                        // is taken as a tracking number.
                        if (IsWeighing && double.TryParse(val, out value) && value > 0d && value < 100)
                        {
                            SelectedItem.Weight = value;
                            IsWeight = true;
                        }
                        else
                        {
                            SelectedItem.AddTrackingNumber(val);
                        }
                    }
                    else
                    {
                        // Reached when no row is selected, or when the selected row already has
                        // its weight. The same speak-then-message pattern is used as for a
                        // duplicate package.
                        try
                        {
                            string str2 = "包裹号无效";
                            SpeechVoiceSpeakFlags sVSFDefault = SpeechVoiceSpeakFlags.SVSFDefault;
                            ISpeechVoice ispeechVoice = new SpVoice();
                            ispeechVoice.Voice = ispeechVoice.GetVoices(string.Empty, string.Empty).Item(0);
                            ispeechVoice.Speak(str2, sVSFDefault);
                        }
                        catch (Exception)
                        {


                        }
                        finally
                        {
                            JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(Lang.ErrorMessageForPackageCodeInvalidValue);
                        }
                    }
                }

            }
        }






        /// <summary>
        /// Turning scanning on first validates any manually added row. If that check fails, the
        /// value stays false and no change is raised. Turning it on also clears the selection so
        /// that the next scan must be a package code.
        /// </summary>
        public bool IsScanning
        {
            get
            {
                return this._isScanning;
            }
            set
            {
                if (value != this._isScanning)
                {
                    if (value && !this.CheckNewRecordIsComplete())
                    {
                        return;
                    }
                    this._isScanning = value;
                    if (value)
                    {
                        this.SelectedItem = null;
                    }
                    this.OnPropertyChanged("IsScanning");
                }
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<LogisticsInfo> Items { get; private set; }

        /// <summary>
        /// Each change is written straight to the flag file, so the choice carries over to the next
        /// instance.
        /// </summary>
        public bool IsWeighing
        {
            get
            {
                return this._isWeighing;
            }
            set
            {

                if (_isWeighing != value)
                {
                    _isWeighing = value;
                    OnPropertyChanged("IsWeighing");
                    File.WriteAllText(FilePath(), value.ToString());
                }
            }
        }

        private LogisticsInfo _selectedItem;
        public LogisticsInfo SelectedItem
        {
            get { return this._selectedItem; }
            set
            {
                if (this._selectedItem != value)
                {
                    this._selectedItem = value;
                    this.OnPropertyChanged("SelectedItem");
                }
            }
        }

        private string _currentInput;
        public string CurrentInput
        {
            get { return this._currentInput; }
            set
            {
                if (this._currentInput != value)
                {
                    this._currentInput = value;
                    this.OnPropertyChanged("CurrentInput");
                }
            }
        }

        /// <summary>
        /// Acts only on a selected row that is still partly verified and still in Items. In every
        /// other case it returns true. A row with a blank package code is removed if the user
        /// confirms, and the method returns true. Otherwise the row's Error text blocks with false.
        /// Then, if no fully verified row has the same package code, the new row becomes fully
        /// verified.
        /// </summary>
        public bool CheckNewRecordIsComplete()
        {
            if (this.SelectedItem != null && this.SelectedItem.IsPartVerify && this.Items.Contains(this.SelectedItem))
            {
                if (string.IsNullOrWhiteSpace(this.SelectedItem.PackageCode) && MessageBoxHelper.ConfirmYesNo(Confirms.RemoveNewPackageMessage))
                {
                    this.Items.Remove(this.SelectedItem);
                }
                else
                {
                    var message = this.SelectedItem.Error;
                    if (!string.IsNullOrWhiteSpace(message))
                    {
                        MessageBoxHelper.ShowMessage(message);
                        return false;
                    }

                    // A duplicate package code means a fully verified row with the same code
                    // already exists. The user may merge the new row into it: the old row's own
                    // tracking number and the new one are added to it, its TrackingNumber becomes
                    // the new one, and the new row is dropped.
                    var oldItem =
                        this.Items.FirstOrDefault(item => !item.IsPartVerify && item.PackageCode == this.SelectedItem.PackageCode);
                    if (oldItem == null)
                    {
                        this.SelectedItem.IsPartVerify = false;
                    }
                    else
                    {
                        if (MessageBoxHelper.ConfirmYesNo(Lang.PackageCodeRepeatMessage))
                        {
                            oldItem.AddTrackingNumber(oldItem.TrackingNumber);
                            oldItem.AddTrackingNumber(SelectedItem.TrackingNumber);
                            oldItem.TrackingNumber = this.SelectedItem.TrackingNumber;
                            this.Items.Remove(this.SelectedItem);
                            this.SelectedItem = oldItem;
                        }
                        // Returns false even after a merge, so the calling action (New or
                        // switching scanning on) does not go ahead and the user sees the merged
                        // row selected.
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Removes the row only after the user confirms.
        /// </summary>
        public void RemoveItem(LogisticsInfo item)
        {
            if (MessageBoxHelper.Confirm(Lang.RemoveInputTrackingNumberItemConfirmMessage))
            {
                this.Items.Remove(item);
            }
        }

        /// <summary>
        /// A new blank row is added and selected only when the current row passes
        /// CheckNewRecordIsComplete. This means at most one unfinished row exists at a time.
        /// </summary>
        public void New()
        {
            if (this.CheckNewRecordIsComplete() == false)
            {
                return;
            }

            var item = new LogisticsInfo(this._orderBLL, true);
            this.Items.Add(item);
            this.SelectedItem = item;
        }

        private bool _isWaiting;
        public bool IsWaiting
        {
            get { return this._isWaiting; }
            set
            {
                if (this._isWaiting != value)
                {
                    this._isWaiting = value;
                    this.OnPropertyChanged("IsWaiting");
                }
            }
        }

        private string _waitMessage;
        public string WaitMessage
        {
            get { return this._waitMessage; }
            set
            {
                if (this._waitMessage != value)
                {
                    this._waitMessage = value;
                    this.OnPropertyChanged("WaitMessage");
                }
            }
        }

        private int _finishCount;
        public int FinishCount
        {
            get { return this._finishCount; }
            set
            {
                if (this._finishCount != value)
                {
                    this._finishCount = value;
                    this.OnPropertyChanged("FinishCount");
                    // Every change rewrites WaitMessage as finished-of-total. For example, 3 of 10
                    // while the third row is being saved, because the count rises before each
                    // save.
                    this.WaitMessage = string.Format(Lang.SavingPacketLogisticsMessageFormat, this.FinishCount, this.Items.Count);
                }
            }
        }

        /// <summary>
        /// Saves every row through UpdatePackageInfo. Failed rows are collected by package code,
        /// and a row's local remark is written only after its package update succeeds. The lambda
        /// returns false if any row failed, after listing them in one message, and SaveAllCallback
        /// receives that bool.
        /// </summary>
        public void SaveAll()
        {
            this.IsWaiting = true;
            ThreadProxy.Execute(datas =>
            {
                List<string> fails=new List<string>();
                this.FinishCount = 0;
                foreach (var data in datas)
                {
                    this.FinishCount++;
                    if (this._orderBLL.UpdatePackageInfo(data.Data, data.TrackingNumber, data.Data.ThirdpartyLogistics,
                        data.Logistics, data.Memo, 
                        data.TrackingWebsite,
                        data.Weight, data.Freight, data.Data.DeclareValue, data.PostAccountId, data.PostAccountName,data.PostAccountAddress,data.ReturnPostOffice) == false)
                    {
                        fails.Add(data.Data.PackageCode);
                    }
                    else
                    {
                        if (data.HasLocalRemark && data.Data.ShipOrder != null)
                        {
                            _orderBLL.UpdateLocalRemark(data.Data.ShipOrder,data.GetLocalRemark());
                        }
                    }
                }
                if (fails.Count > 0)
                {
                    MessageBoxHelper.ShowMessage(string.Format(Formats.UpdatePackagesFail,string.Join("、",fails)));
                    return false;
                }
                // Items.ToArray() passes a snapshot of the rows, so the loop works on the rows as
                // they stood when the save started.
                return true;
            }, this.Items.ToArray(), this.SaveAllCallback);
        }

        /// <summary>
        /// Always clears the waiting state. SaveFinish fires only when every row saved.
        /// </summary>
        void SaveAllCallback(ThreadProxyCallbackResult result)
        {
            this.IsWaiting = false;
            if ((bool)result.Result && this.SaveFinish != null)
            {
                this.SaveFinish(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised only after a fully successful SaveAll.
        /// </summary>
        public event EventHandler SaveFinish;

        #endregion

        #region RefreshLatest 刷新最新

        /// <summary>
        /// Records each row's LogisticsID by position before fetching the online logistics list.
        /// The callback writes those IDs back, so the chosen logistics survive the refresh.
        /// </summary>
        public void RefreshLogisticses()
        {
            this.IsWaiting = true;
            this.WaitMessage = Lang.RefreshOnlineLogisticsMessage;
            this._currentLogisticsIds = this.Items.Select(item => item.LogisticsID).ToArray();
            ThreadProxy.Execute(this._logisticsBLL.GetOnlineLogistics, AppContext.CurrentShop, this.RefreshLogisticsesCallback);
        }

        private int[] _currentLogisticsIds;
        internal void RefreshLogisticsesCallback(ThreadProxyCallbackResult result)
        {
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }

            this.IsWaiting = false;
            // The IDs are restored even when the fetch reported an error. They are written back
            // only if the row count has not changed, because they are matched by index. For
            // example, IDs [5, 7, 5] for three rows go back as 5, 7, 5, but if a row was added in
            // the meantime the restore is skipped.
            if (this._currentLogisticsIds != null && this.Items.Count == this._currentLogisticsIds.Length)
            {
                for (int i = 0; i < this._currentLogisticsIds.Length; i++)
                {
                    this.Items[i].LogisticsID = this._currentLogisticsIds[i];
                }
            }

            // Cleared so that a later callback cannot restore a stale snapshot.
            this._currentLogisticsIds = null;
        }

        #endregion
    }
}
