/*
 * Backs a batch screen for entering logistics details per package, where scanner input drives the
 * rows in Items. Each scanned value either selects or creates a row by package code, sets a
 * weight, or adds a tracking number to the selected row. IsScanning and New both pass through
 * CheckNewRecordIsComplete, which validates the selected unfinished row or merges it into an
 * earlier row with the same package code. SaveAll and RefreshLogisticses set IsWaiting and hand
 * their work to ThreadProxy.Execute, and their callbacks clear IsWaiting. The weighing switch is
 * saved to a settings file and read back when the view model is built.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ComponentModel;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.ComponentModel;
using System.Collections.ObjectModel;
using SpeechLib;

namespace JSON.GTA.Ali.ViewModels
{
    /// <summary>
    /// The rows in Items are edited in place, and SelectedItem is the row that receives scanned
    /// weights and tracking numbers.
    /// </summary>
    public class MSBatchInputLogisticsViewModel : INotifyPropertyChanged
    {
        readonly MSOrderBLL _msOrderBLL;
        readonly LogisticsBLL _logisticsBLL;
        private SpVoice voice;
        private SpeechVoiceSpeakFlags flag;
        /// <summary>
        /// Returns null when packageList is null. By default it keeps only packets sent by the
        /// seller or marked AuthorizeInvertPrint. When the shop setting has IsOpenWarehouse on,
        /// that filter is replaced by one that keeps every packet whose operator is not Default.
        /// Each row is built with false as its third argument.
        /// </summary>
        public static List<MSScanningEditorLogistics> CreateLogisticsInfoList(MSOrderBLL msOrderBLL, IList<OrderPacketInfo> packageList)
        {
            if (packageList != null)
            {

                List<MSScanningEditorLogistics> itemsSource = new List<MSScanningEditorLogistics>();

                List<OrderPacketInfo> packages = packageList.Where(t => (t.SendGoodsOperator == SendGoodsOperator.SELLER_SEND_GOODS
                || t.SendGoodsOperator == SendGoodsOperator.AuthorizeInvertPrint))
                                                            .ToList();

                if (msOrderBLL.ShopSetting != null && msOrderBLL.ShopSetting?.IsOpenWarehouse == true)
                {
                    packages = packageList.Where(t => t.SendGoodsOperator != SendGoodsOperator.Default).ToList();
                }

                foreach (var item in packages)
                {
                    itemsSource.Add(new MSScanningEditorLogistics(item, msOrderBLL, false));
                }
                return itemsSource;
            }
            return null;
        }
        /// <summary>
        /// Returns null when orders is null; otherwise it flattens every packet that
        /// MSOrderBLL.GetPackets returns for each order into one row, with no filtering.
        /// </summary>
        public static List<MSScanningEditorLogistics> CreateLogisticsInfoList(MSOrderBLL msOrderBLL, IList<AliOrder> orders)
        {
            if (orders!=null)
            {
                List<MSScanningEditorLogistics> itemsSource = new List<MSScanningEditorLogistics>();
               
                foreach (var item in orders)
                {
                    foreach (OrderPacketInfo packet in MSOrderBLL.GetPackets(item))
                    {
                        itemsSource.Add(new MSScanningEditorLogistics(packet, msOrderBLL, false));
                    }
                }
                return itemsSource;
            }
            return null;
        }
        /// <summary>
        /// Read only through GetIndex, which post-increments it, so successive calls return 1, 2, 3
        /// and so on.
        /// </summary>
        int _index = 1;
        bool _isScanning = true;
        public MSBatchInputLogisticsViewModel(MSOrderBLL msOrderBLL, IList<MSScanningEditorLogistics> logisticsInfoList)
        {
            _msOrderBLL = msOrderBLL;
            _logisticsBLL = LogisticsBLL.EnsureInstance();
            // A supplied list means edit mode. Setting IsScanning to false from its initial true
            // skips the completeness check, because turning scanning off is always allowed. In the
            // else branch IsScanning is already true, so that assignment changes nothing.
            if (logisticsInfoList != null)
            {
                IsEditMode = true;
                Items = new ObservableCollection<MSScanningEditorLogistics>(logisticsInfoList);
                IsScanning = false;
            }
            else
            {
                Items = new ObservableCollection<MSScanningEditorLogistics>();
                IsEditMode = false;
                IsScanning = true;
            }
            // The file holds the bool.ToString() text written by the IsWeighing setter. Assigning
            // through the setter rewrites the file only when the value read differs from the
            // current false.
            if (File.Exists(FilePath()))
            {
                IsWeighing = Convert.ToBoolean(File.ReadAllText(FilePath(), Encoding.UTF8));
            }
            // Any failure while setting up speech is swallowed and leaves voice null. Later Speak
            // calls sit inside try blocks, so a missing voice only loses the audio, not the
            // message box.
            try
            {
                flag = SpeechVoiceSpeakFlags.SVSFlagsAsync;               
                voice = new SpVoice();
                voice.Rate = 4;
                voice.Voice = voice.GetVoices().Item(0);
            }
            catch (Exception)
            { }
        }
        /// <summary>
        /// Reads the LogisticsBLL singleton again on every get and returns a new array each time.
        /// </summary>
        public MemberAliLogisticsWay[] Logisticses => JSON.GTA.Ali.BLL.LogisticsBLL.EnsureInstance().Logisticses.ToArray();
        public bool IsEditMode { get; private set; }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        private int GetIndex()
        {
            return _index++;
        }
        /// <summary>
        /// Builds the path under the TaoBao platform settings directory and creates that directory
        /// on each call if it is missing.
        /// </summary>
        private string FilePath()
        {
            string dir = OnlineShop.GetPlatformSettingPath(ShopType.TaoBao);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            return Path.Combine(dir, "BatchInputIsWeighing.txt");
        }

        
        /// <summary>
        /// True once the selected row has taken a weight since its package code was last scanned.
        /// While it is true, any further scan that is not a package code is rejected as invalid.
        /// </summary>
        private bool IsWeight { get; set; }
       
         
        /// <summary>
        /// Scanned values must come in order: package code, then tracking numbers, then weight.
        /// With IsWeighing on, scanning P1 selects it and 2.5 sets the weight; a following T123 is
        /// then reported as an invalid package code. A 120 scanned before the weight is out of
        /// range, so it is added as a tracking number. Input that normalises to empty is ignored.
        /// </summary>
        public void ScanAndAddCode(string val)
        {
           val = MSScanningEditorLogistics.ProcessCode(val);

            if (val != "")
            {
                if (MSOrderBLL.VerifyForPackageCode(val))
                {
                    MSScanningEditorLogistics item = Items.FirstOrDefault(item2 => item2.PackageCode == val);
                    if (item == null)
                    {
                        // A new row created from a scan gets false as its second argument, while
                        // rows created through New get true.
                        item = new MSScanningEditorLogistics(_msOrderBLL, false);
                        item.PackageCode = val;
                        Items.Add(item);
                    }
                    else
                    {
                        try
                        {
                            string voiceText = "包裹重复扫描！";
                            // Speaking an empty string with the purge flag drops any queued
                            // speech, so this prompt interrupts the previous one.
                            voice.Speak("", SpeechVoiceSpeakFlags.SVSFPurgeBeforeSpeak);
                            voice.Speak(voiceText, flag);
                        }
                        catch (Exception)
                        {   }
                        finally
                        {
                            // Shown in finally so the message still appears when speech fails or
                            // voice is null.
                            MessageBoxHelper.ShowMessage(Lang.ScannedPackageCodeMessage);
                        }
                    }

                    // A duplicate scan still selects the existing row, so the values scanned next
                    // go to it.
                    SelectedItem = item;
                    IsWeight = false;
                }
                else
                {
                    // Non-package input needs a selected row that is not yet weighed; otherwise it
                    // counts as an invalid package code.
                    if (SelectedItem != null && !IsWeight)
                    {
                        double weight;
                        // A value counts as a weight only when weighing is on and it parses
                        // strictly between 0 and 100. Otherwise it is added as a tracking number,
                        // even when it is numeric.
                        if (IsWeighing && double.TryParse(val, out weight) && weight > 0 && weight < 100)
                        {
                            SelectedItem.Weight = weight;
                            IsWeight = true;
                        }
                        else
                        {
                            SelectedItem.AddTrackingNumber(val);
                        }
                    }
                    else
                    {
                        try
                        {
                            string voiceText = "包裹号无效";
                            voice.Speak("", SpeechVoiceSpeakFlags.SVSFPurgeBeforeSpeak);
                            voice.Speak(voiceText, flag);
                        }
                        catch (Exception)
                        { }
                        finally
                        {
                            MessageBoxHelper.ShowMessage(Lang.ErrorMessageForPackageCodeInvalidValue);
                        }

                    }
                }
            }

        }


        #region IsScanning 是否是扫描内容 IsScanningProperty
        /// <summary>
        /// 获取或设置 是否是扫描内容 IsScanning
        /// </summary>
        public bool IsScanning
        {
            get { return _isScanning; }
            set
            {
                if (value != _isScanning)
                {
                    // Turning scanning off is always accepted. Turning it on requires the current
                    // row to pass CheckNewRecordIsComplete, and a refused change raises no
                    // PropertyChanged. On success the selection is cleared, so the next scan has
                    // to be a package code.
                    if (!value || CheckNewRecordIsComplete())
                    {
                        _isScanning = value;
                        if (value)
                        {
                            SelectedItem = null;
                        }
                        OnPropertyChanged("IsScanning");
                    }
                }
            }
        }
        #endregion
     
        /// <summary>
        /// 获取或者设置 数据源
        /// </summary>
        public ObservableCollection<MSScanningEditorLogistics> Items { get; private set; }

        #region IsWeighing 是否称重 IsWeighingProperty
        bool _isWeighing;
        /// <summary>
        /// 获取或设置 是否称重 IsWeighing
        /// </summary>
        public bool IsWeighing
        {
            get { return _isWeighing; }
            set
            {
                if (_isWeighing != value)
                {
                    _isWeighing = value;
                    OnPropertyChanged("IsWeighing");
                    // Persists every change so the constructor can restore it next time.
                    File.WriteAllText(FilePath(), value.ToString());
                }
            }
        }
        #endregion

        #region SelectedItem 选择项 SelectedItemProperty
        MSScanningEditorLogistics _selectedItem;
        /// <summary>
        /// 获取或设置 选择项 SelectedItem
        /// </summary>
        public MSScanningEditorLogistics SelectedItem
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
        #endregion
      
        #region CurrentInput 当前输入 CurrentInputProperty
        /// <summary>
        /// 获取或设置 当前输入 CurrentInput
        /// </summary>
        string _currentInput;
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
        #endregion

        /// <summary>
        /// Returns true without doing anything unless the selected row has IsPartVerify set and is
        /// still in Items. An empty package code that the user agrees to discard removes the row
        /// and returns true. If the user declines, the row is validated instead: a non-empty Error
        /// blocks with false. With no error, the row is marked verified unless another verified row
        /// has the same package code.
        /// </summary>
        public bool CheckNewRecordIsComplete()
        {
            if (SelectedItem != null && SelectedItem.IsPartVerify && Items.Contains(SelectedItem))
            {
                if (string.IsNullOrWhiteSpace(SelectedItem.PackageCode) && MessageBoxHelper.ConfirmYesNo(Confirms.RemoveNewPackageMessage))
                {
                    Items.Remove(SelectedItem);
                }
                else
                {
                    string errorMessage = SelectedItem.Error;
                    if (!string.IsNullOrWhiteSpace(errorMessage))
                    {
                        MessageBoxHelper.ShowMessage(errorMessage);
                        return false;
                    }
                    else
                    {
                        // Only rows already verified count as duplicates, so the selected row
                        // cannot match itself.
                        var repetitionPacket = Items.FirstOrDefault(item => !item.IsPartVerify && item.PackageCode == SelectedItem.PackageCode);
                        if (repetitionPacket == null)
                        {
                            SelectedItem.IsPartVerify = false;
                        }
                        else
                        {
                            // Whether the user merges or declines, the result is false, so the
                            // pending action is cancelled.
                            if (MessageBoxHelper.ConfirmYesNo(Lang.PackageCodeRepeatMessage))
                            {
                                // The existing row's own tracking number is added first and then
                                // the new row's, after which the new number becomes current. The
                                // unfinished row is dropped and the existing row is selected.
                                repetitionPacket.AddTrackingNumber(repetitionPacket.TrackingNumber);
                                repetitionPacket.AddTrackingNumber(SelectedItem.TrackingNumber);
                                repetitionPacket.TrackingNumber = SelectedItem.TrackingNumber;
                                Items.Remove(SelectedItem);
                                SelectedItem = repetitionPacket;
                            }
                            return false;
                        }                       
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Removes the row only after confirmation and leaves SelectedItem unchanged, even if it
        /// pointed at the removed row.
        /// </summary>
        public void RemoveItem(MSScanningEditorLogistics item)
        {
            if (MessageBoxHelper.Confirm(Lang.RemoveInputTrackingNumberItemConfirmMessage))
            {
                Items.Remove(item);
            }
        }
        /// <summary>
        /// A new blank row is added and selected only after the current unfinished row passes the
        /// completeness check.
        /// </summary>
        public void New()
        {
            if (CheckNewRecordIsComplete())
            {
                MSScanningEditorLogistics item = new MSScanningEditorLogistics(_msOrderBLL, true);
                Items.Add(item);
                SelectedItem = item;
            }
        }
        #region IsWaiting 是否处于等待 IsWaitingProperty
        bool _isWaiting;
        /// <summary>
        /// 获取或设置 是否处于等待 IsWaiting
        /// </summary>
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
        #endregion

        #region WaitMessage 等待消息 WaitMessageProperty
        string _waitMessage;
        /// <summary>
        /// 获取或设置 等待消息 WaitMessage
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
        #endregion

        #region FinishCount 已完成数 FinishCountProperty
        int _finishCount;
        /// <summary>
        /// 获取或设置 完成数 FinishCount
        /// </summary>
        public int FinishCount
        {
            get { return _finishCount; }
            set
            {
                if (_finishCount != value)
                {
                    _finishCount = value;
                    OnPropertyChanged("FinishCount");
                    // Each change refreshes WaitMessage with the finished count and Items.Count.
                    // Resetting to 0 when the count is already 0 changes nothing, so the message
                    // is not refreshed in that case.
                    WaitMessage = string.Format(Lang.SavingPacketLogisticsMessageFormat, FinishCount, Items.Count);
                }
            }
        }
        #endregion
              
        /// <summary>
        /// Items.ToArray() passes a snapshot, so the work runs over the rows as they were when
        /// saving started. FinishCount rises before each update, so the message reads 1 of N while
        /// the first row is being saved.
        /// </summary>
        public void SaveAll()
        {
            IsWaiting = true;
            ThreadProxy.Execute<MSScanningEditorLogistics[], bool>(datas =>
            {
                List<string> errorPackageCodes = new List<string>();
                FinishCount = 0;
                foreach (var data in datas)
                { 
                    FinishCount++;
                    // The currency is always passed as CNY.
                    if (!_msOrderBLL.UpdatePackageInfo(data.Data, data.TrackingNumber, data.Data.ThirdpartyLogistics, data.Logistics,
                        data.Memo, data.TrackingWebsite, data.Weight, data.Freight,
                        data.Data.DeclareValue, data.PostAccountId, data.PostAccountName, data.PostAccountAddress, data.ReturnPostOffice,
                        data.LogisticsCarrier, data.ActualCarrier,"CNY"))
                    {
                        // Failures are collected by package code and the loop carries on, so one
                        // failed row does not stop the others.
                        errorPackageCodes.Add(data.Data.PackageCode);
                    }
                    else
                    {
                        // The local remark is written only after the package update succeeded and
                        // only when the row has a ShipOrder.
                        if (data.HasLocalRemark && data.Data.ShipOrder != null)
                        {
                            _msOrderBLL.UpdateLocalRemark(data.Data.ShipOrder.CurrentShop, data.Data.ShipOrder, data.GetLocalRemark());
                        }
                    }
                }

                if (errorPackageCodes.Count > 0)
                {
                    MessageBoxHelper.ShowMessage(string.Format(Formats.UpdatePackagesFail, string.Join("、", errorPackageCodes)));
                    // A false result keeps SaveAllCallback from raising SaveFinish.
                    return false;
                }
                return true;
            }, Items.ToArray(), SaveAllCallback);
        }
        private void SaveAllCallback(ThreadProxyCallbackResult result)
        {
            IsWaiting = false;
            if ( (bool)result.Result && SaveFinish != null)
            {
                SaveFinish(this, EventArgs.Empty);
            }
        }

        public event EventHandler SaveFinish;

        /// <summary>
        /// Holds each row's LogisticsID by position while the online logistics list is refreshed;
        /// it is null at all other times.
        /// </summary>
        int[] _currentLogisticsIds;
        public void RefreshLogisticses()
        {
            IsWaiting = true;
            WaitMessage = Lang.RefreshOnlineLogisticsMessage;
            _currentLogisticsIds = Items.Select(item => item.LogisticsID).ToArray();
            ThreadProxy.Execute(_logisticsBLL.GetOnlineLogistics, AppContext.CurrentShop, RefreshLogisticsesCallback);
        }
        internal void RefreshLogisticsesCallback(ThreadProxyCallbackResult result)
        {
            // Even after an error is shown, the saved LogisticsID values are still written back.
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
            IsWaiting = false;
            // Ids are restored only when the row count is unchanged, since they are matched by
            // index. For example, if three rows held ids 5, 7 and 5, each gets its id back. If a
            // row was added meanwhile, the snapshot is discarded.
            if (_currentLogisticsIds!=null && Items.Count == _currentLogisticsIds.Length)
            {
                for (int index = 0; index < _currentLogisticsIds.Length; index++)
                {
                    Items[index].LogisticsID = _currentLogisticsIds[index];
                }
            }
            _currentLogisticsIds = null;
        }
    }
}
