/*
 * Lets the user choose pickup, sender and refund warehouse addresses in a dialog. The nested
 * ViewModels either applies a given WarehouseAddressInfo or fetches one on a background thread
 * through the order BLL's GetSellerAddresses. It then splits that info into three Address values
 * with the BLL's GetNewsAddressInfo. Through IDataErrorInfo, the view model checks each address
 * against the isPickUp and isRefund flags. Ok_Click goes ahead only when Error is empty: it copies
 * the three addresses to the window's public properties, writes them as JSON to a file named by
 * the BLL, and sets DialogResult to true.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Entity.Warehouse;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// WarehouseAddress.xaml 的交互逻辑
    /// </summary>
    public partial class WarehouseAddress : BaseWindow
    {
        /// <summary>
        /// This is also the DataContext. The Refresh and Ok handlers read it directly.
        /// </summary>
        ViewModels _viewModels;

        public WarehouseAddress(bool isPickUp, bool isRefund, OnlineShop currentshop, WarehouseAddressInfo addressInfo = null)
        {
            InitializeComponent();
            this.DataContext = _viewModels = new ViewModels(isPickUp, isRefund, currentshop, this, addressInfo);
            // The pickup and refund selectors are disabled when that address is not required,
            // matching the view model's validation.
            if (!isPickUp)
                this.cbmPickup.IsEnabled = false;
            if (!isRefund)
                this.cbmRefund.IsEnabled = false;
        }
        /// <summary>
        /// Same as the constructor above, but hands an MSOrderBLL to the view model instead of an
        /// OnlineShop.
        /// </summary>
        public WarehouseAddress(bool isPickUp, bool isRefund, MSOrderBLL msOrderBLL, WarehouseAddressInfo addressInfo = null)
        {
            InitializeComponent();
            this.DataContext = _viewModels = new ViewModels(isPickUp, isRefund, msOrderBLL, this, addressInfo);
            if (!isPickUp)
                this.cbmPickup.IsEnabled = false;
            if (!isRefund)
                this.cbmRefund.IsEnabled = false;
        }

        private class ViewModels : INotifyPropertyChanged, IDataErrorInfo
        {
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;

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

            private readonly OnlineShop _currentshop;

            /// <summary>
            /// Used for the address fetch, for splitting addresses in GetNewsAddressInfo, and for
            /// the output file name in Ok_Click.
            /// </summary>
            public Order _orderBLL { get; set; }
            public MSOrderBLL _msOrderBLL { get; set; }
            private bool _isPickup { get; set; }
            private bool _isRefund { get; set; }
            private Window _owner { get; set; }
            public ViewModels(bool isPickUp, bool isRefund, OnlineShop currentshop, Window owner, WarehouseAddressInfo addressInfo = null)
            {
                this._currentshop = currentshop;
                // The BLL comes from AppContext.CurrentShop. The currentshop argument is only
                // stored in _currentshop.
                this._orderBLL = Order.EnsureInstance(AppContext.CurrentShop);

                this._isPickup = isPickUp;
                this._isRefund = isRefund;
                this._owner = owner;
                // With no addressInfo, RefreshSellerAddresses starts a background fetch and
                // DefaultCallBack later clears IsWaiting. Otherwise the given info is applied at
                // once and the wait flag is cleared here.
                this.IsWaiting = true;
                if (addressInfo == null)
                    this.RefreshSellerAddresses();
                else
                {
                    GetNewsAddressInfo(addressInfo);
                    this.IsWaiting = false;
                }
            }
            public ViewModels(bool isPickUp, bool isRefund, MSOrderBLL msOrderBLL, Window owner, WarehouseAddressInfo addressInfo = null)
            {
                this._msOrderBLL = msOrderBLL;
                this._isPickup = isPickUp;
                this._isRefund = isRefund;
                this._owner = owner;
                this.IsWaiting = true;
                if (addressInfo == null)
                    this.RefreshSellerAddresses();
                else
                {
                    GetNewsAddressInfo(addressInfo);
                    this.IsWaiting = false;
                }
            }

            /// <summary>
            /// Receives the result of GetSellerAddresses. It clears the wait state and sets an
            /// empty WarehouseAddressInfo first, so every error path leaves an empty object rather
            /// than earlier data.
            /// </summary>
            void DefaultCallBack(ThreadProxyCallbackResult result)
            {
                this.IsWaiting = false;
                this.WaitMessage = string.Empty;
                this.WarehouseAddress = new WarehouseAddressInfo();
                if (result != null)
                {
                    if (result.HasError)
                    {
                        MessageBoxHelper.ShowMessage(result.Error.Message);
                        return;
                    }
                    else
                    {
                        this.WarehouseAddress = result.Result as WarehouseAddressInfo;
                        if (this.WarehouseAddress != null && !string.IsNullOrWhiteSpace(this.WarehouseAddress.Error))
                        {
                            // IndexOf must be greater than 0, so a match at the very start of
                            // Error does not count. If the user declines, the Error text is shown
                            // instead.
                            if (this.WarehouseAddress.Error.IndexOf("-18") > 0 && MessageBoxHelper.ConfirmYesNo("没有获取到地址信息,是否转到速卖通后台添加地址信息？<font color='red'>(中文为揽收地址,英文为发件地址)</font>", this._owner))
                            {
                                WebUtility.OpenUrl("http://ilogistics.aliexpress.com/address/addressList.htm");
                                return;
                            }
                            MessageBoxHelper.ShowMessage(this.WarehouseAddress.Error);
                            return;
                        }
                        this.GetNewsAddressInfo(this.WarehouseAddress);
                    }
                }
            }

            /// <summary>
            /// A null argument keeps the current WarehouseAddress. The BLL then assigns all three
            /// addresses through ref, replacing the defaults the WarehouseAddress setter picked,
            /// possibly with null.
            /// </summary>
            private void GetNewsAddressInfo(WarehouseAddressInfo addressInfo)
            {
                if (addressInfo != null)
                {
                    this.WarehouseAddress = addressInfo;
                }
                Address pickUpAddress = null; Address senderAddress = null; Address refundAddress = null;
                this._orderBLL.GetNewsAddressInfo(WarehouseAddress, ref pickUpAddress, ref senderAddress, ref refundAddress);
                this.PickUpAddress = pickUpAddress;
                this.SenderAddress = senderAddress;
                this.RefundAddress = refundAddress;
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
            WarehouseAddressInfo _warehouseAddress;
            public WarehouseAddressInfo WarehouseAddress
            {
                get { return this._warehouseAddress; }
                set
                {
                    if (this._warehouseAddress != value)
                    {
                        this._warehouseAddress = value;
                        this.OnPropertyChanged("WarehouseAddress");
                        // The first sender and pickup entries marked IsDefault are pre-selected,
                        // or null if none is marked. RefundAddress is left unchanged here.
                        if (value != null)
                        {
                            if (value.SenderAddreaa != null)
                                this.SenderAddress = value.SenderAddreaa.FirstOrDefault(s => s.IsDefault);
                            if (value.PickUpAddress != null)
                                this.PickUpAddress = value.PickUpAddress.FirstOrDefault(s => s.IsDefault);
                        }
                    }
                }
            }
            Address _pickUpAddress;
            public Address PickUpAddress
            {
                get { return this._pickUpAddress; }
                set
                {
                    if (this._pickUpAddress != value)
                    {
                        this._pickUpAddress = value;
                        this.OnPropertyChanged("PickUpAddress");
                    }
                }
            }
            Address _senderAddress;
            public Address SenderAddress
            {
                get { return this._senderAddress; }
                set
                {
                    if (this._senderAddress != value)
                    {
                        this._senderAddress = value;
                        this.OnPropertyChanged("SenderAddress");

                    }
                }
            }
            Address _refundAddress;
            public Address RefundAddress
            {
                get { return this._refundAddress; }
                set
                {
                    if (this._refundAddress != value)
                    {
                        this._refundAddress = value;
                        this.OnPropertyChanged("RefundAddress");
                    }
                }
            }
            public void RefreshSellerAddresses()
            {
                this.IsWaiting = true;
                this.WaitMessage = "正在获取线上地址信息...";
                // _isPickup and _isRefund are passed to GetSellerAddresses on a background thread,
                // and the result goes to DefaultCallBack.
                ThreadProxy.Execute<bool, bool, WarehouseAddressInfo>(_orderBLL.GetSellerAddresses, _isPickup, _isRefund, DefaultCallBack);
            }


            /// <summary>
            /// Joins the non-empty indexer messages for the three addresses with newlines. An empty
            /// result means all checks pass, which is what Ok_Click tests.
            /// </summary>
            public string Error
            {
                get
                {
                    var errors = new string[] { this["SenderAddress"], this["PickUpAddress"], this["RefundAddress"], };
                    return string.Join(Environment.NewLine, errors.Where(e => !string.IsNullOrWhiteSpace(e)));
                }
            }

            /// <summary>
            /// A sender address is always required. Pickup and refund addresses are required only
            /// when their flags are set. Any chosen address with IsNeedToUpdate fails. Unknown
            /// column names return an empty string.
            /// </summary>
            public string this[string columnName]
            {
                get
                {
                    switch (columnName)
                    {
                        case "SenderAddress":

                            if (SenderAddress == null)
                                return "请选择发件人地址信息！";
                            if (SenderAddress.IsNeedToUpdate)
                                return "请至后台地址管理升级收件地址信息！";
                            break;
                        case "PickUpAddress":

                            if (_isPickup && PickUpAddress == null)
                                return "请选择揽收地址信息！";
                            if (PickUpAddress != null && PickUpAddress.IsNeedToUpdate)
                                return "请至后台地址管理升级揽收地址信息！";
                            break;
                        case "RefundAddress":

                            if (_isRefund && RefundAddress == null)
                                return "请选择退货地址信息！";

                            if (RefundAddress != null && RefundAddress.IsNeedToUpdate)
                                return "请至后台地址管理升级退货地址信息！";
                            break;
                        default:
                            break;
                    }

                    return string.Empty;
                }
            }
        }
        private void Open_Click(object sender, RoutedEventArgs e)
        {
            WebUtility.OpenUrl("http://ilogistics.aliexpress.com/address/addressList.htm");
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            this._viewModels.RefreshSellerAddresses();
        }

        /// <summary>
        /// Set only by Ok_Click, so the caller reads them after the dialog returns true.
        /// </summary>
        public Address PickUpAddress { get; private set; }
        public Address SenderAddress { get; private set; }
        public Address RefundAddress { get; private set; }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(this._viewModels.Error))
            {
                this.PickUpAddress = this._viewModels.PickUpAddress;
                this.SenderAddress = this._viewModels.SenderAddress;
                this.RefundAddress = this._viewModels.RefundAddress;

                // Keyed by the three property names. Pickup and refund entries can be null when
                // not required. If the sender is null, the pickup address is stored in its place.
                Dictionary<string, Address> address = new Dictionary<string, Address>();

                address.Add("PickUpAddress", this.PickUpAddress);
                if (this.SenderAddress != null)
                {
                    address.Add("SenderAddress", this.SenderAddress);
                }
                else
                {
                    address.Add("SenderAddress", this._viewModels.PickUpAddress);
                }
                address.Add("RefundAddress", this.RefundAddress);
                // Written before DialogResult is set, so the file already exists when the dialog
                // reports success.
                JSON.GTA.Utilities.SerializeHelper.Serialize(address, this._viewModels._orderBLL.GetAddressFileName(), SerializeType.JSON);

                // Setting DialogResult closes the modal window and makes ShowDialog return true.
                this.DialogResult = true;
            }
            else
                MessageBoxHelper.ShowMessage(this._viewModels.Error);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes the dialog without writing the address file or setting the address
            // properties.
            this.DialogResult = false;
        }
    }
}
