/*
 * A modal WPF window that lets the user review a batch of logistics orders, edit their shipping
 * and customs fields in bulk, and upload them as JSON to the service under Common.ServiceUri. The
 * nested ViewModel wraps each incoming LogisticsOrder2 in a FlyOrder. When the window loads, it
 * downloads the post-type list and maps each order's old shipping way onto one of those types.
 * Submissions run through ThreadProxy, with up to five orders uploaded at once. Each accepted
 * order gets a NewLogistics result, and a callback then offers to remove the submitted orders.
 * Button and menu handlers in the window forward to the view model or rewrite fields on every
 * order or product in OrderList.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Logistics.Flytexpress.Entity;
using JSON.GTA.Logistics.Flytexpress.Properties;
using JSON.GTA.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

#endregion

namespace JSON.GTA.Logistics.Flytexpress
{
    /// <summary>
    ///     MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : BaseWindow
    {
        #region ViewModel

        /// <summary>
        /// Data context for the window; it owns the FlyOrder list, the fetched post types and the
        /// busy state that the view binds to.
        /// </summary>
        private class ViewModel : INotifyPropertyChanged
        {
            /// <summary>
            /// Wraps each source order in a FlyOrder built with the shop type, keeping the input
            /// order. Subscribing to the owner's Loaded event defers the network fetch until the
            /// window is shown.
            /// </summary>
            public ViewModel(MainWindow owner, ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
            {
                _owner = owner;
                _datas = datas;
                _shopType = type;

                var orders = new FlyOrder[_datas.Count];
                for (var i = 0; i < orders.Length; i++)
                {
                    orders[i] = new FlyOrder(_datas[i], _shopType);
                }

                OrderList = new ObservableCollection<FlyOrder>(orders);

                _owner.Loaded += _owner_Loaded;
            }

            /// <summary>
            /// Downloads the post types and turns each entry of the response's "datas" array into a
            /// FlyPostType built from its "posttypeName" and "code" fields. It runs through
            /// ThreadProxy, and its return value reaches GetLogisticsWayCallback as obj.Result.
            /// </summary>
            private List<FlyPostType> GetCurrency()
            {
                using (var wc = new WebClient())
                {
                    List<FlyPostType> ret = new List<FlyPostType>();

                    wc.Headers[HttpRequestHeader.ContentType] = "text/json; charset=utf-8";
                    wc.Headers["SOAPAction"] = "http://tempuri.org/Upload";

                    // The endpoint is resolved relative to Common.ServiceUri, and the response
                    // bytes are decoded as UTF-8 before being parsed as JSON.
                    var downLoadData = wc.DownloadData(new Uri(Common.ServiceUri, "BaseInfo/GetPostTypes"));
                    var htmlData = UTF8Encoding.UTF8.GetString(downLoadData);
                    var jobj = JObject.Parse(htmlData);
                    if (jobj != null)
                    {
                        var datas = jobj["datas"];
                        foreach (var item in datas.Value<JArray>())
                        {
                            //posttypeNameEN	string	物流名称
                            //posttypeNameCN	string	物流名称中文
                            //typeCode	string	物流类型
                            //transProviderCode	string	运输代码
                            //posttypeName	string	物流名称(用于接口传参)
                            //code	string	物流名称3字码(用于接口传参)
                            var code = item.Value<string>("code");/*物流名称3字码(用于接口传参)*/
                            var name = item.Value<string>("posttypeName");/*物流名称(用于接口传参)*/

                            ret.Add(new FlyPostType(name, code));
                        }
                        return ret;
                    }



                }
                return null;
            }


            /// <summary>
            /// Nothing in this window reads or writes this property; the bound list is
            /// PostTypeList.
            /// </summary>
            public List<FlyPostType> PostTypes { set; get; }


            /// <summary>
            /// Shows the wait message, then hands GetCurrency to ThreadProxy so its outcome arrives
            /// in GetLogisticsWayCallback.
            /// </summary>
            private void _owner_Loaded(object sender, RoutedEventArgs e)
            {
                IsWaiting = true;
                WaitMessage = "正在获取物流渠道信息……";
                ThreadProxy.Execute(GetCurrency, GetLogisticsWayCallback);
            }

            /// <summary>
            /// Clears the busy flag first so the wait indicator goes away even on error. On success
            /// it publishes the post types and runs the automatic shipping-way mapping, which needs
            /// PostTypeList to be set.
            /// </summary>
            private void GetLogisticsWayCallback(ThreadProxyCallbackResult obj)
            {
                IsWaiting = false;
                if (obj.HasError)
                {
                    MessageBox.Show(obj.Error.Message);
                    return;
                }
                PostTypeList = new ReadOnlyCollection<FlyPostType>(obj.Result as List<FlyPostType>);

                MappingShippingWay();
            }

            /// <summary>
            /// Filled from FlyOrder.EpackTypes on first read and reused afterwards; PackType_Click
            /// looks codes up in it.
            /// </summary>
            private EPackType[] ePackTypes;
            public EPackType[] EPackTypes
            {
                get
                {
                    if (ePackTypes == null)
                    {
                        ePackTypes = FlyOrder.EpackTypes;
                    }
                    return ePackTypes;
                }
            }

            /// <summary>
            /// Cached on first read from FlyOrder.PrepaidVats, the same way as EPackTypes.
            /// </summary>
            private EPackType[] prepaidVats;
            public EPackType[] PrepaidVats
            {
                get
                {
                    if (prepaidVats == null)
                    {
                        prepaidVats = FlyOrder.PrepaidVats;
                    }
                    return prepaidVats;
                }
            }

            /// <summary>
            /// Sends the distinct old shipping ways of all orders and the names of all post types
            /// to LogisticsHelper.Mapping. Each order whose old way has a mapped name gets the
            /// first post type with that name. If no post type carries the mapped name, the order's
            /// PostType becomes null. Orders with no mapping entry keep their current PostType.
            /// </summary>
            public void MappingShippingWay()
            {
                // Distinct keeps the request small: ten orders that all used the same old shipping
                // way produce a single entry.
                string[] downShippingWay = OrderList.Select(o => o.Source.OldLogistics.ShippingWay).Distinct().ToArray();
                var shippingWays = PostTypeList.Select(o => o.Name).ToArray();

                var logHelper = new LogisticsHelper();
                var retList = logHelper.Mapping(this._shopType, LogisticsCompany.FlyExpress, downShippingWay, shippingWays, true);

                if (retList != null)
                {
                    foreach (var item in OrderList)
                    {
                        string val;
                        if (retList.TryGetValue(item.Source.OldLogistics.ShippingWay, out val))
                        {
                            item.PostType = PostTypeList.FirstOrDefault(o => o.Name == val);
                        }

                    }
                }
            }

            #region INotifyPropertyChanged 成员

            /// <summary>
            /// The accessors forward to a private delegate field, which lets that field carry the
            /// NonSerialized attribute.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

            #endregion

            /// <summary>
            /// Backing delegate for PropertyChanged; OnPropertyChanged raises it only when at least
            /// one handler is attached.
            /// </summary>
            [NonSerialized] private PropertyChangedEventHandler _propertyChanged;

            #region IsWaiting

            private bool _isWaiting;

            public bool IsWaiting
            {
                get { return _isWaiting; }

                // Only the view model toggles the busy flag, and it raises a change notification
                // only when the value really changes.
                private set
                {
                    if (_isWaiting != value)
                    {
                        _isWaiting = value;
                        OnPropertyChanged("IsWaiting");
                    }
                }
            }

            #endregion

            #region WaitMessage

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

            #endregion

            public ObservableCollection<FlyOrder> OrderList { get; private set; }

            #region PostTypeList

            private ReadOnlyCollection<FlyPostType> _postTypeList;

            /// <summary>
            /// Change detection is by reference, so assigning a new list with the same contents
            /// still notifies the view.
            /// </summary>
            public ReadOnlyCollection<FlyPostType> PostTypeList
            {
                get { return _postTypeList; }
                set
                {
                    if (!ReferenceEquals(_postTypeList, value))
                    {
                        _postTypeList = value;
                        OnPropertyChanged("PostTypeList");
                    }
                }
            }

            #endregion

            private readonly ReadOnlyCollection<LogisticsOrder2> _datas;
            private readonly ShopType _shopType;
            private readonly MainWindow _owner;

            /// <summary>
            /// Resets every order, then maps shipping ways again so each reset order gets a post
            /// type derived from its old shipping way.
            /// </summary>
            internal void RessetAll()
            {
                foreach (var order in OrderList)
                {
                    Reset(order);
                }

                MappingShippingWay();
            }

            internal void Reset(FlyOrder item)
            {
                item.Reset();
            }

            /// <summary>
            /// If every remaining order is submitted, the user chooses between closing the window
            /// with DialogResult true and just emptying the list. Otherwise only the submitted
            /// orders are removed. An empty list also takes the first branch, because both counts
            /// are zero.
            /// </summary>
            internal void RemoveSubmited()
            {
                var removeItems = OrderList.Where(o => o.IsSubmitted).ToArray();
                if (OrderList.Count == removeItems.Length)
                {
                    if (MessageBoxHelper.ConfirmYesNo(Lang.AllSubmittedIsCloseWindow, null))
                    {
                        _owner.DialogResult = true;
                    }
                    else
                    {
                        OrderList.Clear();
                    }
                }
                else
                {
                    foreach (var item in removeItems)
                    {
                        Remove(item);
                    }
                }
            }

            internal void Remove(FlyOrder item)
            {
                OrderList.Remove(item);
            }

            /// <summary>
            /// Only orders not yet submitted are sent. If all of them are submitted, the empty
            /// array makes SubmitSelect show the NotCanSubmitOrder message.
            /// </summary>
            internal void SubmitAll()
            {
                SubmitSelect(OrderList.Where(o => !o.IsSubmitted).ToArray());
            }

            internal void Submit(FlyOrder item)
            {
                SubmitSelect(item);
            }



            /// <summary>
            /// Requires at least one order. The same array is passed both as the work input and as
            /// the callback tag, so SubmitedCallback can resubmit exactly these orders after a new
            /// login.
            /// </summary>
            internal void SubmitSelect(params FlyOrder[] orderList)
            {
                if (orderList != null && orderList.Length > 0)
                {
                    ThreadProxy.Execute(submitSelect, orderList, SubmitedCallback, orderList);
                }
                else
                {
                    MessageBoxHelper.ShowMessage(Lang.NotCanSubmitOrder);
                }
            }

            /// <summary>
            /// An UnlicensedException offers a new login and, if it succeeds, retries the same
            /// orders taken from obj.Tag. Any other error is shown as a message. A true result
            /// means at least one order was accepted, and the user is then asked whether to remove
            /// the submitted orders.
            /// </summary>
            private void SubmitedCallback(ThreadProxyCallbackResult obj)
            {
                if (obj.HasError)
                {
                    if (obj.Error is UnlicensedException)
                    {
                        if (MessageBoxHelper.ConfirmYesNo("用户Id或密码有误，是否请重新输入？", null))
                        {
                            if (Login.ShowDialog(this._owner))
                            {
                                SubmitSelect(obj.Tag as FlyOrder[]);
                            }
                        }
                    }
                    else
                        MessageBoxHelper.ShowMessage(obj.Error.Message);
                }
                else
                {
                    if ((bool)obj.Result)
                    {
                        if (MessageBoxHelper.ConfirmYesNo(Lang.IsRemoveSubmitted, null))
                        {
                            RemoveSubmited();
                        }
                    }
                }
            }

            /// <summary>
            /// Uploads the orders through a Multitask built with a value of 5, calling submitSingle
            /// for each one. Results are added to a shared list under a lock. An order that throws
            /// adds nothing, because the exception is swallowed. The method returns true if any
            /// order succeeded: results false, true, false give true.
            /// </summary>
            private bool submitSelect(FlyOrder[] items)
            {
                bool ret = false;
                List<bool> listbool = new List<bool>();
                IsWaiting = true;
                using (var task = new Multitask<FlyOrder, FlyOrder>(5, items, oreder =>
                    {
                        try
                        {
                            ret = submitSingle(oreder);
                            lock (listbool)
                            {
                                listbool.Add(ret);
                            }
                        }
                        catch
                        {

                        }

                        return null;
                    }))
                {
                    // The results are read only after WaitAll, so every worker has finished adding
                    // to listbool.
                    task.WaitAll();

                    //只要列表里面含有true，都保存为运单号
                    if(listbool.Contains(true))
                    {
                        ret = true;
                    }
                    else
                    {
                        ret = false;
                    }
                    IsWaiting = false;
                    return ret;
                }
            }

            /// <summary>
            /// Returns true only when the service accepts the order and sends back a non-blank
            /// OrderId. An order with a validation text in item.Error is not sent; that text
            /// becomes its ErrorMessage. A service rejection produces a formatted error, and any
            /// exception, including one thrown while building the payload, sets ErrorMessage to the
            /// exception message.
            /// </summary>
            private bool submitSingle(FlyOrder item)
            {
                string error = item.Error;

                if (string.IsNullOrWhiteSpace(error))
                {
                    try
                    {
                        using (var wc = new WebClient())
                        {
                            wc.Headers[HttpRequestHeader.ContentType] = "text/json; charset=utf-8";
                            wc.Headers["SOAPAction"] = "http://tempuri.org/Upload";

                            var postData = CreateData(item);


                            var htmlData = UTF8Encoding.UTF8.GetString(wc.UploadData(new Uri(Common.ServiceUri, "api/OrderSyn/ErpUploadOrder"), "POST", UTF8Encoding.UTF8.GetBytes(postData.ToString())));
                            var returnString = JObject.Parse(htmlData);

                            // The Success token is compared as text with "True", so any other
                            // value goes to the failure branch.
                            if (returnString["Success"].Value<string>() == "True")
                            {
                                // Only the first entry of ErpSuccessOrders is read, since each
                                // request carries exactly one order.
                                var ErpSuccessOrders = returnString["ErpSuccessOrders"].Value<JArray>();
                                var TraceId = ErpSuccessOrders[0].Value<string>("TraceId");
                                var orderId = ErpSuccessOrders[0].Value<string>("OrderId");

                                if (!string.IsNullOrWhiteSpace(orderId))
                                {
                                    // If the service returns an OrderId without a TraceId, the
                                    // OrderId serves as the tracking number as well.
                                    if (string.IsNullOrWhiteSpace(TraceId))
                                    {
                                        TraceId = orderId;
                                    }

                                    //设置实际使用物流方式
                                    double total = 0;
                                    // The declared total is the sum of UnitPrice × Num over all
                                    // products. For example, two products at 3.5 plus one at 10
                                    // give 2 × 3.5 + 1 × 10 = 17.
                                    foreach (var p in item.ProductList)
                                    {
                                        total += p.UnitPrice * p.Num;
                                    }

                                    item.Source.NewLogistics = new LogisticsResult2(TraceId, item.PostType.Name, total, orderId: orderId, thirdCode: TraceId);

                                    item.ErrorMessage = string.Empty;
                                    item.IsSubmitted = true;
                                    return true;
                                }

                                // An accepted order with a blank OrderId counts as a failure, but
                                // its ErrorMessage is left unchanged.
                                return false;
                            }

                            // On rejection the first ErpFailOrders entry, when present, adds its
                            // Remark as a third line below the top-level ErrorCode and Remark.
                            var ErpFailOrders = returnString["ErpFailOrders"].Value<JArray>();

                            var remark = string.Empty;
                            if (ErpFailOrders != null)
                            {
                                remark = (ErpFailOrders[0].Value<string>("Remark"));
                            }


                            item.ErrorMessage = string.Format(
                                "编码：{0} \r\n 错误信息：{1} \r\n{2}",
                                returnString["ErrorCode"].Value<string>(),
                                returnString["Remark"].Value<string>(),
                                remark);
                        }
                    }
                    catch (Exception ex)
                    {
                        item.ErrorMessage = ex.Message;
                        return false;
                    }
                }
                else
                {
                    item.ErrorMessage = error;
                    return false;
                }

                return false;
            }

            /// <summary>
            /// Serializes one FlyOrder into the request JSON. The envelope carries the account id
            /// and password from Common.Current, and its OrderList holds exactly this one order.
            /// Each product adds one entry to OrderDetailList and one to HaikwanDetialList, in
            /// product order. Reading .Value on a null PostType or EpackType throws, and
            /// submitSingle's handler records that exception as the order's ErrorMessage.
            /// </summary>
            string CreateData(FlyOrder item)
            {
                var order = new
                {
                    AgentId = "YOUR-AGENT-ID",
                    UserId = Common.Current.AccountId,
                    SerPassword = Common.Current.AccountPassword,
                    OrderList = new ArrayList()
                };

                var orderObj = new
                               {
                                   //string	订单收件人地址1
                                   Address1 = item.Address1,

                                   //string	订单收件人地址2
                                   Address2 = item.Address2,

                                   //string	系统内部订单号,必填
                                   CustomerOrderNo = item.CustomerOrderNo,

                                   //string	配货信息
                                   DeliveryMsg = string.Empty,

                                   //string	发货城市
                                   DeliveryProvince = item.City,

                                   //string	发货国家	输入系统中文须为的国家,必填
                                   DeliveryProvinceENG = item.Country,

                                   //string	发货省州
                                   DeliveryProvinceENG1 = item.State,

                                   //string	货币简码
                                   ForeignCurrency = "USD",

                                   //string	收件人邮箱
                                   InforMail = item.Email,

                                   //string	预报打印语种
                                   InforNote = string.Empty,

                                   //string	保留字段
                                   InforNote1 = string.Empty,

                                   //string	EpackType
                                   EpackType = item.EpackType.Value,

                                   //string	收件人联系电话
                                   InforTelephone = item.Phone,

                                   //string	物流方式
                                   ShippingMethod = item.PostType.Value,

                                   //string	收件人姓名
                                   ReceiverName = item.ReceiverName,

                                   //string	备注信息
                                   ReMark = item.Remark,

                                   //string	销售平台
                                   SalesPlat = item.SalesPlat,

                                   //string	服务器账户
                                   SerAccount = "scb.logistics.assistant",

                                   //string	对应物流单号简码
                                   TrackNumber = item.TrackNum,

                                   //string	客户账号
                                   UserAccount = Common.Current.AccountId,

                                   //string	邮编(Zip / Postal / Zip Code as your buyers' providing)
                                   ZipCode = item.Zip,

                                   //string	税号
                                   TaxNumber = item.TaxNumber,

                                   //string	Ioss税号
                                   IossNumber = item.IossNumber,

                                   //string	Vat税
                                   VatNumber = item.VatNumber,

                                   //string	PrepaidVat(true，false)	是否使用vat增值税付款方式(true,是，false,否)
                                   PrepaidVat = item.PrepaidVat == null ? null : item.PrepaidVat.Value,
                                   OrderDetailList = new ArrayList(), HaikwanDetialList = new ArrayList()
                               };


                // Blank ItemID and TransactionID values are sent as empty strings rather than
                // null.
                foreach (var fop in item.ProductList)
                {
                    var od = new
                             {


                                 BossUid = "",
                                 Category1 = "",
                                 Category2 = "",
                                 Category3 = string.IsNullOrWhiteSpace(fop.ItemID) ? "" : fop.ItemID,

                                 //string	eBay 产品名称或者sku http://www.ebay.com/sh/lst/ .[Custom label(SKU]
                                 CProducts = fop.ProductName,

                                 //string	订单号(数据库)
                                 OrderNo = string.IsNullOrWhiteSpace(fop.TransactionID) ? "" : fop.TransactionID,

                                 //string	产品名称或者sku http://www.ebay.com/sh/lst/ .[Custom label(SKU	//订单的产品详情里 eBay产品编码
                                 ProducName = fop.ProductID,

                                 //double	申报价值(数据库)
                                 SKUPrice = fop.UnitPrice,

                                 //int	产品数量(数据库)
                                 SKUQuantity = fop.Num,

                                 //string	保留字段
                                 USUARID = "",

                                 //string	保留字段
                                 USUPWD = "",

                                 //string	SKU
                                 USPECS = fop.ItemCode
                             };

                    orderObj.OrderDetailList.Add(od);
                }

                // A second pass over the same products builds the customs entries. The origin is
                // always "CN". A missing Battery becomes an empty string, and a missing Unit
                // becomes "USD".
                foreach (var fop in item.ProductList)
                {
                    var cargo = new
                                {
                                    //string	客户海关编码(production.CustomsCode)
                                    DHSCODE = string.IsNullOrWhiteSpace(fop.HaikwanCode) ? "" : fop.HaikwanCode,

                                    //string	申报产品中文名称
                                    DHSNAMECH = fop.PkgCnName,

                                    //string	申报产品英文名称
                                    DHSNAMEENG = fop.PkgEnName,

                                    //string	货号(ItemId)(production.eBayItemID)
                                    DHSNO = fop.ProductID,

                                    //string	原产国
                                    DHSORIGIN = "CN",

                                    //int num	申报数量(production.StockNum)
                                    DHSQTY = fop.Num,

                                    //string	申报规格型号(素材)(warehouse.Attribute [string.Join(property.Value)])
                                    DHSSPEC = "",

                                    //string	海关备案编码（备用 不用传值）(POST空)
                                    DHSUSCODE = "",

                                    //string	SKU(production.SKU)
                                    ERPSKU = fop.ItemCode,

                                    //double	申报单价(Amount)
                                    RPTPRICE = fop.UnitPrice,//申报单价

                                    //double申报重量(clear_cost.EPackWeight)
                                    RPTWEIGHT = fop.Weight,//申报重量 KG

                                    //string	是否含电池(test/是、不是、或 323、324)
                                    Battery = fop.Battery == null ? "" : fop.Battery.Value,

                                    PointsID = string.IsNullOrWhiteSpace(fop.PointsID) ? "" : fop.PointsID,
                                    StandardUnit = fop.Unit == null ? "USD" : fop.Unit.Value
                                };

                    orderObj.HaikwanDetialList.Add(cargo);
                }

                // The order object is added only after both detail lists are filled, so the
                // serialized order contains every product line.
                order.OrderList.Add(orderObj);

                return JsonConvert.SerializeObject(order);
            }
        }


        #endregion

        /// <summary>
        /// Set once in the constructor and also used as DataContext, so bindings and click handlers
        /// work on the same view model.
        /// </summary>
        private readonly ViewModel _viewModel;

        private MainWindow(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            InitializeComponent();
            DataContext = _viewModel = new ViewModel(this, datas, type);
        }

        /// <summary>
        /// Returns true only when the dialog closes with DialogResult true, as RemoveSubmited sets
        /// it. Called off the UI thread, it re-invokes itself through the dispatcher and blocks
        /// until the window closes.
        /// </summary>
        internal static bool ShowDialog(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            if (Application.Current.IsUIThread())
            {
                return (true == new MainWindow(datas, type).ShowDialog());
            }
            return ((bool)Application.Current.Dispatcher.Invoke(new Func<ReadOnlyCollection<LogisticsOrder2>, ShopType, bool>(ShowDialog), datas, type));
        }

        #region Events

        private void SetAccount_Click(object sender, RoutedEventArgs e)
        {
            Login.ShowDialog(this);
        }

        private void MappingWays_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.MappingShippingWay();
        }

        private void ResetAll_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.ResetAllItems))
            {
                _viewModel.RessetAll();
            }
        }

        private void RemoveSubmited_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveSubmitted))
            {
                _viewModel.RemoveSubmited();
            }
        }

        private void SubmitAll_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.SubmitAllItems))
            {
                _viewModel.SubmitAll();
            }
        }

        /// <summary>
        /// Setting DialogResult to false closes the modal window, and ShowDialog then returns
        /// false.
        /// </summary>
        private void Eixt_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void SubmitSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.SubmitCurrentItem))
            {
                // Each row button carries its FlyOrder in Tag, so the handler acts only on that
                // row.
                _viewModel.Submit(((Button)sender).Tag as FlyOrder);
            }
        }

        private void ResetSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.ResetCurrentItem))
            {
                _viewModel.Reset(((Button)sender).Tag as FlyOrder);
            }
        }

        private void RemoveSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveCurrentItem))
            {
                _viewModel.Remove(((Button)sender).Tag as FlyOrder);
            }
        }

        #endregion

        /// <summary>
        /// If Common.Current.CheckAccount fails, the login dialog opens as soon as the window
        /// loads.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //初始化账号密码


            if (!Common.Current.CheckAccount())
            {
                Login.ShowDialog(this);
            }
        }

        /// <summary>
        /// The menu item's Tag holds a post-type code. Every order gets the first post type whose
        /// Value matches it, or null when none does, replacing any earlier choice.
        /// </summary>
        private void LogisticsSetAs_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = (MenuItem)sender;
            var postTypeCode = menuItem.Tag as string;

            foreach (var order in _viewModel.OrderList)
            {
                order.PostType = _viewModel.PostTypeList.FirstOrDefault(t => t.Value == postTypeCode);
            }
        }

        /// <summary>
        /// The same pattern applies to pack types, matched by Value against the cached EPackTypes.
        /// </summary>
        private void PackType_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = (MenuItem)sender;
            var ePackTypeCode = menuItem.Tag as string;

            foreach (var order in _viewModel.OrderList)
            {
                order.EpackType = _viewModel.EPackTypes.FirstOrDefault(t => t.Value == ePackTypeCode);
            }
        }

        #region DeclareSetAs

        #region DeclareNameSetAs

        /// <summary>
        /// e.OriginalSource is the submenu item that was clicked, and its Tag picks the mode.
        /// "Replace" sets every product's Chinese declared name to the typed text. Any other tag
        /// opens FindAndReplace and rewrites each name through Executed.
        /// </summary>
        private void DeclareNameSetAsCN_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = (MenuItem)e.OriginalSource;
            if (menuItem.Tag.ToString() == "Replace")
            {
                string value = string.Empty;
                if (InputDialog.ShowInputDialog(Properties.Resources.DeclareCnNameSetAsTitle, ref value))
                {
                    foreach (var order in _viewModel.OrderList)
                    {
                        foreach (var p in order.ProductList)
                        {
                            p.PkgCnName = value;

                        }
                    }
                }
            }
            else
            {
                var findOrReplace = new FindAndReplace();
                findOrReplace.Owner = this;
                if (findOrReplace.ShowDialog() == true)
                {
                    foreach (var order in _viewModel.OrderList)
                    {
                        foreach (var p in order.ProductList)
                        {
                            p.PkgCnName = findOrReplace.Executed(p.PkgCnName);
                        }
                    }
                }
                findOrReplace = null;
            }
        }

        /// <summary>
        /// Works like the Chinese-name handler with one extra mode: "Property" copies each
        /// product's Properties text into its English declared name without asking for input.
        /// </summary>
        private void DeclareNameSetAs_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = (MenuItem)e.OriginalSource;
            if (menuItem.Tag.ToString() == "Replace")
            {
                string value = string.Empty;
                if (InputDialog.ShowInputDialog(Properties.Resources.DeclareEnNameSetAsTitle, ref value))
                {
                    foreach (var order in _viewModel.OrderList)
                    {
                        foreach (var p in order.ProductList)
                        {
                            p.PkgEnName = value;

                        }
                    }
                }
            }
            else if (menuItem.Tag.ToString() == "Property")
            {

                foreach (var order in _viewModel.OrderList)
                {
                    foreach (var p in order.ProductList)
                    {
                        p.PkgEnName = p.Properties;

                    }
                }

            }
            else
            {
                var findOrReplace = new FindAndReplace();
                findOrReplace.Owner = this;
                if (findOrReplace.ShowDialog() == true)
                {
                    foreach (var order in _viewModel.OrderList)
                    {
                        foreach (var p in order.ProductList)
                        {
                            p.PkgEnName = findOrReplace.Executed(p.PkgEnName);
                        }
                    }
                }
                findOrReplace = null;
            }
        }

        #endregion

        /// <summary>
        /// Applies the operation named in the Tag to every product quantity using the integer Calc.
        /// Results below 1 are raised to 1: a quantity of 5 with Subtract 7 gives −2, which is
        /// stored as 1.
        /// </summary>
        private void DeclarePiecesSetAs_Click(object sender, RoutedEventArgs e)
        {
            var type = ((MenuItem)e.OriginalSource).Tag as string;

            int value = 0;
            if (InputDialog.ShowInputDialog(string.Format(Properties.Resources.DeclarePiecesTitleFormat, Converter(type)), ref value))
            {
                foreach (var order in _viewModel.OrderList)
                {
                    foreach (var p in order.ProductList)
                    {
                        var data = Calc(p.Num, value, type);
                        if (data < 1)
                        {
                            p.Num = 1;
                        }
                        else
                        {
                            p.Num = data;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies the chosen operation to every unit price, rounded to two decimals. Unlike
        /// quantities, prices are not clamped, so a subtraction can make them negative.
        /// </summary>
        private void DeclarePriceSetAs_Click(object sender, RoutedEventArgs e)
        {
            var type = ((MenuItem)e.OriginalSource).Tag as string;
            double value = 0;
            if (InputDialog.ShowInputDialog(string.Format(Properties.Resources.DeclarePriceTitleFormat, Converter(type)), ref value))
            {
                foreach (var order in _viewModel.OrderList)
                {
                    foreach (var p in order.ProductList)
                    {
                        p.UnitPrice = Calc(p.UnitPrice, value, type, 2);
                    }
                }
            }
        }

        /// <summary>
        /// Integer arithmetic selected by the operation name. Divide truncates, so 5 / 2 gives 2,
        /// and a zero divisor throws an exception that is caught, leaving the source unchanged. An
        /// unknown name also returns the source.
        /// </summary>
        private int Calc(int source, int value, string type)
        {
            switch (type)
            {
                case "Add":
                    return source + value;
                case "Subtract":
                    return source - value;
                case "Multiply":
                    return source * value;
                case "Divide":
                    try
                    {
                        return source / value;
                    }
                    catch
                    {
                        return source;
                    }
                case "Replace":
                    return value;
            }

            return source;
        }

        /// <summary>
        /// Floating-point version that rounds each arithmetic result to disits places. For example,
        /// 3.456 with Add 1 gives 4.456, which rounds to 4.46. "Replace" returns the input without
        /// rounding.
        /// </summary>
        private double Calc(double source, double value, string type, int disits = 2)
        {
            switch (type)
            {
                case "Add":
                    return Math.Round(source + value, disits);
                case "Subtract":
                    return Math.Round(source - value, disits);
                case "Multiply":
                    return Math.Round(source * value, disits);
                case "Divide":
                    try
                    {
                        return Math.Round(source / value, disits);
                    }
                    catch
                    {
                        return source;
                    }
                case "Replace":
                    return value;
            }

            return source;
        }

        /// <summary>
        /// Supplies the localized operation word for the input dialog title. An unknown type
        /// returns null, which string.Format renders as an empty string.
        /// </summary>
        private string Converter(string type)
        {
            switch (type)
            {
                case "Add":
                    return Properties.Resources.AddTitle;
                case "Subtract":
                    return Properties.Resources.SubtractTitle;
                case "Multiply":
                    return Properties.Resources.MultiplyTitle;
                case "Divide":
                    return Properties.Resources.DivideTitle;
                case "Replace":
                    return Properties.Resources.ReplaceTitle;
            }
            return null;
        }



        #endregion


        /// <summary>
        /// The value starts as null, and whatever the dialog returns is written as the customs code
        /// of every product in every order.
        /// </summary>
        private void HaikwanCodeSetAs_Click(object sender, RoutedEventArgs e)
        {
            string value = null;
            if (InputDialog.ShowInputDialog(Properties.Resources.HaikwanCodeSetAsTitle, ref value))
            {
                foreach (var order in _viewModel.OrderList)
                {
                    foreach (var p in order.ProductList)
                    {
                        p.HaikwanCode = value;
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same Replace-or-find-and-replace pattern as the declared-name handlers, but
        /// rewrites each product's ItemCode. CreateData sends ItemCode as both the SKU in the order
        /// lines and the ERPSKU in the customs lines.
        /// </summary>
        private void SKUSetAs_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = (MenuItem)e.OriginalSource;
            if (menuItem.Tag.ToString() == "Replace")
            {
                string value = string.Empty;
                if (InputDialog.ShowInputDialog(Properties.Resources.SKUSetAsTitle, ref value))
                {
                    foreach (var order in _viewModel.OrderList)
                    {
                        foreach (var p in order.ProductList)
                        {
                            p.ItemCode = value;

                        }
                    }
                }
            }
            else
            {
                var findOrReplace = new FindAndReplace();
                findOrReplace.Owner = this;
                if (findOrReplace.ShowDialog() == true)
                {
                    foreach (var order in _viewModel.OrderList)
                    {
                        foreach (var p in order.ProductList)
                        {
                            p.ItemCode = findOrReplace.Executed(p.ItemCode);
                        }
                    }
                }
                findOrReplace = null;
            }
        }

    
    }
}
