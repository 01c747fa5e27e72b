/*
 * Drives the 4PX submission screen. The constructor loads the saved sender address, wraps each
 * LogisticsOrder2 in an OrderInfo, creates the row commands and selects the first open 4PX
 * account. MappingWays assigns each order a product code from its shop shipping way, and
 * SubmitSingle attaches the sender, converts the order and sends it through CreateAndPreAlertOrder
 * with the selected account's token. A successful reply writes the tracking number and a
 * LogisticsResult2 back onto the order's Source and marks the row sent, while a failed reply or
 * exception is stored in the row's Errors. Lookup lists for the view are loaded on first read and
 * cached per instance.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using JSON.GTA.API.Contract;
using JSON.GTA.Commands;
using System.ServiceModel;
using JSON.GTA.Logistics.FourPX.OrderOnlineService;
using System.Windows;
using System.IO;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Logistics.FourPX
{
    class ViewModel : INotifyPropertyChanged
    {
        public ObservableCollection<FourPXSetting> _accounts;
        public bool _checkBoxs;
        public FourPXSetting _account;
        /// <summary>
        /// Each OrderInfo constructor runs Reset and throws on a null entry in datas. Setting
        /// CheckBoxs at the end goes through its setter, so when the selected account's
        /// IsSortSubmit is true the config file is rewritten during construction.
        /// </summary>
        public ViewModel(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            LoadPickupAddress();
            this.ShopType = type;
            Source = datas;
            List<OrderInfo> infos = new List<OrderInfo>();
            foreach (var item in datas)
            {
                infos.Add(new OrderInfo(item));
            }
            Items = new ObservableCollection<OrderInfo>(infos);
            Reedit = new RelayCommand<OrderInfo>(ReeditExecuted);
            CancelEdit = new RelayCommand<OrderInfo>(CancelEditExecuted);
            Remove = new RelayCommand<OrderInfo>(RemoveExecuted);
            SetDefault = new RelayCommand<OrderInfo>(SetDefaultExecuted);
            Reset = new RelayCommand<OrderInfo>(ResetExecuted);

            Helper.Verification();

            this.Accounts = Helper.GetAccounts();
          
            if (this.Accounts != null && this.Accounts.Count != 0)
            {
                // Account stays null when there are no accounts or none is open, and CheckBoxs
                // then keeps false.
                this.Account = Accounts.FirstOrDefault(t => t.IsOpen);
            }

            if ( Account!= null)
            {
                CheckBoxs = Account.IsSortSubmit;
            }
            
        }
        public Dictionary<string, string> HasBatterys
        {
            get
            {
                return OrderInfo.HasBatterys;
            }
        }
        public Dictionary<string, string> OrderNoTypes
        {
            get
            {
                return OrderInfo.OrderNoTypes;
            }
        }
        
        /// <summary>
        /// Setting a new value rewrites the 4PX config file with three lines per account: token,
        /// sort-submit flag and open flag. Accounts are re-read from Helper.GetAccounts, and the
        /// entry whose Token equals the selected Account's gets the new flag. For example, accounts
        /// A (sort false, open true) and B (sort false, open false) with B selected and the value
        /// set to true give A, false, true, B, true, false. The setter reads Account.Token, so an
        /// account must be selected.
        /// </summary>
        public bool CheckBoxs
        {
            get
            {
                return _checkBoxs;
            }
            set
            {
                if (_checkBoxs != value)
                {
                    _checkBoxs = value;
                    OnPropertyChanged("CheckBoxs");

                    ObservableCollection<FourPXSetting> _FourPXSettings = Helper.GetAccounts();

                    List<string> list = new List<string>();
                    
                    foreach (FourPXSetting FourPX in _FourPXSettings)
                    {
                        if (FourPX.Token == this.Account.Token)
                        {
                            list.Add(FourPX.Token);
                            list.Add(CheckBoxs ? "true" : "false");
                            list.Add(FourPX.IsOpen ? "true" : "false");
                            continue;
                        }
                        else
                        {
                            list.Add(FourPX.Token);
                            list.Add(FourPX.IsSortSubmit ? "true" : "false");
                            list.Add(FourPX.IsOpen ? "true" : "false");
                            continue;
                        }
                    }
                    File.WriteAllLines(Helper.GetConfigPath(LogisticsCompany.FourPX), list);
                }
            }
        }
        public ObservableCollection<FourPXSetting> Accounts
        {
            get { return _accounts; }
            set
            {
                if (_accounts != value)
                {
                    _accounts = value;
                    OnPropertyChanged("Accounts");
                }
            }
        }
        public FourPXSetting Account
        {
            get
            {
                return _account;
            }
            set
            {
                if (_account != value)
                {
                    _account = value;
                    OnPropertyChanged("Account");
                }
            }
        }
        public SendAddressInfo Sender { get; private set; }
        /// <summary>
        /// The sender file sits under AppUtility.DataPath, and loading and saving both use this
        /// path.
        /// </summary>
        public string GetSendFileName()
        {
            return Path.Combine(AppUtility.DataPath, "FouPXSendAddress.xml");
        }
        /// <summary>
        /// Any failure to read or parse the file, including a missing file, yields a blank
        /// SendAddressInfo instead of an exception.
        /// </summary>
        public void LoadPickupAddress()
        {
            try
            {
                this.Sender = Utilities.SerializeHelper.Deserialize<SendAddressInfo>(GetSendFileName(), Utilities.SerializeType.XML);
            }
            catch
            {
                this.Sender = new SendAddressInfo();
            }
        }
        /// <summary>
        /// Writes Sender back as XML to the same path LoadPickupAddress reads.
        /// </summary>
        public void SavePickupAddress()
        {
            Utilities.SerializeHelper.Serialize(this.Sender, GetSendFileName(), Utilities.SerializeType.XML);
        }
        public RelayCommand<OrderInfo> Reset { get; private set; }
        /// <summary>
        /// A confirmed reset discards the row's edits by re-running OrderInfo.Reset.
        /// </summary>
        protected void ResetExecuted(OrderInfo info)
        {
            if (MessageBoxHelper.Confirm(Confirms.ResetCurrentItem))
            {
                info.Reset();
            }
        }
        public RelayCommand<OrderInfo> SetDefault { get; private set; }
        /// <summary>
        /// After confirmation, hands the row to Helper.SaveDefault.
        /// </summary>
        protected void SetDefaultExecuted(OrderInfo info)
        {
            if (MessageBoxHelper.Confirm(lang.SetDefaultMessage))
            {
                Helper.SaveDefault(info);
            }
        }
        public List<OrderInfo> SucceedItems { set; get; }
        public ObservableCollection<OrderInfo> Items { private set; get; }
        public ShopType ShopType { private set; get; }
        public ReadOnlyCollection<LogisticsOrder2> Source { private set; get; }
        public ReadOnlyCollection<FourPXChannel> Channels { private set; get; }

        /// <summary>
        /// Collects the distinct shop shipping ways and the channel names, asks
        /// LogisticsHelper.Mapping to pair them, then looks up each order's shipping way in the
        /// result and takes the ProductCode of the first channel with the mapped name. A null
        /// result leaves all product codes unchanged, and First throws if a mapped name matches no
        /// channel.
        /// </summary>
        public void MappingWays()
        {
            var result = new LogisticsHelper().Mapping(ShopType, LogisticsCompany.FourPX,
                Source.Select(s => s.OldLogistics.ShippingWay).Distinct().ToArray(),
                LogisticsItems.Select(c => c.CnName).ToArray(),true);
            if (result != null)
            {
                foreach (var order in Items)
                {
                    order.ProductCode = LogisticsItems.First(p => p.CnName ==
                        result[order.Source.OldLogistics.ShippingWay]).ProductCode;
                }
            }
        }

        bool _isRunning;
        public bool IsRunning
        {
            get { return _isRunning; }
            set
            {
                if (_isRunning != value)
                {
                    _isRunning = value;
                    OnPropertyChanged("IsRunning");
                }
            }
        }

        /// <summary>
        /// Returns false without sending when Helper.Verification fails. Sender is attached right
        /// before conversion so the request carries the current pickup address.
        /// </summary>
        public bool SubmitSingle(OrderInfo order)
        {
            bool VeFlag = Helper.Verification();
            if (VeFlag)
            {
                order.sendAddress = this.Sender;
                var orderRequest = Helper.ConvertToOrderRequest(order);
                return CreateAndPreAlertOrder(order, orderRequest);
            }

            return false;
        }
        /// <summary>
        /// Sends a one-element batch and reads the first reply. It returns true only when that
        /// reply exists and its ack is not exactly "Failure".
        /// </summary>
        public bool CreateAndPreAlertOrder(OrderInfo orders, createAndPreAlertOrderRequest order)
        {
            try
            {
                var response = OrderOnline.EnsureInstance(Account.Token).CreateAndPreAlertOrderServiceNew(
                    new createAndPreAlertOrderRequest[] { order })[0];
                if (response != null)
                {
                    if (response.ack != "Failure")
                    {
                        orders.IsSuccess = true;
                        orders.Errors = null;
                        orders.TrackingNumber = response.trackingNumber;
                        // For the "4pxNo" type the tracking number becomes the 4PX order number;
                        // otherwise the service tracking number stays.
                        var osno = orders.OrderNoType;
                        if (osno.Value == "4pxNo")
                        {
                            orders.TrackingNumber = response.fpxOrderNo;
                        }

                        // The declared total is the sum of unit price times pieces, e.g. 3.5 × 2
                        // plus 10 × 1 gives 17.
                        double total = 0.0;

                        foreach (var p in orders.DeclareInvoices)
                        {
                            total += p.UnitPrice * p.DeclarePieces;
                        }

                        // The channel name is found by product code. The raw service tracking
                        // number is passed separately, and the label is the name followed by the
                        // code in parentheses.
                        orders.Source.NewLogistics = new LogisticsResult2(orders.TrackingNumber,
                                       LogisticsItems.First(l => l.ProductCode == orders.ProductCode).CnName, (double)total,
                                       null, response.trackingNumber, null, LogisticsItems.First(l => l.ProductCode == orders.ProductCode).CnName + "(" + orders.ProductCode + ")", null);
                        orders.IsPublishSuccess = true;
                        orders.IsReEdit = false;
                        // HadSend turns off validation in OrderInfo's indexer for this row.
                        orders.HadSend = true;

                        return true;
                    }
                    else
                    {
                        // Only the first error the service returns is kept.
                        orders.IsSuccess = false;
                        orders.Errors = new ErrorInfo[] { 
                        new ErrorInfo(){ Code = response.errors[0].code, CnMessage = response.errors[0].cnMessage}
                    };
                    }
                }              
            }
            catch (Exception ex)
            {
                // Exceptions are not rethrown; the message is copied into both the English and the
                // Chinese text.
                orders.Errors = new ErrorInfo[1];
                orders.Errors[0] = new ErrorInfo();
                orders.IsSuccess = false;
                orders.Errors[0].EnMessage = ex.Message;
                orders.Errors[0].CnMessage = ex.Message;
            }
            // Reached on a failed reply, on an exception or on a null reply; a null reply leaves
            // Errors unchanged.
            return false;
        }
        public OrderInfo CreateOrder(OrderInfo order)
        {
            return null;
        }
        
        private bool FromAck(string ackValue)
        {
            if (string.Compare(ackValue, "Success", true) == 0)
            {
                return true;
            }
            return false;
        }

        public RelayCommand<OrderInfo> Reedit { get; private set; }
        protected void ReeditExecuted(OrderInfo info)
        {
            info.IsReEdit = true;
        }
        public RelayCommand<OrderInfo> CancelEdit { get; private set; }
        protected void CancelEditExecuted(OrderInfo info)
        {
            info.IsReEdit = false;
        }
        public RelayCommand<OrderInfo> Remove { get; private set; }
        /// <summary>
        /// Removes the row from Items only; Source still holds the order.
        /// </summary>
        protected void RemoveExecuted(OrderInfo info)
        {
            if (MessageBoxHelper.Confirm(lang.ConfirmRemoveMessage))
            {
                this.Items.Remove(info);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public FourPXLogistics Logistics { get; private set; }
        IEnumerable<CountryInfo> _countries;
        /// <summary>
        /// Fetched from Helper once and cached for the view model's lifetime.
        /// </summary>
        public IEnumerable<CountryInfo> Countries
        {
            get
            {
                if (_countries == null)
                {
                    _countries = Helper.GetCountries();
                }
                return _countries;
            }
        }
        

        IEnumerable<KeyValuePair<string, char>> _bounceItems;
        /// <summary>
        /// Options for ReturnSign; the 'N' entry matches the default that OrderInfo.Reset applies.
        /// </summary>
        public IEnumerable<KeyValuePair<string, char>> BounceItems
        {
            get
            {
                if (_bounceItems == null)
                {
                    _bounceItems = new[]{
                        new KeyValuePair<string, char>(lang.NeedTitle, 'Y'),
                        new KeyValuePair<string, char>(lang.NoNeedTitle , 'N')
                    };
                }
                return _bounceItems;
            }
        }
        IEnumerable<FourPXChannel> _logisticsItems;
        /// <summary>
        /// Supplies the name-to-code lookups used by MappingWays and CreateAndPreAlertOrder, and is
        /// cached after the first read.
        /// </summary>
        public IEnumerable<FourPXChannel> LogisticsItems
        {
            get
            {
                if (_logisticsItems == null)
                {
                    _logisticsItems = Helper.GetProducts();
                }
                return _logisticsItems;
            }
        }
        IEnumerable<KeyValuePair<string, string>> _insurItems;
        /// <summary>
        /// The first entry has an empty code, which OrderInfo treats as no insurance; the rest keep
        /// Helper's order, so three insurance types give four entries.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> InsurItems
        {
            get
            {
                if (_insurItems == null)
                {
                    var items = Helper.GetInsurTypes();
                    var keys = new KeyValuePair<string, string>[items.Count + 1];
                    keys[0] = new KeyValuePair<string, string>(lang.NoNeedTitle, string.Empty);
                    for (int i = 0; i < items.Count; i++)
                    {
                        keys[i + 1] = new KeyValuePair<string, string>(items[i].CnName, items[i].InsureCode);
                    }
                    _insurItems = keys;
                }
                return _insurItems;
            }
        }

        IEnumerable<UnitInfo> _unitItems;
        public IEnumerable<UnitInfo> UnitItems
        {
            get
            {
                if (_unitItems == null)
                {
                    _unitItems = Helper.GetUnits();
                }
                return _unitItems;
            }
        }
        DeclareType[] _declareTypes;
        /// <summary>
        /// Every DeclareType value, computed once from the enum and then reused.
        /// </summary>
        public DeclareType[] DeclareTypes
        {
            get
            {
                if (_declareTypes == null)
                {
                    _declareTypes = Enum.GetValues(typeof(DeclareType)).Cast<DeclareType>().ToArray();
                }
                return _declareTypes;
            }
        }
    }
}
