/*
 * Drives a package delivery-submission screen: it keeps a list of SellerDeliveryModel rows,
 * resolves each scanned code to a packet through MSOrderBLL, and passes rows to DeliveryManager
 * for submission. The constructor picks one of two modes. Without scanning, all given rows are
 * submitted as one batch on a ThreadProxy task, and IsWaiting blocks the window from closing until
 * it finishes. With scanning, a BackgroundWorker polls a ConcurrentQueue once a second and submits
 * each queued row on its own. The owner window's Closing handler sets isClose, which lets that
 * worker loop exit once the queue is empty.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.BLL.DeliveryEvent;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.Entity;
using JSON.GTA.ControlLibrary;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
namespace JSON.GTA.Ali.Views
{
    public class SellerDelivertyManagerViewModel : INotifyPropertyChanged, IDisposable
    {
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// Subscribers are stored in the NonSerialized _propertyChanged field, which
        /// OnPropertyChanged invokes with the changed property's name.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Created in the constructor inside a try with an empty catch, so it can be null or lack a
        /// selected voice; every Speak call below has its own empty catch.
        /// </summary>
        private SpeechLib.SpVoice voice;
        /// <summary>
        /// Set to SVSFlagsAsync so Speak returns without waiting for the speech to finish.
        /// </summary>
        SpeechLib.SpeechVoiceSpeakFlags flag;
        /// <summary>
        /// Set by Owner_Closing and read by the worker loop in _worker_DoWork.
        /// </summary>
        bool isClose;

        private DeliveryManager DeliveryManager { get; set; }
        public MSOrderBLL OrderBLL { get; private set; }
        public SellerDelivertyManagerViewModel(List<SellerDeliveryModel> deliverys, DeliveryConfig config, MSOrderBLL orderBLL, bool isScanning, Window owner)
        {
            owner.Closing += Owner_Closing;
            OrderBLL = orderBLL;
            // The DeliveryManager is built from the same MSOrderBLL that GetPackage uses for
            // packet lookups.
            DeliveryManager = DeliveryManager.CreateInstance(orderBLL);

            if (deliverys != null)
            {
                // A null list falls back to an empty collection, so Datas is never null after
                // construction.
                this.Datas = new ObservableCollection<SellerDeliveryModel>(deliverys);
            }
            else
            {
                this.Datas = new ObservableCollection<SellerDeliveryModel>();
            }
            this.IsScanning = isScanning;
      
            try
            {
              
                flag = SpeechLib.SpeechVoiceSpeakFlags.SVSFlagsAsync;
                voice = new SpeechLib.SpVoice();
                this.voice.Rate = 4;
                // Speaks at rate 4 using the first voice returned by GetVoices.
                this.voice.Voice = this.voice.GetVoices(string.Empty, string.Empty).Item(0);
            }
            catch
            {
            }
            this.Config = config;
            // In non-scanning mode, init submits every row on a background task, and IsWaiting
            // stays true until the callback clears it.
            if (!isScanning)
            {
                this.IsWaiting = true;
                this.WaitMessage = "正在处理提交任务，请稍后...";
                ThreadProxy.Execute(() => { init(); }, (result) =>
                {
                    this.IsWaiting = false;
           
                });
            }
            else
                CreateThread();
        }

        /// <summary>
        /// In scanning mode, Config is saved as JSON under SettingKeys.PluginValue before the
        /// IsWaiting check. Whether the close is then cancelled does not affect the save.
        /// </summary>
        private void Owner_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (IsScanning)
            {
                 
                var json = Newtonsoft.Json.JsonConvert.SerializeObject(Config);
                JSON.GTA.BLL.SettingBLL.CreateInstance().SaveSetting(JSON.GTA.Entity.SettingKeys.PluginValue, json);
            }
            if (this.IsWaiting)
            {
                MessageBoxHelper.ShowMessage("提交任务正在进行中，不可关闭");
                // Cancelling returns before isClose is set, so the worker loop only stops once a
                // close actually goes ahead.
                e.Cancel = true;
                return;
            }
            this.isClose = true;
        }
		 
		bool _isWaiting;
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
        string _waitMessage;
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

        /// <summary>
        /// Returns a new two-element array on each read. GetPackage treats 物流单号 as a
        /// tracking-number lookup and any other value as a package-code lookup.
        /// </summary>
        public ScanningType[] ScanningTypes
        {
            get { return new ScanningType[] { ScanningType.包裹号, ScanningType.物流单号 }; }
        }
        bool _isScanning;
        public bool IsScanning
        {
            get { return this._isScanning; }
            set
            {
                if (this._isScanning != value)
                {
                    this._isScanning = value;
                    this.OnPropertyChanged("IsScanning");
                }
            }
        }
        string _currentInput;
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
        SellerDeliveryModel _currentData;
        public SellerDeliveryModel CurrentData
        {
            get { return this._currentData; }
            set
            {
                if (this._currentData != value)
                {
                    this._currentData = value;
                    this.OnPropertyChanged("CurrentData");
                }
            }
        }
        ObservableCollection<SellerDeliveryModel> _datas;
        public ObservableCollection<SellerDeliveryModel> Datas
        {
            get { return this._datas; }
            set
            {
                if (this._datas != value)
                {
                    this._datas = value;
                    this.OnPropertyChanged("Datas");
                }
            }
        }
        public DeliveryConfig Config { get; private set; }

        BackgroundWorker _worker;
        #region 同步
        void init()
        {
            // Submits every row as one batch with the last argument true, the same call AnewSubmit
            // makes. SubmitSingle passes false instead.
            DeliveryManager.Delivery(Datas.ToList(), Config, true);
           
        }

        #endregion

        #region 异步上传
        /// <summary>
        /// Rows are enqueued by ScanAndAddCode and GetPackage and dequeued by _worker_DoWork on the
        /// worker thread.
        /// </summary>
        ConcurrentQueue<SellerDeliveryModel> queueDataInfo;

        void CreateThread()
        {
            this._worker = new BackgroundWorker();
            queueDataInfo = new ConcurrentQueue<SellerDeliveryModel>();
            this._worker.DoWork += _worker_DoWork;
            this._worker.RunWorkerCompleted += _worker_RunWorkerCompleted;
            this._worker.RunWorkerAsync();
        }

        void _worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Clearing _worker here means Dispose will not dispose it a second time.
            this._worker.Dispose();
            this._worker = null;
        }



        /// <summary>
        /// While items remain, the loop dequeues and submits one per pass without sleeping. It
        /// checks isClose only when the queue is empty, otherwise it sleeps one second. Example:
        /// with three rows queued when the window closes, all three are submitted and then the loop
        /// breaks.
        /// </summary>
        void _worker_DoWork(object sender, DoWorkEventArgs e)
        {
            while (true)
            {
                if (queueDataInfo.Count > 0)
                {
                    SellerDeliveryModel sellerDelivery = null;
                    if (queueDataInfo.TryDequeue(out sellerDelivery))
                    {
                        SubmitSingle(sellerDelivery);
                    }
                    continue;
                }
                if (isClose)
                    break;
                System.Threading.Thread.Sleep(1000);
            }
        }

        #endregion


        /// <summary>
        /// Set true after a weight is accepted. The next input always resets it and is looked up as
        /// a code, so each CurrentData gets at most one weight between scans.
        /// </summary>
        public bool AlreadyWeighing { get; set; }

        /// <summary>
        /// In weighing mode, a numeric input is taken as the weight of CurrentData. Example: scan
        /// "P1" (GetPackage sets CurrentData), then "1.25" (weight stored, row queued,
        /// AlreadyWeighing true), then "P2" (flag reset, looked up as a package). A numeric code
        /// scanned while CurrentData is set and AlreadyWeighing is false is also treated as a
        /// weight.
        /// </summary>
        public bool ScanAndAddCode(string currentInput)
        {
            if (Config.IsWeighing)
            {
                double weightNum;
                // The weight is rejected if there is no current packet, the input does not parse,
                // a weight was just taken, or the value is 10000 or more. Any of these falls
                // through to GetPackage.
                if (CurrentData != null && CurrentData.OrderPacket != null && double.TryParse(currentInput, out weightNum) && !AlreadyWeighing && weightNum < 10000)
                {
                    CurrentData.OrderPacket.Weight = weightNum;
                    // The weight is saved through OrderBLL before the row is queued, so the
                    // background submission sees the stored weight.
                    this.OrderBLL.UpdatePackageWeight(CurrentData.OrderPacket, weightNum);
                    CurrentData.OrderPacket.Weight = weightNum;
                    queueDataInfo.Enqueue(CurrentData);
                    AlreadyWeighing = true;
                    return true;
                }
                AlreadyWeighing = false;
            }
            return GetPackage(currentInput);
        }

        /// <summary>
        /// Trims the input, rejects duplicates, looks up the packet, adds a row to Datas and makes
        /// it CurrentData. The row is queued when GetIsEnqueue allows and the row has no Message.
        /// Returns true only when a packet was found. Duplicates, misses and exceptions return
        /// false.
        /// </summary>
        public bool GetPackage(string currentInput, string weigth = null, bool isExcel = false)
        {
            if (!string.IsNullOrWhiteSpace(currentInput))
            {
                currentInput = currentInput.Trim();
                // A duplicate is an existing row whose ScanningNumber or packet TrackingNumber
                // equals the input, ignoring case. A row without an OrderPacket is compared
                // against an empty string.
                if (Datas.Contains(d => string.Compare(d.ScanningNumber, currentInput, true) == 0 || string.Compare((d.OrderPacket?.TrackingNumber ?? string.Empty), currentInput, true) == 0))
                {
                    try
                    {
                        var mess = "包裹重复！";
                        try
                        {
                            // Purging first makes the new message interrupt any speech still in
                            // progress.
                            voice.Speak("", SpeechLib.SpeechVoiceSpeakFlags.SVSFPurgeBeforeSpeak);
                            voice.Speak(mess, flag);
                        }
                        catch
                        {
                        }

                    }
                    catch (Exception ex)
                    {
                    }
                    finally
                    {
                        // The finally block shows the message box even when speech fails.
                        MessageBoxHelper.ShowMessage(Lang.RepeatTrackingNumber);
                    }
                }
                else
                {
                    try
                    {
                        SellerDeliveryModel sellerDelivery = null;
                        OrderPacketInfo packetInfo = null;
                        // With UseLocalState, the lookup is limited to packets in the PackDelivery
                        // local state. Otherwise null is passed as the state.
                        if (Config.UseLocalState)
                        {
                            packetInfo = Config.SelectScanningType == ScanningType.物流单号
                                 ? OrderBLL.FindPacketByTrackingNumber(currentInput, AliOrderLocalState.PackDelivery)
                                 : OrderBLL.FindPacketByPackageCode(currentInput, AliOrderLocalState.PackDelivery);
                        }
                        else
                        {
                            packetInfo = Config.SelectScanningType == ScanningType.物流单号
                                ? OrderBLL.FindPacketByTrackingNumber(currentInput, null)
                                : OrderBLL.FindPacketByPackageCode(currentInput, null);
                        }
                        double weightNum;
                        if (packetInfo == null)
                        {
                           // When no match is found, an input containing "LP" gets a second lookup
                           // by LP number. That result is accepted only if its Logistics
                           // ServiceName is CAINIAO_STANDARD.
                           if(currentInput.Contains("LP"))
                            {
                                var findPacket =  OrderBLL.FindPacketByLPNumber(currentInput, null);
                                if (findPacket!=null)
                                {
                                    if (findPacket.Logistics?.ServiceName == "CAINIAO_STANDARD")
                                        packetInfo = findPacket;
                                }
                            }
                        }

                        if (packetInfo == null)
                        {
                            try
                            {
                                var mess = "包裹无效！";
                                try
                                {
                                    voice.Speak("", SpeechLib.SpeechVoiceSpeakFlags.SVSFPurgeBeforeSpeak);
                                    voice.Speak(mess, flag);
                                }
                                catch
                                {
                                }
                            }
                            catch (Exception ex)
                            {
                            }
                            MessageBoxHelper.ShowMessage("未找到扫描结果，请检查扫描是否正确！");
                            // The unmatched input is still added as a row so it shows in the list.
                            Datas.AddForThread(new SellerDeliveryModel(currentInput));
                            return false;
                        }
                        sellerDelivery = new SellerDeliveryModel(packetInfo.ShipOrder, packetInfo)
                        {
                            ScanningNumber = currentInput,
                        };
                        // TryParse leaves weightNum at 0 when weigth is null or not a number, so
                        // only a positive weight is applied here and saved below. Example: "0.8"
                        // sets and saves 0.8, while null changes nothing.
                        if (double.TryParse(weigth, out weightNum))
                        {
                            if (weightNum > 0)
                                sellerDelivery.OrderPacket.Weight = weightNum;
                        }
                        this.Datas.AddForThread(sellerDelivery);

                        this.CurrentData = sellerDelivery;
                        if (weightNum > 0)
                        {
                            this.OrderBLL.UpdatePackageWeight(this.CurrentData.OrderPacket, weightNum);
                        }
                        // In weighing mode the row is not queued here. ScanAndAddCode queues it
                        // once its weight arrives.
                        if (GetIsEnqueue(isExcel) && sellerDelivery != null&&  string.IsNullOrWhiteSpace(sellerDelivery.Message))
                        {
                            queueDataInfo.Enqueue(sellerDelivery);
                        }
                        return true;
                    }
                    catch (Exception ex)
                    {
                        MessageBoxHelper.ShowMessage(ex.Message);
                       
                    }
                }
            }
          
          
            return false;
           
        }
        bool GetIsEnqueue(bool isExcel)
        {
            // Excel imports are never queued here.
            return !Config.IsWeighing//不是称重模式才加入队列
                          && !isExcel; // 不是读取excle才加入队列
        }
        public void AnewSubmit()
        {
            // Resubmits every row whose DeliveryResult is not DelivertySuccess, skipping rows
            // without an OrderPacket.
            var anewSubmits = Datas.Where(s => s.DeliveryResult != DelivertyStatus.DelivertySuccess && s.OrderPacket != null);
            DeliveryManager.Delivery(anewSubmits.ToList(), Config, true);
        }

        /// <summary>
        /// 后台提交
        /// </summary>
        /// <param name="sellerDelivery"></param>
        public void SubmitSingle(SellerDeliveryModel sellerDelivery)
        {
            // Called from the worker thread for one dequeued row, with the last argument false.
            DeliveryManager.Delivery(new List<SellerDeliveryModel>() { sellerDelivery }, Config, false);
        }

        public void Dispose()
        {
            try
            {
                if (_worker != null)
                {
                    _worker.Dispose();
                    _worker = null;
                }
            }
            catch
            { }
        }

    }


}
