/*
 * Records scanned packets by their tracking numbers. Each number entered in the TextBox is matched
 * against the packets of the AliOrder collection given to the window. An unrecorded match is added
 * to RecordDatas, together with the person whose ChannelData holds the packet's preferred channel.
 * Add also appends the packet's products to Products, shows the packet in OrderData, and displays
 * and speaks a result message. Person data reaches lanShouPeoples through CallbackMethod, and the
 * history button opens Historyxaml over the same RecordDatas list.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using LiveCharts;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// ScanningPicking.xaml 的交互逻辑
    /// </summary>
    public partial class ScanningPicking : BaseWindow
    {
        ScanningPickingViewModels ViewModels;
        public ScanningPicking(ObservableCollection<AliOrder> datas)
        {
            InitializeComponent();
            this.DataContext = this.ViewModels = new ScanningPickingViewModels(datas);
        }
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                // Tab and Return both submit the current text; e.Handled is left false, so the key
                // still reaches the TextBox and Tab still moves focus.
                case Key.Tab:
                case Key.Return:
                    // The text is copied into SecrhText first because Add reads only that
                    // property.
                    this.ViewModels.SecrhText = (sender as TextBox).Text;
                    ViewModels.Add();
                    break;
                default:
                    break;
            }
        }
        private void SelectRecord_Click(object sender, RoutedEventArgs e)
        {
            // Historyxaml receives the live RecordDatas list, so it shows every scan recorded so
            // far in this window.
            Historyxaml historyxaml = new Historyxaml(this.ViewModels.RecordDatas);
            historyxaml.ShowDialog();
        }
    }
    public partial class ScanningPickingViewModels : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _propertyChanged += value;
            }
            remove
            {

                _propertyChanged -= value;
            }
        }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
        OrderPacketInfo _orderData;
        public OrderPacketInfo OrderData
        {
            get { return _orderData; }
            set
            {
                if (_orderData != value)
                {
                    _orderData = value;
                    OnPropertyChanged("OrderData");
                }
            }
        }
        string _PeopleDisplayName;
        public string PeopleDisplayName
        {
            get { return _PeopleDisplayName; }
            set
            {
                if (_PeopleDisplayName != value)
                {
                    _PeopleDisplayName = value;
                    OnPropertyChanged("PeopleDisplayName");
                }
            }
        }
        LanShouPeople _people;
        public LanShouPeople People
        {
            get { return _people; }
            set
            {
                if (_people != value)
                {
                    _people = value;
                    OnPropertyChanged("People");
                }
            }
        }
        List<Record> _recordDatas;
        public List<Record> RecordDatas
        {
            get { return _recordDatas; }
            set
            {
                if (_recordDatas != value)
                {
                    _recordDatas = value;
                    OnPropertyChanged("RecordDatas");
                }
            }
        }
        string _secrhText;
        public string SecrhText
        {
            get { return _secrhText; }
            set
            {
                if (_secrhText != value)
                {
                    _secrhText = value;
                    OnPropertyChanged("SecrhText");
                }
            }
        }
        string _waitMessage;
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
        bool _isWaiting;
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
        ObservableCollection<PacketOrderProduct> _products;
        public ObservableCollection<PacketOrderProduct> Products
        {
            get { return _products; }
            set
            {
                if (_products != value)
                {
                    _products = value;
                    OnPropertyChanged("Products");
                }
            }
        }
        /// <summary>
        /// Add reads these three: Datas for the tracking-number search, logisticsBLL for the
        /// channel entry and lanShouPeoples for the person holding that channel.
        /// </summary>
        ObservableCollection<JSON.GTA.Ali.Entity.AliOrder> Datas;
        JSON.GTA.LogisticsNew.BLL.LogisticsBLL logisticsBLL;
        LanShouPeople[] lanShouPeoples;
        private void CallbackMethod(JSON.GTA.Utilities.ThreadProxyCallbackResult obj)
        {
            WaitMessage = "";
            IsWaiting = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            else
            {
                // The result replaces lanShouPeoples, the array Add searches for a channel's
                // person; on error the previous array is kept.
                lanShouPeoples = obj.Result as LanShouPeople[];
            }
        }
        public void Add()
        {
            // Blank or whitespace input does nothing at all, not even a message or sound.
            if (!string.IsNullOrWhiteSpace(SecrhText))
            {
                // The message starts as the failure text and is replaced only when a matching
                // packet is found.
                string vioce = "扫描失败";

                // The first order owning a packet with exactly this tracking number is used, and
                // the packet is fetched again from that order. For example, a number found in the
                // second packet of order B records only that packet.
                var q = Datas.FirstOrDefault(o => o.OrderPacketInfoList.FirstOrDefault(i => i.TrackingNumber == SecrhText) != null);
                if (q != null)
                {
                    var packetInfo = q.OrderPacketInfoList.FirstOrDefault(p => p.TrackingNumber == SecrhText);
                    // A packet already in RecordDatas, compared with ==, is not recorded twice; a
                    // second scan of the same number only changes the message.
                    var record = this.RecordDatas.FirstOrDefault(o => o.OrderPacketInfo == packetInfo);
                    if (record == null)
                    {
                        if (packetInfo.PreferredChannelId > 0)//如果有揽收物流
                        {
                            var context = this.logisticsBLL.LogisticsDatas.FirstOrDefault(o => o.SeqId == packetInfo.PreferredChannelId);
                            // The first person whose ChannelData contains the channel's SeqId is
                            // chosen; with a person holding [4, 5] and a packet whose preferred
                            // channel is 5, that person is chosen and their Voice becomes the
                            // spoken text.
                            People = this.lanShouPeoples.FirstOrDefault(o => o.ChannelData.Contains(context.SeqId));

                            if (People == null)
                            {
                                // With no matching person the same text is both displayed and
                                // spoken, and the record is still added.
                                vioce = PeopleDisplayName = "无揽收人";
                            }
                            else
                            {
                                PeopleDisplayName = People.Name;
                                vioce = People.Voice;
                            }
                            this.RecordDatas.Add(new Record(People, packetInfo, context));
                        }
                        else//没有揽收物流
                        {
                            vioce = PeopleDisplayName = "无揽收人";
                            this.RecordDatas.Add(new Record(null, packetInfo, null));
                        }

                        // Products are appended, not replaced, so the list accumulates items
                        // across every newly recorded packet.
                        foreach (var item in packetInfo.PacketOrderProductList)
                        {
                            _products.Add(item);
                        }
                        OrderData = packetInfo;
                    }
                    else
                    {
                        vioce = "该包裹已扫描";
                    }

                }

                try
                {
                    // The message is shown before speaking, and any failure while showing or
                    // speaking is swallowed, so a scan already recorded stays in place.
                    MessageBoxHelper.ShowMessage(vioce);
                    SpeechLib.SpeechVoiceSpeakFlags SpFlags = SpeechLib.SpeechVoiceSpeakFlags.SVSFDefault;
                    // The voice object is created from a COM class id and cast to SpVoice; the
                    // first installed voice is used and the text is spoken with default flags.
                    SpeechLib.ISpeechVoice v = (SpeechLib.SpVoice)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("96749377-3391-11D2-9EE3-00C04F797396")));
                    v.Voice = v.GetVoices(string.Empty, string.Empty).Item(0);
                    v.Speak(vioce, SpFlags);
                }
                catch
                { }
            }
        }
    }
}
