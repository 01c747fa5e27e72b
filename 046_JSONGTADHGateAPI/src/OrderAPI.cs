/*
 * Wraps the remote order endpoints for one shop. Every public method builds its request with
 * Helper.CreateSystemDatas from a method name, a version and CurrentShop.AccessToken, adds its own
 * fields, sends it through Helper.AccessApi and maps the returned JSON object onto order, product
 * or delivery entities. The list and fill methods (GetOrderList, GetOrderProduct, GetFullOrder and
 * the void GetOrderDetail2) create or fill DHOrder objects, while the other versioned calls return
 * the DHOrder2, DHOrderDetail2 and DHOrderProduct2 types. Most methods turn a missing expected
 * response key into an ApiException with the generic unknown-error message.
 */
using JSON.GTA.Entity;
using JSON.GTA.DHGate.Entity;
using JSON.GTA.Exceptions;
using JSON.GTA.Ext;
using JSON.GTA.Security.AutoLogin;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace JSON.GTA.DHGate.API
{
    /// <summary>
    /// Derives from ContextBoundObject, which lets .NET context attributes take part in calls on
    /// the object; the shop passed in is the one whose token every request carries.
    /// </summary>
    [AuthorizeAttribute]
    public class OrderAPI : System.ContextBoundObject, IAPI.IOrderAPI
    {
        public OrderAPI(OnlineShop currentShop)
        {
            CurrentShop = currentShop;
        }

        /// <summary>
        /// Only the constructor assigns this. The AutoLogin attributes name it by the string
        /// "CurrentShop", so renaming the property means updating those strings too.
        /// </summary>
        public OnlineShop CurrentShop { get; private set; }

        /// <summary>
        /// Fetches one page of order summaries from version 2.0 of the list method, filtered by
        /// optional day range and statuses. totalPage receives the response's page count.
        /// </summary>
        [AutoLoginAttribute("CurrentShop")]
        public DHOrder[] GetOrderList(DateTime? startDate, DateTime? endDate, DHOrderStatus[] statusList, int pageIndex, out int totalPage)
        {
            var datas = Helper.CreateSystemDatas("dh.order.list.get", "2.0", CurrentShop.AccessToken);

            // Dates are sent as whole days. Whatever time the start value carries, it is written
            // as that day's 00:00:00, and the end as 23:59:59, so both boundary days are covered
            // in full.
            if (startDate.HasValue)
                datas.Add("startDate", startDate.Value.ToString("yyyy-MM-dd '00:00:00'"));

            if (endDate.HasValue)
                datas.Add("endDate", endDate.Value.ToString("yyyy-MM-dd '23:59:59'"));

            // Statuses are sent as their numeric enum values joined by commas. For example, two
            // members with values 1 and 3 become "1,3". A null or empty array sends no status
            // filter.
            if (statusList != null && statusList.Length > 0)
                datas.Add("orderStatus", string.Join(",", statusList.Select(t => (int)t)));

            datas.Add("querytimeType", "1");
            datas.Add("pageNo", pageIndex.ToString());
            // The page size is fixed at 20 orders per request, and pageIndex is passed through
            // unchanged.
            datas.Add("pageSize", 20.ToString());

            JToken jToken = null;

            var json = Helper.AccessApi(datas);
            // The list key marks success. Without it an ApiException is thrown before totalPage is
            // assigned.
            if (json.TryGetValue("orderBaseInfoList", out jToken))
            {
                totalPage = json.Value<int>("pages");
                JArray jArray = jToken as JArray;

                // A list that is empty or is not an array gives an empty array rather than null,
                // and totalPage is still set.
                if (jArray != null && jArray.Count > 0)
                {
                    var result = new DHOrder[jArray.Count];

                    for (int i = 0; i < result.Length; i++)
                    {
                        // Only the number, id, the two confirmation dates, the buyer and the total
                        // are mapped, with dates parsed from strings by the ToDateTime extension.
                        // Status, shipping and address can be filled later by GetOrderDetail2 or
                        // GetFullOrder.
                        result[i] = new DHOrder(jArray[i].Value<long>("orderNo"), jArray[i].Value<string>("orderId"));
                        result[i].PayConfirmDate = jArray[i].Value<string>("inAccountDate").ToDateTime();
                        result[i].BuyerCoDate = jArray[i].Value<string>("buyerConfirmDate").ToDateTime();
                        result[i].BuyerId = jArray[i].Value<string>("buyerId");
                        result[i].TotalPrice = jArray[i].Value<double>("orderTotalPrice");
                    }

                    return result;
                }
                else
                {
                    return new DHOrder[0];
                }
            }
            else
            {
                throw new ApiException(Lang.ApiUnknownExceptionMessage);
            }
        }

        /// <summary>
        /// Loads the products of an existing order from version 1.0 of the product method, keyed by
        /// the order's OrderKey. Each product is linked back to ownerOrder through its constructor.
        /// </summary>
        [AutoLoginAttribute("CurrentShop")]
        public DHOrderProduct[] GetOrderProduct(DHOrder ownerOrder)
        {
            var datas = Helper.CreateSystemDatas("dh.order.product.get", "1.0", CurrentShop.AccessToken);
            datas.Add("rfxid", ownerOrder.OrderKey);

            var json = Helper.AccessApi(datas, HttpMethod.Get);
            JToken jToken = null;
            if (json.TryGetValue("lstProductDTO", out jToken))
            {
                // The present value is cast directly to JArray, so a non-array value raises
                // InvalidCastException rather than ApiException. An empty array gives an empty
                // result.
                JArray jArray = (JArray)jToken;
                var result = new DHOrderProduct[jArray.Count];
                for (int i = 0; i < result.Length; i++)
                {
                    result[i] = new DHOrderProduct(ownerOrder);
                    result[i].ProductKey = jArray[i].Value<string>("rfxproductid");
                    result[i].ProductId = jArray[i].Value<long>("itemcode");
                    result[i].GrossWeight = jArray[i].Value<double>("grossweight");

                    // Cuts the URL just before the "/1.thumb.jpg" suffix. For example,
                    // ".../abc/1.thumb.jpg" becomes ".../abc". A URL without the suffix, or one
                    // where it starts at index 0, is kept unchanged, and a null URL stays null.
                    string imageUrl = jArray[i].Value<string>("imageurl");
                    if (imageUrl != null)
                    {
                        // 将image转为原图，不然图片太小
                        int index = imageUrl.IndexOf("/1.thumb.jpg");
                        if (index > 0)
                            imageUrl = imageUrl.Substring(0, index);
                    }
                    result[i].ImageUrl = imageUrl;
                    result[i].Length = jArray[i].Value<double>("length");
                    result[i].Lots = jArray[i].Value<int>("lots");
                    // measureid arrives as text and Convert.ToInt64 turns it into a number. A null
                    // string gives 0, and non-numeric text throws FormatException.
                    result[i].MeasureId = Convert.ToInt64(jArray[i].Value<string>("measureid"));
                    result[i].PackingQuantity = jArray[i].Value<long>("packingquantity");
                    result[i].ProductDiscount = jArray[i].Value<double>("productdiscount");
                    result[i].ProductName = jArray[i].Value<string>("productname");
                    result[i].Quantity = jArray[i].Value<int>("quantity");
                    result[i].Shipcost = jArray[i].Value<double>("shipcost");
                    result[i].ShippingType = jArray[i].Value<string>("shippingtype");
                    result[i].SkuCode = jArray[i].Value<string>("skuCode");
                    result[i].Specification = jArray[i].Value<string>("specification");
                    result[i].SupplierPrice = jArray[i].Value<double>("supplierprice");
                    result[i].TargetPrice = jArray[i].Value<double>("targetprice");
                    result[i].Width = jArray[i].Value<double>("width");
                    result[i].Height = jArray[i].Value<double>("height");

                    var proAttrDTOLst = jArray[i].Value<JArray>("proAttrDTOLst");
                    // Attributes are optional. When the list is missing or empty, ProAttrDTOLst is
                    // not assigned.
                    if (proAttrDTOLst != null && proAttrDTOLst.Count > 0)
                    {
                        var attrs = new DHOrderProductAttr[proAttrDTOLst.Count];
                        for (int j = 0; j < proAttrDTOLst.Count; j++)
                        {
                            attrs[j] = new DHOrderProductAttr();
                            attrs[j].Name = proAttrDTOLst[j].Value<string>("attrName");
                            attrs[j].NameCN = proAttrDTOLst[j].Value<string>("attrNameCn");
                            // The value and its Chinese form come from the nested valDTO object of
                            // each attribute, not from the attribute entry itself.
                            attrs[j].Value = proAttrDTOLst[j]["valDTO"].Value<string>("attrValue");
                            attrs[j].ValueCN = proAttrDTOLst[j]["valDTO"].Value<string>("attrValueCn");
                        }
                        result[i].ProAttrDTOLst = attrs;
                    }
                }


                return result;
            }
            else
                throw new ApiException(Lang.ApiUnknownExceptionMessage);
        }

        /// <summary>
        /// Saves a shipment for an order with tracking number, carrier type and remark. Nothing
        /// from the response is used, and the method returns once Helper.AccessApi returns.
        /// </summary>
        [AutoLoginAttribute("CurrentShop")]
        public void Delivery(long orderId, string trackingNumber, string shippingType, string shippingRemark, DelvieryMode delvieryState)
        {
            var datas = Helper.CreateSystemDatas("dh.order.delivery.save", "2.0", CurrentShop.AccessToken);
            // Indexer assignment replaces any value already under the key instead of adding a
            // second entry.
            datas["deliveryRemark"] = shippingRemark;
            // The mode is sent as the enum's byte value in text, so a member with value 2 is sent
            // as "2".
            datas["deliveryState"] = ((byte)delvieryState).ToString();
            datas["orderNo"] = orderId.ToString();
            datas["shippingType"] = shippingType;
            datas["deliveryNo"] = trackingNumber;

            var json = Helper.AccessApi(datas);
        }


        # region API2.0
        /// <summary>
        /// 获取订单列表
        /// </summary>
        /// <param name="startDate">根据订单创建时间（支付时间）查询的开始时间</param>
        /// <param name="endDate">根据订单创建时间（支付时间）查询的结束时间</param>
        /// <param name="orderNo">订单编号</param>
        /// <param name="itemCode">商品编码</param>
        /// <param name="orderStatus">订单状态</param>
        /// <param name="trackNo">物流号</param>
        /// <returns>订单列表</returns>
        [AutoLoginAttribute("CurrentShop")]
        public DHOrder2[] GetOrderList2(DateTime startDate, DateTime endDate, long? orderNo = null, long? itemCode = null,
            string orderStatus = null, string trackNo = null)
        {
            // Version 1.2 of the list method takes full timestamps, unlike GetOrderList, which
            // rounds to whole days. Each optional filter is sent only when given.
            var datas = Helper.CreateSystemDatas("dh.order.list.get", "1.2", CurrentShop.AccessToken);
            datas.Add("startDate", startDate.ToString("yyyy-MM-dd HH:mm:ss"));
            datas.Add("endDate", endDate.ToString("yyyy-MM-dd HH:mm:ss"));
            // These are lifted comparisons: a null orderNo or itemCode compares false with 0 and
            // is skipped, and so are zero and negative values.
            if (orderNo > 0)
                datas.Add("orderNo", orderNo.ToString());

            if (itemCode > 0)
                datas.Add("itemCode", itemCode.ToString());

            if (!string.IsNullOrWhiteSpace(trackNo))
                datas.Add("trackNo", trackNo);
            // orderStatus is passed through as the given text, not as the DHOrderStatus enum. Null
            // or whitespace sends no filter.
            if (!string.IsNullOrWhiteSpace(orderStatus))
                datas.Add("orderStatus", orderStatus);

            var json = Helper.AccessApi(datas);
            JToken jToken = null;
            // A missing rfxlist2 throws. A present list that is empty or not an array returns
            // null, not the empty array GetOrderList returns.
            if (json.TryGetValue("rfxlist2", out jToken))
            {
                JArray jArray = jToken as JArray;
                if (jArray != null && jArray.Count > 0)
                {
                    var result = new DHOrder2[jArray.Count];
                    for (int i = 0; i < jArray.Count; i++)
                    {

                        // In this version dates arrive as nullable numbers, so an absent field
                        // reaches Helper.ToDateTime as null.
                        result[i] = new DHOrder2
                        {
                            BuyerConfirmDate = Helper.ToDateTime(jArray[i].Value<long?>("buyerConfirmDate")),
                            Buyerid = jArray[i].Value<string>("buyerid"),
                            BuyerNickname = jArray[i].Value<string>("buyerNickname"),
                            CancelDate = Helper.ToDateTime(jArray[i].Value<long?>("cancelDate")),
                            Country = jArray[i].Value<string>("country"),
                            DeliveryDate = Helper.ToDateTime(jArray[i].Value<long?>("deliveryDate")),
                            DeliveryDeadline = Helper.ToDateTime(jArray[i].Value<long?>("deliveryDeadline")),
                            OrderNo = jArray[i].Value<long>("orderNo"),
                            OrderPrice = jArray[i].Value<long>("orderPrice"),
                            OrderRemark = jArray[i].Value<string>("orderRemark"),
                            OrderStatusId = jArray[i].Value<string>("orderStatusId"),
                            Paydate = Helper.ToDateTime(jArray[i].Value<long?>("paydate")),
                            StartedDate = Helper.ToDateTime(jArray[i].Value<long?>("startedDate")),
                            ToAccountDate = Helper.ToDateTime(jArray[i].Value<long?>("toAccountDate")),
                        };
                    }
                    return result;
                }
                else
                    return null;
            }
            else
                throw new ApiException(Lang.ApiUnknownExceptionMessage);
        }

        /// <summary>
        /// 获取订单详细信息
        /// </summary>
        /// <param name="order">父级订单</param>
        [AutoLoginAttribute("CurrentShop")]
        public void GetOrderDetail2(DHOrder order, bool isDownloadSelect)
        {
            // Fills an existing DHOrder from version 2.0 of the detail method, looked up by
            // order.OrderId. String dates are parsed with the ToDateTime extension.
            var datas = Helper.CreateSystemDatas("dh.order.get", "2.0", CurrentShop.AccessToken);
            datas.Add("orderNo", order.OrderId.ToString());

            var json = Helper.AccessApi(datas, HttpMethod.Get);

            // Every mapping step sits inside the try, so a missing field or bad cast becomes the
            // generic ApiException and the original exception is dropped. Fields assigned before
            // the failure stay on the order.
            try
            {
                order.Status = (DHOrderStatus)json.Value<int>("orderStatus");
                order.Shipcost = json.Value<double>("shippingCost");
                order.ShippingType = json.Value<string>("shippingType");
                order.StartedDate = json.Value<string>("startedDate").ToDateTime();
                order.PayDate = json.Value<string>("payDate").ToDateTime();
                order.ProcessingTime = json.Value<string>("deliveryDeadline").ToDateTime();
                order.Remark = json.Value<string>("orderRemark");
                order.DeliverTime = json.Value<string>("deliveryDate").ToDateTime();

                // When isDownloadSelect is true the receiver is left untouched. Otherwise
                // orderContact must be present and order.Receiver must already exist, or the catch
                // turns the failure into ApiException.
                if (!isDownloadSelect)
                {
                    var jToken = json.Value<JToken>("orderContact");
                    order.Receiver.AddressLine2 = jToken.Value<string>("addressLine2");
                    order.Receiver.FirstName = jToken.Value<string>("firstName");
                    order.Receiver.LastName = jToken.Value<string>("lastName");
                    order.Receiver.AddressLine1 = jToken.Value<string>("addressLine1");
                    order.Receiver.City = jToken.Value<string>("city");
                    order.Receiver.State = jToken.Value<string>("state");
                    order.Receiver.Country = jToken.Value<string>("country");
                    order.Receiver.PostalCode = jToken.Value<string>("postalcode");
                    order.Receiver.Tel = jToken.Value<string>("telephone");
                    order.Receiver.Email = jToken.Value<string>("email");
                }

                // Only the first delivery record is used. Its newDeliveryNo wins when it has text;
                // otherwise deliveryNo is used, so newDeliveryNo "" with deliveryNo "X1" gives
                // "X1". With no deliveries the tracking number is not changed.
                var jArray = json.Value<JArray>("orderDeliveryList");
                if (jArray != null && jArray.Any())
                {
                    var s = jArray[0].Value<string>("newDeliveryNo");
                    if (string.IsNullOrWhiteSpace(s))
                        order.TrackingNumber = jArray[0].Value<string>("deliveryNo");
                    else
                        order.TrackingNumber = s;
                }
            }
            catch (Exception)
            {
                throw new ApiException(Lang.ApiUnknownExceptionMessage);
            }
        }

        # endregion API2.0


        #region Fix API1.0
        /// <summary>
        /// 获取完整的订单信息
        /// </summary>
        /// <param name="order"></param>
        [AutoLoginAttribute("CurrentShop")]
        public void GetFullOrder(DHOrder order)
        {
            // Fills the order from version 1.0 of the detail method, with the number sent as
            // rfxno. Dates here are numeric and go through Helper.ToDateTime, unlike the string
            // dates in GetOrderDetail2.
            var datas = Helper.CreateSystemDatas("dh.order.get", "1.0", CurrentShop.AccessToken);
            datas.Add("rfxno", order.OrderId.ToString());

            var json = Helper.AccessApi(datas, HttpMethod.Get);
            JToken jToken = null;
            // The payload may sit under rfxVo or rfxDto. rfxVo is tried first, and ApiException is
            // thrown only when both are missing.
            if (json.TryGetValue("rfxVo", out jToken) || json.TryGetValue("rfxDto", out jToken))
            {
                // This mapping is not wrapped in a try, so a bad field raises its own Json.NET
                // exception instead of ApiException.
                order.Status = (DHOrderStatus)jToken.Value<int>("rfxstatusid");
                order.Save = jToken.Value<double>("rfxsave");
                order.Shipcost = jToken.Value<double>("shipcost");
                order.ShippingType = jToken.Value<string>("shippingtype");
                order.StartedDate = Helper.ToDateTime(jToken.Value<long?>("starteddate"));
                order.PayDate = Helper.ToDateTime(jToken.Value<long?>("paydate"));
                order.PayConfirmDate = Helper.ToDateTime(jToken.Value<long?>("payConfirmDate"));
                order.ProcessingTime = Helper.ToDateTime(jToken.Value<long?>("processingtime"));
                order.BuyerCoDate = Helper.ToDateTime(jToken.Value<long?>("buyerCoDate"));
                order.Remark = jToken.Value<string>("rfxremark");
                order.TotalPrice = jToken.Value<double>("totalpriceofproduct");
                order.BuyerId = jToken.Value<string>("buyerid");
                order.DeliverTime = Helper.ToDateTime(jToken.Value<long?>("delivertime"));
            }
            else
                throw new ApiException(Lang.ApiUnknownExceptionMessage);
        }


        #endregion Fix API1.0

        /// <summary>
        /// Returns a new DHOrderDetail2 built from version 1.1 of the detail method, instead of
        /// filling an existing order.
        /// </summary>
        [AutoLoginAttribute("CurrentShop")]
        public DHOrderDetail2 GetOrderDetail2(long orderNo)
        {
            // Zero and negative numbers are rejected before any request is sent.
            if (orderNo <= 0)
                throw new ArgumentOutOfRangeException("orderNo");

            var datas = Helper.CreateSystemDatas("dh.order.get", "1.1", CurrentShop.AccessToken);
            datas["orderNo"] = orderNo.ToString();

            var json = Helper.AccessApi(datas, HttpMethod.Get);
            JToken jToken = null;
            if (json.TryGetValue("orderDetailVO", out jToken))
            {

                // Contact info and the delivery list are built by the helpers below. OrderNo comes
                // from the argument, not the response, and the nullable price fields stay null
                // when absent.
                return new DHOrderDetail2
                {
                    ActualPrice = jToken.Value<double?>("actualPrice"),
                    CommissionAmount = jToken.Value<double?>("commissionAmount"),
                    OrderContactinfoDTO = GetContactinfo(jToken["orderContactinfoDTO"]),
                    OrderDeliveryList = GetDeliveryList(jToken["orderDeliveryList"]),
                    OrderNo = orderNo,
                    OrderStatusId = jToken.Value<string>("orderStatusId"),
                    OrderTotalPrice = jToken.Value<double?>("orderTotalPrice"),
                    ProdTotalPrice = jToken.Value<double?>("prodTotalPrice"),
                    ShippingCost = jToken.Value<double?>("shippingCost"),
                    ShippingType = jToken.Value<string>("shippingType"),
                };
            }
            else
                throw new ApiException(Lang.ApiUnknownExceptionMessage);
        }

        # region GetOrderDetail2 Helper
        /// <summary>
        /// Converts the delivery array into a read-only collection. A missing, non-array or empty
        /// value yields null rather than an empty collection, so OrderDeliveryList has to be
        /// checked for null.
        /// </summary>
        private System.Collections.ObjectModel.ReadOnlyCollection<DHOrderDelivery2> GetDeliveryList(JToken jToken)
        {
            JArray jArray = jToken as JArray;
            if (jArray != null && jArray.Count > 0)
            {
                var result = new DHOrderDelivery2[jArray.Count];
                for (int i = 0; i < result.Length; i++)
                {
                    result[i] = new DHOrderDelivery2
                    {
                        ComplaintStatus = jArray[i].Value<string>("complaintStatus"),
                        Enterdate = Helper.ToDateTime(jArray[i].Value<long?>("enterdate")),
                        NewRemark = jArray[i].Value<string>("newRemark"),
                        NewShippingtype = jArray[i].Value<string>("newShippingtype"),
                        NewTrackno = jArray[i].Value<string>("newTrackno"),
                        ProcessingResults = jArray[i].Value<string>("processingResults"),
                        Remark = jArray[i].Value<string>("remark"),
                        Shippingtype = jArray[i].Value<string>("shippingtype"),
                        Trackno = jArray[i].Value<string>("trackno"),
                    };
                }
                // The wrapper exposes the array without letting callers add or replace entries
                // through it.
                return new System.Collections.ObjectModel.ReadOnlyCollection<DHOrderDelivery2>(result);
            }
            return null;
        }

        /// <summary>
        /// 获取订单商品（dh.order.product.get 2.0）
        /// </summary>
        /// <param name="orderNo">订单号</param>
        [AutoLoginAttribute("CurrentShop")]
        public DHOrderProduct2[] GetOrderProduct2(long orderNo)
        {
            // Uses version 2.0 of the product method keyed by orderNo, whereas GetOrderProduct
            // uses version 1.0 keyed by OrderKey.
            var datas = Helper.CreateSystemDatas("dh.order.product.get", "2.0", CurrentShop.AccessToken);
            datas["orderNo"] = orderNo.ToString();

            var json = Helper.AccessApi(datas, HttpMethod.Get);
            JToken jToken = null;
            if (!json.TryGetValue("orderProductList", out jToken))
                throw new ApiException(Lang.ApiUnknownExceptionMessage);
            // Select walks the children of the list token, so an empty array gives an empty
            // result. Itemcode is kept as text here, while GetOrderProduct reads itemcode as a
            // long.
            return jToken.Select(p => new DHOrderProduct2
            {
                Grossweight = p.Value<double>("grossweight"),
                Height = p.Value<double>("height"),
                Itemcode = p.Value<string>("itemcode"),
                Length = p.Value<double>("length"),
                ProdCategoryName = p.Value<string>("prodCategoryName"),
                ProductAttrVal = p.Value<string>("productAttrVal"),
                ProductCount = p.Value<long>("productCount"),
                ProductImage = p.Value<string>("productImage"),
                ProductName = p.Value<string>("productName"),
                ProductRemark = p.Value<string>("productRemark"),
                ProductUrl = p.Value<string>("productUrl"),
                SkuCode = p.Value<string>("skuCode"),
                Targetprice = p.Value<double>("targetprice"),
                Width = p.Value<double>("width"),
            }).ToArray();
        }

        /// <summary>
        /// 取消订单的平台合单（DPC 合单）
        /// </summary>
        /// <param name="orderNo">订单号</param>
        /// <param name="reason">取消原因</param>
        [AutoLoginAttribute("CurrentShop")]
        public bool CancelMerge(long orderNo, string reason)
        {
            // Posts the cancel request with its reason and returns true once Helper.AccessApi
            // returns. The response body is not read, so false is never returned.
            var datas = Helper.CreateSystemDatas("dh.order.merge.cancel", "1.0", CurrentShop.AccessToken);
            datas["orderNo"] = orderNo.ToString();
            datas["reason"] = reason;
            Helper.AccessApi(datas, HttpMethod.Post);
            return true;
        }

        /// <summary>
        /// Reads lower-case keys such as addressline1 and tel, which differ from the keys
        /// GetOrderDetail2 reads from orderContact. A null token makes the first Value call throw.
        /// </summary>
        private DHOrderContactinfo2 GetContactinfo(JToken jToken)
        {
            return new DHOrderContactinfo2
            {
                AddressLine1 = jToken.Value<string>("addressline1"),
                AddressLine2 = jToken.Value<string>("addressline2"),
                City = jToken.Value<string>("city"),
                ContactName = jToken.Value<string>("contactName"),
                Country = jToken.Value<string>("country"),
                Email = jToken.Value<string>("email"),
                Firstname = jToken.Value<string>("firstname"),
                Lastname = jToken.Value<string>("lastname"),
                Postalcode = jToken.Value<string>("postalcode"),
                State = jToken.Value<string>("state"),
                Tel = jToken.Value<string>("tel"),
            };
        }

        # endregion GetOrderDetail2 Helper
    }
}
