/*
 * Backs the Sunyou order window. The view model wraps each incoming order as a SunyouOrder, loads
 * the shipping types on a worker thread once the window has loaded, and pre-selects each order's
 * type through the shop's shipping-way mapping. Submitter makes the JSON calls: Post sends a
 * request, GetShipTypes lists the types, and Submit validates one order, posts it and, on success,
 * writes the tracking number back into the source order. Both GetShipTypes and Submit use the
 * first account value as apiKey.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Text;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Logistics.Sunyou
{
    /// <summary>
    /// 提交订单窗口的视图模型：窗口加载后取运输方式(shiptype_list.htm)并按映射分配；逐个提交(create_order.htm)
    /// </summary>
    internal class ViewModels : INotifyPropertyChanged
    {
        private readonly CreateOrder _owner;
        /// <summary>
        /// Stays null until the shipping types arrive; MappingWays does nothing before then.
        /// </summary>
        private ReadOnlyCollection<MyTypes> _channels;
        private bool _isWaiting;

        public ViewModels(CreateOrder owner, ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            _owner = owner;
            Source = datas;
            ShopType = type;
            Orders = new ObservableCollection<SunyouOrder>(datas.Select(d => new SunyouOrder(d)));
            // The fetch starts on Loaded, so the window is showing by the time the callback may
            // set its DialogResult.
            owner.Loaded += (s, e) => ThreadProxy.Execute<MyTypes[]>(GetChannels, GetChannelsCallback);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public ReadOnlyCollection<LogisticsOrder2> Source { get; private set; }
        public ShopType ShopType { get; private set; }
        public ObservableCollection<SunyouOrder> Orders { get; private set; }
        public IList<Country2> Countrys { get { return Country2Collection.Current; } }

        public ReadOnlyCollection<MyTypes> Channels
        {
            get { return _channels; }
            set { _channels = value; OnPropertyChanged("Channels"); }
        }

        public bool IsWaiting
        {
            get { return _isWaiting; }
            set { _isWaiting = value; OnPropertyChanged("IsWaiting"); }
        }

        private MyTypes[] GetChannels()
        {
            IsWaiting = true;
            try
            {
                // A refused login returns null instead of throwing; the callback then closes the
                // window without a message.
                return Helper.ValidationLogin() ? Submitter.GetShipTypes(Helper.GetAccount()[0]) : null;
            }
            finally
            {
                // The finally clears the busy flag even when the request throws.
                IsWaiting = false;
            }
        }

        private void GetChannelsCallback(ThreadProxyCallbackResult obj)
        {
            if (obj.HasError || obj.Result == null)
            {
                if (obj.HasError)
                {
                    MessageBoxHelper.ShowDialogMessage(obj.Error.Message);
                }
                // The IsOpen check keeps DialogResult from being set on a window that is no longer
                // open.
                if (_owner.IsOpen()) _owner.DialogResult = false;
                return;
            }
            // The fetched array is wrapped read-only and mapped at once, so orders get a type
            // without a click.
            Channels = new ReadOnlyCollection<MyTypes>((MyTypes[])obj.Result);
            MappingWays();
        }

        public void MappingWays()
        {
            if (Channels == null) return;
            // Each distinct old shipping way is sent once: ways ePacket, ePacket, Standard are
            // sent as ePacket, Standard. The returned dictionary maps each old way to a channel
            // name.
            var result = new LogisticsHelper().Mapping(ShopType, LogisticsCompany.Sunyou, Source.Select(s => s.OldLogistics.ShippingWay).Distinct().ToArray(), Channels.Select(c => c.Name).ToArray(), true);
            if (result != null)
            {
                foreach (var order in Orders)
                {
                    string name;
                    // Orders whose old way has no entry keep their current type; a mapped name
                    // that is not among the channels sets TypeCode to null.
                    if (result.TryGetValue(order.Source.OldLogistics.ShippingWay, out name))
                    {
                        order.TypeCode = Channels.FirstOrDefault(c => c.Name == name);
                    }
                }
            }
        }

        public bool Submit(SunyouOrder order)
        {
            return Submit(new[] { order });
        }

        public bool Submit(SunyouOrder[] orders)
        {
            IsWaiting = true;
            try
            {
                string key = Helper.GetAccount()[0];
                bool result = false;
                foreach (var order in orders)
                {
                    // The non-short-circuit |= sends every order, so the result is true if any one
                    // succeeded or was already submitted.
                    result |= Submitter.Submit(key, order);
                }
                return result;
            }
            finally
            {
                IsWaiting = false;
            }
        }
    }

    /// <summary>
    /// 顺友的接口(JSON，以API密钥apiKey认证；应答ack为success时成功，否则message说明原因)
    /// </summary>
    public static class Submitter
    {
        public static JObject Post(string uri, JObject request)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                try
                {
                    return JObject.Parse(client.UploadString(uri.Trim(), request.ToString(Formatting.None)));
                }
                catch (WebException)
                {
                    throw new NotFoundServiceException();
                }
            }
        }

        /// <summary>
        /// 运输方式：代码与名称
        /// </summary>
        public static MyTypes[] GetShipTypes(string key)
        {
            var result = Post(Helper.GetChannelUrl, new JObject { ["apiKey"] = key });
            // Any ack other than "success" becomes an UnlicensedException carrying the server's
            // message.
            if ((string)result["ack"] != "success")
            {
                throw new UnlicensedException((string)result["message"]);
            }
            // Each entry becomes a MyTypes built from shipTypeName and shipTypeCode, in that
            // order.
            return result["data"].Select(t => new MyTypes((string)t["shipTypeName"], (string)t["shipTypeCode"])).ToArray();
        }

        /// <summary>
        /// 提交一个订单：先校验，成功时把跟踪号写回原订单
        /// </summary>
        public static bool Submit(string key, SunyouOrder order)
        {
            // An already submitted order counts as success without posting again, so "submit all"
            // after a single submit does not resend it.
            if (order.IsSubmitted)
            {
                return true;
            }
            // Checks run in order: the order's own Error, then a missing shipping type, then the
            // first product with an Error. Only the first failure is recorded.
            string error = order.Error;
            if (string.IsNullOrWhiteSpace(error) && order.TypeCode == null)
            {
                error = "运输方式" + Properties.Resources.NotNull;
            }
            if (string.IsNullOrWhiteSpace(error) && order.ContainProduct != null)
            {
                error = order.ContainProduct.Select(p => p.Error).FirstOrDefault(e => !string.IsNullOrWhiteSpace(e));
            }
            if (!string.IsNullOrWhiteSpace(error))
            {
                order.ErrorMessage = error;
                return false;
            }
            try
            {
                // A null product list is sent as an empty items array.
                var products = order.ContainProduct ?? new ObservableCollection<OrderProduct>();
                var request = new JObject
                {
                    ["apiKey"] = key,
                    ["data"] = new JObject
                    {
                        ["shipTypeCode"] = order.TypeCode.Value,
                        ["customerOrderNo"] = order.SaleNo,
                        ["trackingNo"] = order.TrNum,
                        ["hasLabel"] = order.HasLabel,
                        ["thirdParty"] = order.ThirdParty,
                        ["receiver"] = new JObject
                        {
                            ["name"] = order.FullName,
                            ["phone"] = order.Phone,
                            ["tel"] = order.Tel,
                            ["email"] = order.Email,
                            ["address1"] = order.Addr1,
                            ["address2"] = order.Addr2,
                            ["countryCode"] = order.Country == null ? null : order.Country.Code,
                            ["state"] = order.State,
                            ["city"] = order.City,
                            ["zip"] = order.Zip
                        },
                        ["weight"] = order.Weight,
                        ["declaredValue"] = order.DecValue,
                        ["remark"] = order.Memo,
                        ["items"] = new JArray(products.Select(p => new JObject
                        {
                            ["sku"] = p.SKU,
                            ["name"] = p.Name,
                            ["quantity"] = p.Count,
                            ["weight"] = p.Weight,
                            ["price"] = p.Amount,
                            ["origin"] = p.SourceArea
                        }))
                    }
                };
                var result = Post(Helper.GetPostUrl, request);
                if ((string)result["ack"] != "success")
                {
                    order.ErrorMessage = (string)result["message"];
                    return false;
                }
                // The tracking and order numbers come from data; a reply without data throws here,
                // and the catch records the message.
                order.Source.NewLogistics = new LogisticsResult2((string)result["data"]["trackingNo"], order.TypeCode.Name, order.DecValue, order.Weight, (string)result["data"]["orderNo"]);
                order.ErrorMessage = string.Empty;
                order.IsSubmitted = true;
                return true;
            }
            catch (Exception ex)
            {
                // Network, parsing and reply errors land in ErrorMessage, so one failing order
                // does not stop the loop in ViewModels.Submit.
                order.ErrorMessage = ex.Message;
                return false;
            }
        }
    }
}
