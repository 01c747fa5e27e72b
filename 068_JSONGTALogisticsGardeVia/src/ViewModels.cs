/*
 * Holds the state for a dialog that sends orders to a shipping web service. The constructor wraps
 * each LogisticsOrder2 in a GardeViaOrder and hooks the owner's Loaded event. When the window
 * loads, the available shipping products are fetched through ThreadProxy, stored in Channels, and
 * each order's old shipping way is mapped onto one of them as its Servercode. Submit builds an
 * OrderRequest from the sender Address and the order, calls ShipService, and on success writes a
 * new LogisticsResult2 back onto the source order. GetAddress is expected to have run before any
 * submit, because submit reads Address fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using System.Collections.ObjectModel;

using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Logistics.GardeVia.Service;
namespace JSON.GTA.Logistics.GardeVia
{
    /// <summary>
    /// Raises PropertyChanged only for IsWaiting, WaitMessage and Channels; Orders, Address, Ctypes
    /// and Electrles raise no notification when they change.
    /// </summary>
    public class ViewModels : INotifyPropertyChanged
    {
        CreateOrder _owner;
        public delegate MyTypes[] MyDel();
        
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        private bool _isWaiting;
        private string _waitMessage;

        /// <summary>
        /// Kept after construction so MappingWays can read each original order's
        /// OldLogistics.ShippingWay.
        /// </summary>
        private ReadOnlyCollection<LogisticsOrder2> Source { get; set; }
        private ShopType ShopType { get; set; }

        private ReadOnlyCollection<string> _channels;
        private List<MyTypes> ctypes;
        private List<MyTypes> electrles;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers, the event is skipped instead of being invoked on null.
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                // Setting the same value again raises no notification.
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
        public ObservableCollection<GardeViaOrder> Orders { get; set; }

        public ViewModels(CreateOrder createOrder, ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            this._owner = createOrder;
            Source = datas;
            this.ShopType = type;
            {
                List<GardeViaOrder> temp = new List<GardeViaOrder>();
                foreach (LogisticsOrder2 data in datas)
                {
                    temp.Add(new GardeViaOrder(data));
                }
                this.Orders = new ObservableCollection<GardeViaOrder>(temp);
            }

            // The service call waits until the owner window has loaded, so the callback can set
            // DialogResult or check IsOpen on a shown window.
            _owner.Loaded += new RoutedEventHandler(owner_Loaded);
        }

        private void owner_Loaded(object sender, RoutedEventArgs e)
        {
            // GetLogisticsWays is passed as the work and GetLogisticsWayCallback as the completion
            // handler, which reads HasError, Error and Result from ThreadProxyCallbackResult.
            ThreadProxy.Execute<string[]>(this.GetLogisticsWays,
                this.GetLogisticsWayCallback, null);


        }

        /// <summary>
        /// 获取物流公司支持的运输方式
        /// </summary>
        private string[] GetLogisticsWays()
        {
            // The finally block clears IsWaiting and WaitMessage whether the call returns or
            // throws.
            IsWaiting = true;
            WaitMessage = Lang.LoadingShippingWays;
            try
            {
                OrderServiceClient os = Helper.Create();
                ProductNameResponse pnr = os.GetProductService();

                return pnr.ProductList;
            }
            catch
            {
                // Any failure is replaced by NotFoundServiceException, and the original exception
                // is dropped.
                throw new NotFoundServiceException();
            }
            finally
            {
                IsWaiting = false;
                WaitMessage = string.Empty;
            }

        }

        /// <summary>
        /// 匹配物流公司备选装运方式之后的回调函数
        /// </summary>
        public void GetLogisticsWayCallback(ThreadProxyCallbackResult obj)
        {
            if (obj.HasError)
            {
                MessageBoxHelper.ShowDialogMessage(obj.Error.Message, null);
                // If the window is no longer open, nothing more happens after the message is
                // shown.
                if (_owner.IsOpen())
                {
                    _owner.DialogResult = false;
                    return;
                }
            }
            else
            {
                string[] ways = (string[])obj.Result;
                // A null or empty product list closes the dialog with false, because there is
                // nothing to map orders to.
                if (ways == null || ways.Length < 1)
                {
                    _owner.DialogResult = false;
                    return;
                }
                else
                {
                    // Channels must be set before MappingWays, which reads it for both the
                    // candidate list and the lookup.
                    Channels = new ReadOnlyCollection<string>(ways);
                    MappingWays();
                }
            }
        }

        /// <summary>
        /// 运输方式匹配
        /// </summary>
        public void MappingWays()
        {
            // Distinct shipping ways from all source orders are mapped to channel names for
            // LogisticsCompany.BSDEXPRESS, giving a dictionary keyed by the old way.
            Dictionary<string, string> mapResult = new LogisticsHelper().Mapping(ShopType, LogisticsCompany.BSDEXPRESS, Source.Select(s => s.OldLogistics.ShippingWay
                ).Distinct().ToArray(),
                Channels.Select(c => c).ToArray(), true);

            if (mapResult != null)
            {
                foreach (var order in Orders)
                {
                    // Example: mapResult["ePacket"] = "XYZ" and Channels containing "XYZ" sets
                    // Servercode to "XYZ". An order whose way is missing from mapResult throws
                    // KeyNotFoundException, and a mapped name absent from Channels throws
                    // InvalidOperationException from First.
                    order.Servercode = Channels.First(
                        p => p == mapResult[order.Source.OldLogistics.ShippingWay]);
                }
            }

        }

        public ReadOnlyCollection<string> Channels
        {
            get { return _channels; }
            set
            {
                // The comparison is by reference, so a new collection with identical contents
                // still raises the notification.
                if (!object.ReferenceEquals(_channels, value))
                {
                    _channels = value;
                    OnPropertyChanged("Channels");
                }
            }
        }
        /// <summary>
        /// This is filled once from GardeViaOrder.Ctypes and then cached. Later changes to the static
        /// list are seen only if it is the same list instance.
        /// </summary>
        public List<MyTypes> Ctypes
        {
            get
            {
                if (ctypes == null)
                {
                    ctypes = GardeViaOrder.Ctypes;
                }

                return ctypes;
            }
        }

        public List<MyTypes> Electrles
        {
            get
            {

                // Same lazy caching as Ctypes, keeping the reference from GardeViaOrder.Electrles.
                if (electrles == null)
                {
                    electrles = GardeViaOrder.Electrles;
                }

                return electrles;
            }
        }


        public SendAddressInfo Address { get; private set; }

        public void GetAddress()
        {
            // Looks up the default sender address of the current shop.
            JSON.GTA.Entity.Addresser add = JSON.GTA.BLL.AddresserBLL.EnsureInstance().GetShopDefaultAddress(JSON.GTA.AppContext.CurrentShop);

            // Address is always replaced, so when no default exists, every sender field is left
            // null.
            Address = new SendAddressInfo();
            if (add != null)
            {
                Address.SendCity = add.City;
                Address.SendAddress = add.Address;
                Address.SendContact = add.Name;
                Address.SendCountry = add.Country;
                Address.SendPostCode = add.Zip;
                Address.SendProvince = add.Province;
                Address.SendTel = add.Tel;
                Address.SendMobile = add.Mobile;
            }
        }

        /// <summary>
        /// There is no try/finally here, so an exception from submit propagates with IsWaiting
        /// still true.
        /// </summary>
        public bool Submit(GardeViaOrder order)
        {
            bool result = false;
            IsWaiting = true;
            result = submit(order);
            IsWaiting = false;
            return result;
        }

        private bool submit(GardeViaOrder order)
        {
            // An order already submitted returns true without calling the service again.
            if (!order.IsSubmitted)
            {
                // A non-empty Error means the order failed validation, so nothing is sent.
                if (string.IsNullOrWhiteSpace(order.Error))
                {
                    // If ValidationLogin returns false, the method returns false without setting
                    // ErrorMessage.
                    if (Helper.ValidationLogin())
                    {
                        // Element 0 is passed as the user name and element 1 as the password to
                        // ShipService.
                        string[] userAccount = Helper.GetCusPas();

                        OrderServiceClient osc = Helper.Create();
                        List<OrderDetail> odl = new List<OrderDetail>();
                        foreach (var op in order.ContainProduct)
                        {
                            // Each product line becomes one OrderDetail, with DeclareValue and
                            // Weight cast to decimal.
                            odl.Add(new OrderDetail
                            {
                                EnName = op.CustomsTitleEn,
                                CnName = op.CustomsTitleCn,
                                MaterialRefNo = op.Sku,
                                MaterialQuantity = op.Quantity,
                                Price = (decimal)op.DeclareValue,
                                Weight = (decimal)op.Weight,
                                CustomcCode = op.CustomcCode
                            });
                        }

                        OrderRequest[] packages = new OrderRequest[]
                            {
                            new
                            OrderRequest
                            {
                                // Exactly one OrderRequest is sent per call, even in the batch
                                // Submit.
                                rreference = order.Reference,
                                sname = Address.SendContact,
                                saddr1 = Address.SendAddress,
                                sphone = string.Join("/",new string[]{Address.SendMobile,Address.SendTel}),
                                scity = Address.SendCity,
                                spostcode = Address.SendPostCode,
                                sprovince = Address.SendProvince,
                                sccode = "CN",
                                rname = order.Rname,
                                raddr1 = order.Raddr1,
                                raddr2 = order.Raddr2,
                                rphone = string.Join("/",new string[]{order.Rphone,order.RTel}),
                                rpostcode = order.Rpostcode,
                                rprovince = order.Rprovince,
                                rccode = order.Rccode,
                                rcity = order.Rcity,
                                ctype = order.Ctype.Value,
                                occode = order.Occode,
                                rcontent = order.Rcontent,
                                electrle=order.Electrle.Value,
                                servercode=order.Servercode,
                                OrderDetails=odl.ToArray()
                            }
                            };

                        var result = osc.ShipService(userAccount[0], userAccount[1], packages);


                        if (result.ack)
                        {
                            // Only the first shipment info is read, and its pno becomes the
                            // tracking number.
                            var response = result.shipmentInfos[0];
                            string trackingNo = response.pno;
                            order.IsSubmitted = true;
                            // The new logistics result carries the tracking number, chosen
                            // Servercode, Ptvalue and Totalweight onto the original order.
                            order.Source.NewLogistics = new LogisticsResult2(trackingNo, order.Servercode,
                            order.Ptvalue,
                                order.Totalweight);
                            return true;

                        }
                        else
                        {
                            // Only the first error's message is kept on the order.
                            var errorInfo = result.errors[0];
                            order.ErrorMessage = errorInfo.Message;
                        }
                    }
                }
                else
                {
                    order.ErrorMessage = "有必填字段未输入，请输入后再提交！";
                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Orders are sent one at a time, and result holds only the last order's outcome: [ok,
        /// fail] returns false, [fail, ok] returns true, and an empty array returns false.
        /// </summary>
        public bool Submit(GardeViaOrder[] orders)
        {
            bool result = false;
            IsWaiting = true;
            foreach (var order in orders)
            {
                result = submit(order);
            }
            IsWaiting = false;
            return result;
        }


    }

}
