/*
 * Wraps one shop's logistics calls to a remote API: listing carrier services, confirming a seller
 * shipment, creating warehouse sub-orders, looking up domestic carriers, reading online logistics
 * info and tracking events, listing shipping options for an order, and saving label print data to
 * a file. Every public method builds system parameters from CurrentShop's access token and adds
 * its own values. It then sends them either with WebHelper.UploadData on an API path or with
 * WebHelper.DownloadString on a URI built by SmtApiHelper.GenApiUri. Most replies are parsed into
 * a JObject, checked with CommonData.IsSuccess and mapped by private helpers into entity objects,
 * while two other helpers hand-build the JSON strings for declared products and addresses. A
 * RequestWebException from the transport is rethrown as an ApiException, and CurrentShop, set once
 * here, is the only state the calls share.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using JSON.GTA.Ali.Entity;
using Newtonsoft.Json;
using JSON.GTA.Exceptions;
using JSON.GTA.Ali.IAli;
using Newtonsoft.Json.Linq;
using JSON.GTA.LoginCore;

using JSON.GTA.Entity;
using JSON.GTA.Security.AutoLogin;
using JSON.GTA.Ali.Exceptions;
using JSON.GTA.Utilities;
using JSON.GTA.Ali.Entity.Warehouse;
using System.Collections.ObjectModel;


namespace JSON.GTA.Ali.AliAPI
{
    /// <summary>
    /// 物流服务
    /// </summary>
    [Authorize]
    public class Logistics : ContextBoundObject, JSON.GTA.Ali.IAli.ILogistics, JSON.GTA.Ali.IAli.IBaseAliAPI
    {
        /// <summary>
        /// 初始化一个<see cref="Logistics"/>类型的新实例
        /// </summary>
        public Logistics(ONLINE_SHOP currentShop)
        {
            // The shop is stored as given; each call later reads its SHOP_AccessToken when
            // building parameters, and the AutoLogin attributes name this property.
            this.CurrentShop = currentShop;
        }

        /// <summary>
        /// 获取当前店铺
        /// </summary>
        public ONLINE_SHOP CurrentShop { get; private set; }

        /// <summary>
        /// 获取物流服务列表
        /// </summary>
        /// <returns>返回物流服务列表</returns>
        [RetryIfError]
        [AutoLogin("CurrentShop")]
        public IList<JSON.GTA.Ali.Entity.Logistics> GetLogistics()
        {
            // Sent with only the system parameters, so the list depends on the shop's token alone.
            string apiPath = "api.listLogisticsService";

            try
            {
                Dictionary<string, string> parameters = SmtApiHelper.GenSystemParameters(CurrentShop.SHOP_AccessToken);

                string responseXml = WebHelper.UploadData(apiPath, parameters);

                JObject response = JsonConvert.DeserializeObject<JObject>(responseXml);

                // Null is returned both when IsSuccess reports failure and when "result" is not a
                // JSON array, so a caller cannot tell those two cases apart from the value.
                if (CommonData.IsSuccess(response, true))
                {
                    JArray resultJArray = response["result"] as JArray;
                    if (resultJArray != null)
                    {
                        var resultList = new List<JSON.GTA.Ali.Entity.Logistics>();
                        // Each entry is expected to carry all seven fields read below; every
                        // mapped entry is marked Is_Server = true regardless of the reply.
                        foreach (JToken logisTicsTemp in resultJArray)
                        {
                            var logisTicsTemp1 = new JSON.GTA.Ali.Entity.Logistics();
                            logisTicsTemp1.RecommendOrder = logisTicsTemp["recommendOrder"].ToString();
                            logisTicsTemp1.TrackingNoRegex = logisTicsTemp["trackingNoRegex"].ToString();
                            logisTicsTemp1.Logistics_Company = logisTicsTemp["logisticsCompany"].ToString();
                            // Day counts go through int.Parse on their text, so 3 or "3" gives 3,
                            // while "3.5" throws FormatException, which is not caught here because
                            // only RequestWebException is handled.
                            logisTicsTemp1.MinProcessDay = int.Parse(logisTicsTemp["minProcessDay"].ToString());
                            logisTicsTemp1.MaxProcessDay = int.Parse(logisTicsTemp["maxProcessDay"].ToString());
                            logisTicsTemp1.Display_Name = logisTicsTemp["displayName"].ToString();
                            logisTicsTemp1.Service_Name = logisTicsTemp["serviceName"].ToString();
                            logisTicsTemp1.Is_Server = true;
                            resultList.Add(logisTicsTemp1);
                        }
                        return resultList;
                    }
                }
            }
            catch (RequestWebException ex)
            {
                // The transport error's Description is preferred and Message is used when
                // Description is null or empty; the original exception is kept as inner and
                // APIErrorHander.ParseException is passed along. Most methods below repeat this
                // pattern.
                ApiException newResponseException = new ApiException(string.IsNullOrEmpty(ex.Description) ? ex.Message : ex.Description, ex, APIErrorHander.ParseException);
                throw newResponseException;
            }

            return null;
        }

        /// <summary>
        /// 填写物流单号
        /// </summary>
        /// <param name="orderId">交易订单Id</param>
        /// <param name="serviceName">物流服务名称</param>
        /// <param name="logisticsNo">物流号</param>
        /// <param name="sendType">发货类型  部分发货-partial_send 全部发货-all</param>
        /// <param name="description">备注附言</param>
        /// <param name="trackingWebsite">线上物流查询URL</param>
        /// <returns>物流发货是否成功</returns>
        [RetryIfError]
        [AutoLogin("CurrentShop")]
        public bool SellerShipment(long orderId, string serviceName, string logisticsNo, SendType sendType, string description, string trackingWebsite = null)
        {
            string apiPath = "api.sellerShipment";
            try
            {
                Dictionary<string, string> parameters = SmtApiHelper.GenSystemParameters(CurrentShop.SHOP_AccessToken);
                // trackingWebsite defaults to null and is stored as is, so the key is present in
                // the parameters even when no URL was given.
                parameters["trackingWebsite"] = trackingWebsite;
                parameters["serviceName"] = serviceName;
                parameters["logisticsNo"] = logisticsNo;
                parameters["description"] = description;
                // The sent value is the enum member's name in lower case, so a member named All
                // goes out as "all"; member names have to match the API's values apart from case.
                parameters["sendType"] = sendType.ToString().ToLower();
                // The trade order id travels under the key outRef.
                parameters["outRef"] = orderId.ToString();

                string responseXml = WebHelper.UploadData(apiPath, parameters);

                JObject response = JsonConvert.DeserializeObject<JObject>(responseXml);
                // The result is just what IsSuccess reports; no field of the reply body is read.
                return CommonData.IsSuccess(response, true);
            }
            catch (RequestWebException ex)
            {
                ApiException newResponseException = new ApiException(string.IsNullOrEmpty(ex.Description) ? ex.Message : ex.Description, ex, APIErrorHander.ParseException);
                throw newResponseException;
            }
        }

        /// <summary>
        /// 创建全托管子订单
        /// </summary>
        /// <param name="sender">发件人</param>
        /// <param name="pickup">提货信息，null表示不上门取货</param>
        /// <param name="warehouseOrder">子订单信息</param>
        /// <returns></returns>
        [AutoLogin("CurrentShop")]
        public long CreateWarehouseOrder(JSON.GTA.Ali.Entity.Warehouse.Address sender, ChineseAddress pickup, WarehouseOrder warehouseOrder)
        {
            // Unlike the other public calls, this method carries no RetryIfError attribute.
            string apiPath = "api.createWarehouseOrder";
            try
            {

                Dictionary<string, string> parameters = SmtApiHelper.GenSystemParameters(CurrentShop.SHOP_AccessToken);

                parameters["tradeOrderId"] = warehouseOrder.TradeOrderId.ToString();//交易Id
                // The trade order source is fixed to ESCROW for every warehouse order.
                parameters["tradeOrderFrom"] = "ESCROW";
                parameters["warehouseCarrierService"] = warehouseOrder.WarehouseCarrierService;
                parameters["domesticLogisticsCompanyId"] = warehouseOrder.DomesticLogisticsCompanyId.ToString();
                // Free-text values are passed through CommonData.JavaScriptStringEncode before
                // being sent.
                parameters["domesticLogisticsCompany"] = CommonData.JavaScriptStringEncode(warehouseOrder.DomesticLogisticsCompany);
                parameters["domesticTrackingNo"] = CommonData.JavaScriptStringEncode(warehouseOrder.DomesticTrackingNo);
                // Declared products travel as a JSON array string; a null or empty collection
                // becomes "[]".
                parameters["declareProductDTOs"] = GetDeclareProductsJson(warehouseOrder.DeclareProducts);
                //地址参数
                //收件人
                if (warehouseOrder.IsPickup)//上门取货
                {
                    // Only when IsPickup is true does the pickup argument reach the address data.
                    parameters["addressDTOs"] = GetAddressDTOsData(warehouseOrder.Receiver, sender, pickup);
                }
                else//自主送货
                {
                    // Here pickup is dropped even if a non-null value was passed, so the address
                    // object holds only receiver and sender.
                    parameters["addressDTOs"] = GetAddressDTOsData(warehouseOrder.Receiver, sender, null);
                }
                string responseXml = WebHelper.UploadData(apiPath, parameters);

                // The as cast yields null when the text is valid JSON but not an object.
                JObject response = JsonConvert.DeserializeObject(responseXml) as JObject;
                try
                {
                    if (CommonData.IsSuccess(response, true))
                    {
                        // On success the new order's id is read from result.warehouseOrderId as a
                        // long.
                        return response["result"].Value<long>("warehouseOrderId");
                    }
                    else
                    {
                        // On failure the whole raw response text becomes the exception's message,
                        // which lets the agreement check below search it.
                        string ex = responseXml;
                        var newResponseException = new ApiException(responseXml, null, ex);
                        throw newResponseException;
                    }
                }
                catch (ApiException ex)
                {
                    // Any ApiException raised inside the inner try, including the one built just
                    // above, is checked for this case-sensitive text; a match becomes
                    // NotSignedShippingFeeAgreementException and anything else is rethrown.
                    if (ex.Message.IndexOf("please signing the Shipping Fee agreement!") != -1)
                    {
                        throw new NotSignedShippingFeeAgreementException();
                    }
                    else
                    {
                        throw ex;
                    }
                }

            }
            catch (RequestWebException ex)
            {
                // Unlike the shared pattern, a missing Description yields an ApiException with
                // null as its third argument; ParseException is passed only when a Description
                // exists.
                if (string.IsNullOrEmpty(ex.Description))
                {
                    throw new ApiException(ex.Message, ex, null);
                }
                else
                {
                    throw new ApiException(ex.Description, ex, APIErrorHander.ParseException);
                }
            }
        }
        /// <summary>
        /// 拼接申报商品的Json数据
        /// </summary>
        /// <param name="declareProducts"></param>
        /// <returns></returns>
        private string GetDeclareProductsJson(ObservableCollection<DeclareProduct> declareProducts)
        {
            // A null or empty collection short-circuits to an empty JSON array, so the caller
            // always gets valid array text.
            if (declareProducts == null || declareProducts.Count == 0)
            {
                return "[]";
            }
            StringBuilder builder = new StringBuilder();
            builder.Append("[");
            // count tracks position so a comma follows every object except the last; with three
            // products, commas follow the first and second.
            int count = 0;
            foreach (DeclareProduct declareProduct in declareProducts)
            {
                count++;
                builder.Append("{");
                builder.AppendFormat("\"categoryCnDesc\":\"{0}\",", CommonData.JavaScriptStringEncode(declareProduct.CategoryCnDesc));
                builder.AppendFormat("\"categoryEnDesc\":\"{0}\",", CommonData.JavaScriptStringEncode(declareProduct.CategoryEnDesc));
                // The battery flag is written as 1 or 0, not as a JSON boolean.
                builder.AppendFormat("\"isContainsBattery\":{0},", declareProduct.IsContainsBattery ? 1 : 0);
                // The "0.##" format keeps at most two decimals and drops trailing zeros: 12.5
                // gives 12.5, 3.456 gives 3.46 and 10 gives 10.
                builder.AppendFormat("\"productDeclareAmount\":{0:0.##},", declareProduct.ProductDeclareAmount);
                // Products not of the current order are sent with productId 0.
                builder.AppendFormat("\"productId\":{0},", declareProduct.IsCurrentOrder ? declareProduct.ProductId : 0);
                builder.AppendFormat("\"productNum\":{0},", declareProduct.ProductNum);
                builder.AppendFormat("\"hsCode\":\"{0}\",", declareProduct.HsCode);
                // Weight keeps at most three decimals, so 0.1234 gives 0.123; as the last field it
                // has no trailing comma.
                builder.AppendFormat("\"productWeight\":{0:0.###}", declareProduct.ProductWeight);
                builder.Append("}");
                if (count < declareProducts.Count)
                {
                    builder.Append(",");
                }
            }
            builder.Append("]");
            return builder.ToString();
        }
        /// <summary>
        /// 获取地址数据
        /// </summary>
        /// <param name="receiver"></param>
        /// <param name="sender"></param>
        /// <param name="pickup"></param>
        /// <returns></returns>
        private string GetAddressDTOsData(JSON.GTA.Ali.Entity.Warehouse.Address receiver, JSON.GTA.Ali.Entity.Warehouse.Address sender, ChineseAddress pickup)
        {
            // Builds the addressDTOs value as a JSON object with "receiver" and "sender" and, when
            // pickup is non-null, "pickup"; receiver and sender have their properties read
            // directly, so both must be non-null.
            StringBuilder builder = new StringBuilder();
            builder.Append("{");
            builder.Append("\"receiver\":{");
            builder.AppendFormat("\"city\":\"{0}\",", CommonData.JavaScriptStringEncode(receiver.City));
            builder.AppendFormat("\"country\":\"{0}\",", CommonData.JavaScriptStringEncode(receiver.Country));
            builder.AppendFormat("\"email\":\"{0}\",", CommonData.JavaScriptStringEncode(receiver.Email));
            // The receiver block carries fax, which the sender block below does not.
            builder.AppendFormat("\"fax\":\"{0}\",", CommonData.JavaScriptStringEncode(receiver.Fax));
            builder.AppendFormat("\"mobile\":\"{0}\",", CommonData.JavaScriptStringEncode(receiver.Mobile));
            builder.AppendFormat("\"name\":\"{0}\",", CommonData.JavaScriptStringEncode(receiver.Name));
            builder.AppendFormat("\"phone\":\"{0}\",", CommonData.JavaScriptStringEncode(receiver.Phone));
            builder.AppendFormat("\"postcode\":\"{0}\",", CommonData.JavaScriptStringEncode(receiver.Postcode));
            builder.AppendFormat("\"province\":\"{0}\",", CommonData.JavaScriptStringEncode(receiver.Province));
            builder.AppendFormat("\"streetAddress\":\"{0}\",", CommonData.JavaScriptStringEncode(receiver.StreetAddress));
            builder.AppendFormat("\"trademanageId\":\"{0}\"", CommonData.JavaScriptStringEncode(receiver.TrademanageId));
            builder.Append("},");//receiver结束
            //发件人
            builder.Append("\"sender\":{");
            builder.AppendFormat("\"city\":\"{0}\",", CommonData.JavaScriptStringEncode(sender.City));
            builder.AppendFormat("\"country\":\"{0}\",", CommonData.JavaScriptStringEncode(sender.Country));
            builder.AppendFormat("\"email\":\"{0}\",", CommonData.JavaScriptStringEncode(sender.Email));
            builder.AppendFormat("\"mobile\":\"{0}\",", CommonData.JavaScriptStringEncode(sender.Mobile));
            builder.AppendFormat("\"name\":\"{0}\",", CommonData.JavaScriptStringEncode(sender.Name));
            builder.AppendFormat("\"phone\":\"{0}\",", CommonData.JavaScriptStringEncode(sender.Phone));
            builder.AppendFormat("\"postcode\":\"{0}\",", CommonData.JavaScriptStringEncode(sender.Postcode));
            builder.AppendFormat("\"province\":\"{0}\",", CommonData.JavaScriptStringEncode(sender.Province));
            builder.AppendFormat("\"streetAddress\":\"{0}\",", CommonData.JavaScriptStringEncode(sender.StreetAddress));
            builder.AppendFormat("\"trademanageId\":\"{0}\"", CommonData.JavaScriptStringEncode(sender.TrademanageId));
            // The sender's closing brace depends on this branch: with pickup it is closed here
            // with "}," and the later brace closes pickup; without pickup that later brace closes
            // sender, giving {"receiver":{...},"sender":{...}}.
            if (pickup != null)
            {
                builder.Append("},");//sender结束\
                //提货信息
                builder.Append("\"pickup\":{");
                // Only the pickup block carries county.
                builder.AppendFormat("\"county\":\"{0}\",", CommonData.JavaScriptStringEncode(pickup.County));
                builder.AppendFormat("\"city\":\"{0}\",", CommonData.JavaScriptStringEncode(pickup.City));
                builder.AppendFormat("\"country\":\"{0}\",", CommonData.JavaScriptStringEncode(pickup.Country));
                builder.AppendFormat("\"name\":\"{0}\",", CommonData.JavaScriptStringEncode(pickup.Name));
                builder.AppendFormat("\"phone\":\"{0}\",", CommonData.JavaScriptStringEncode(pickup.Phone));
                builder.AppendFormat("\"postcode\":\"{0}\",", CommonData.JavaScriptStringEncode(pickup.Postcode));
                builder.AppendFormat("\"province\":\"{0}\",", CommonData.JavaScriptStringEncode(pickup.Province));
                // The pickup's Street property is written under the streetAddress key used by the
                // other blocks.
                builder.AppendFormat("\"streetAddress\":\"{0}\",", CommonData.JavaScriptStringEncode(pickup.Street));
                // The pickup's trademanageId is always sent as an empty string.
                builder.AppendFormat("\"trademanageId\":\"{0}\"", string.Empty);
            }
            builder.Append("}");//pickup结束
            // This brace closes the outer object in both branches.
            builder.Append("}");
            return builder.ToString();
        }
        /// <summary>
        /// 查询仓库支持的国内快递公司
        /// </summary>
        /// <returns></returns>
        [RetryIfError]
        [AutoLogin("CurrentShop")]
        public List<WlbDomesticLogistics> QureyWlbDomesticLogisticsCompany()
        {
            // Parameters are encoded into the URI and fetched with DownloadString; the URI is
            // built before the try so the catch can attach it to the error.
            Dictionary<string, string> parameters = SmtApiHelper.GenSystemParameters(CurrentShop.SHOP_AccessToken);
            string apiUri = SmtApiHelper.GenApiUri("api.qureyWlbDomesticLogisticsCompany", parameters);
            try
            {
                string getResult = WebHelper.DownloadString(apiUri);
                JObject response = JsonConvert.DeserializeObject(getResult) as JObject;
                if (CommonData.IsSuccess(response, true))
                {
                    List<WlbDomesticLogistics> wlbs = new List<WlbDomesticLogistics>();
                    // The result token is turned back into text and parsed again as a JArray
                    // before its entries are read.
                    JArray result = JsonConvert.DeserializeObject<JArray>(response["result"].ToString());
                    foreach (JToken jToken in result)
                    {
                        // Absent fields fall back to an empty name, companyId 0 and an empty code;
                        // a present companyId must be integer text, so "100" gives 100 and
                        // anything else makes long.Parse throw.
                        var name = "";
                        if (jToken["name"] != null) name = jToken["name"].ToString();
                        long companyId = 0;
                        if (jToken["companyId"] != null) companyId = long.Parse(jToken["companyId"].ToString());
                        var companyCode = "";
                        if (jToken["companyCode"] != null) companyCode = jToken["companyCode"].ToString();
                        WlbDomesticLogistics wlb = new WlbDomesticLogistics(companyId, name, companyCode);

                        wlbs.Add(wlb);
                    }
                    return wlbs;
                }
                // Null signals that IsSuccess reported failure.
                return null;
            }
            catch (RequestWebException ex)
            {
                // This wrapper also receives the request URI and a trailing null.
                var exapi = new JSON.GTA.Exceptions.ApiException(string.IsNullOrEmpty(ex.Description) ? ex.Message : ex.Description, ex, APIErrorHander.ParseException, apiUri, null);
                throw exapi;
            }
        }
        /// <summary>
        /// 根据订单ID，拉取线上物流交易订单的物流信息
        /// </summary>
        /// <param name="orderId"></param>
        /// <returns></returns>
        [RetryIfError]
        [AutoLogin("CurrentShop")]
        public LogisticsInfo[] GetOnlineLogisticsInfo(long orderId)
        {
            Dictionary<string, string> parameters = SmtApiHelper.GenSystemParameters(CurrentShop.SHOP_AccessToken);
            parameters.Add("orderId", orderId.ToString());
            string apiUri = SmtApiHelper.GenApiUri("api.getOnlineLogisticsInfo", parameters);
            try
            {
                string getResult = WebHelper.DownloadString(apiUri);
                JObject response = JsonConvert.DeserializeObject(getResult) as JObject;
                if (CommonData.IsSuccess(response, true))
                {
                    // A present but empty "result" array yields an empty array, while a missing or
                    // non-array result yields null.
                    JArray result = response.Value<JArray>("result");
                    if (result != null)
                    {
                        var logisticsInfo = new List<LogisticsInfo>();
                        foreach (var jToken in result)
                        {
                            // Each entry is mapped independently by PraseLogisticsInfo, keeping
                            // the reply's order.
                            logisticsInfo.Add(PraseLogisticsInfo(jToken));
                        }
                        return logisticsInfo.ToArray();
                    }
                }
                return null;
            }
            catch (RequestWebException ex)
            {
                var exapi = new ApiException(string.IsNullOrEmpty(ex.Description) ? ex.Message : ex.Description, ex, APIErrorHander.ParseException, apiUri);
                throw exapi;
            }
        }
        /// <summary>
        /// 解析
        /// </summary>
        /// <param name="jToken"></param>
        /// <returns></returns>
        private static LogisticsInfo PraseLogisticsInfo(JToken jToken)
        {

            LogisticsInfoStatus logisticsStatus;
            // A missing or unrecognised status falls back to INIT; Enum.TryParse here is
            // case-sensitive and also accepts numeric text.
            if (!Enum.TryParse(jToken.Value<string>("logisticsStatus"), out logisticsStatus)) logisticsStatus = LogisticsInfoStatus.INIT;

            var internationalLogisticsType = jToken.Value<string>("internationalLogisticsType");
            var trackingNumber = jToken.Value<string>("internationallogisticsId");
            // For goods still waiting to ship with a blank tracking number, the status's display
            // name from DisplayHelper is put in the tracking number field.
            if (logisticsStatus == LogisticsInfoStatus.TO_BE_SEND_GOODS && string.IsNullOrWhiteSpace(trackingNumber)) trackingNumber = DisplayHelper.GetDisplayName(logisticsStatus);

            // Value<long> gives 0 when the key is absent.
            var orderId = jToken.Value<long>("orderId");
            var onlineLogisticsId = jToken.Value<long>("onlineLogisticsId");
            var logisticsSource = jToken.Value<string>("lpNumber");
            var channelCode = jToken.Value<string>("channelCode");
            return new LogisticsInfo(onlineLogisticsId, orderId, logisticsStatus, internationalLogisticsType, trackingNumber, logisticsSource, channelCode);
        }

        /// <summary>
        /// 查询物流跟踪信息
        /// </summary>
        /// <param name="serviceName">物流服务名称</param>
        /// <param name="logisticsNo">物流号</param>
        /// <param name="countryCode">收件地区</param>
        /// <returns>返回物流信息</returns>
        [RetryIfError]
        [AutoLogin("CurrentShop")]
        public LogisticsTrackingResult[] QueryTrackingResult(string serviceName, string logisticsNo, string countryCode, long orderId)
        {
            // A service named Other, in any case, returns null before any request is made.
            if (string.Compare(serviceName, "Other", true) == 0) return null;
            Dictionary<string, string> parameters = SmtApiHelper.GenSystemParameters(CurrentShop.SHOP_AccessToken);
            parameters["serviceName"] = serviceName;
            parameters["logisticsNo"] = logisticsNo;
            // The country code is sent as toArea, origin is fixed to ESCROW and the order id goes
            // as outRef.
            parameters["toArea"] = countryCode;
            parameters["origin"] = "ESCROW";
            parameters["outRef"] = orderId.ToString();
            string apiUri = SmtApiHelper.GenApiUri("api.queryTrackingResult", parameters);
            try
            {
                string getResult = WebHelper.DownloadString(apiUri);
                JObject response = JsonConvert.DeserializeObject(getResult) as JObject;
                if (CommonData.IsSuccess(response, true))
                {
                    // Tracking events are read from the top-level "details" key, not "result".
                    JArray details = response.Value<JArray>("details");
                    // Failure, a missing array and an empty array all return null, so this method
                    // never returns an empty array.
                    if (details != null && details.Count > 0)
                    {
                        // The output array keeps the order of the reply's events.
                        var trackingResults = new LogisticsTrackingResult[details.Count];
                        for (int i = 0; i < details.Count; i++)
                        {
                            trackingResults[i] = GetLogisticsResult(details[i]);
                        }
                        return trackingResults;
                    }
                }
                return null;
            }
            catch (RequestWebException ex)
            {
                // Unlike the other GET-style calls, this wrapper does not receive the request URI.
                var exapi = new JSON.GTA.Exceptions.ApiException(string.IsNullOrEmpty(ex.Description) ? ex.Message : ex.Description, ex, APIErrorHander.ParseException);
                throw exapi;
            }
        }
        /// <summary>
        /// 解析
        /// </summary>
        /// <param name="jToken"></param>
        /// <returns></returns>
        private LogisticsTrackingResult GetLogisticsResult(JToken jToken)
        {
            string eventDesc = jToken.Value<string>("eventDesc");
            DateTime eventDate = Helper.ParseDateTime(jToken.Value<string>("eventDate"));
            string status = jToken.Value<string>("status");
            // Events default to Transport and become Delivery only when status or eventDesc equals
            // "Delivery" in full, ignoring case: "DELIVERY" matches, "Delivered" does not, and a
            // null compares as unequal.
            var logisticsStatus = LogisticsTrackingStatus.Transport;
            if (string.Compare(status, "Delivery", true) == 0 || string.Compare(eventDesc, "Delivery", true) == 0)
            {
                logisticsStatus = LogisticsTrackingStatus.Delivery;
            }
            return new LogisticsTrackingResult(eventDate, eventDesc, logisticsStatus);
        }

        /// <summary>
        /// 获取交易订单可选物流方案(包含在线发货/虚拟发货)
        /// </summary>
        /// <param name="orderId"></param>
        /// <param name="goodsWeight"></param>
        /// <param name="goodsLength"></param>
        /// <param name="goodsWidth"></param>
        /// <param name="goodsHeight"></param>
        /// <returns></returns>
        [AutoLogin("CurrentShop")]
        [RetryIfError]
        public IList<OnlineLogisticsService> GetOnlineLogisticsServiceListByOrderId(long orderId, double? goodsWeight, int? goodsLength, int? goodsWidth, int? goodsHeight)
        {
            Dictionary<string, string> parameters = SmtApiHelper.GenSystemParameters(CurrentShop.SHOP_AccessToken);
            parameters["orderId"] = orderId.ToString();
            // Each dimension is sent only when supplied; a null leaves its key out entirely rather
            // than sending an empty value.
            if (goodsWeight.HasValue) parameters["goodsWeight"] = goodsWeight.ToString();
            if (goodsLength.HasValue) parameters["goodsLength"] = goodsLength.ToString();
            if (goodsWidth.HasValue) parameters["goodsWidth"] = goodsWidth.ToString();
            if (goodsHeight.HasValue) parameters["goodsHeight"] = goodsHeight.ToString();
            string apiUri = SmtApiHelper.GenApiUri("api.getOnlineLogisticsServiceListByOrderId", parameters);
            try
            {
                string getResult = WebHelper.DownloadString(apiUri);
                JObject response = JsonConvert.DeserializeObject(getResult) as JObject;
                if (CommonData.IsSuccess(response, true))
                {
                    JArray jResults = response.Value<JArray>("result");
                    if (jResults != null && jResults.Count > 0)
                    {
                        // Capacity is preset to the reply's count, which is the upper bound after
                        // filtering.
                        List<OnlineLogisticsService> result = new List<OnlineLogisticsService>(jResults.Count);

                        foreach (var jToken in jResults)
                        {
                            // Service id HRB_WLB_RUSTONHEB is skipped, compared ignoring case; a
                            // reply holding only that service gives an empty list.
                            if (string.Compare(jToken.Value<string>("logisticsServiceId"), "HRB_WLB_RUSTONHEB", true) != 0)
                            {
                                result.Add(new OnlineLogisticsService(
                                                                            jToken.Value<string>("logisticsServiceId"),
                                                                            jToken.Value<string>("logisticsServiceName"),
                                                                            jToken.Value<string>("trialResult"),
                                                                            jToken.Value<string>("logisticsTimeliness"),
                                                                            jToken.Value<string>("deliveryAddress")));
                            }
                        }
                        return result;
                    }
                }
                // Failure or an empty result returns an empty array, not null; being an array, the
                // returned IList throws NotSupportedException if a caller tries to add to it.
                return new OnlineLogisticsService[0];
            }
            catch (RequestWebException ex)
            {
                var exapi = new ApiException(string.IsNullOrEmpty(ex.Description) ? ex.Message : ex.Description, ex, APIErrorHander.ParseException, apiUri);
                throw exapi;
            }

        }
        /// <summary>
        /// 获取面单打印信息
        /// </summary>
        /// <param name="trackingNumberList"></param>
        /// <returns></returns>
        [RetryIfError]
        [AutoLogin("CurrentShop")]
        public void GetPrintInfos(string fileName, string[] trackingNumberList)
        {
            Dictionary<string, string> parameters = SmtApiHelper.GenSystemParameters(CurrentShop.SHOP_AccessToken);
            StringBuilder builder = new StringBuilder();
            builder.Append("[");
            // flag is true only before the first item, so commas go between items and never lead.
            bool flag = true;
            foreach (string trackingNumber in trackingNumberList)
            {
                if (flag)
                {
                    flag = false;
                }
                else
                {
                    builder.Append(',');
                }
                // Doubled braces escape literal braces in the format string: "A1" and "B2" give
                // [{"internationalLogisticsId":"A1"},{"internationalLogisticsId":"B2"}], and an
                // empty list gives [].
                builder.AppendFormat("{{\"internationalLogisticsId\":\"{0}\"}}", CommonData.JavaScriptStringEncode(trackingNumber));
            }
            builder.Append(']');
            parameters["warehouseOrderQueryDTOs"] = builder.ToString();
            string apiPath = "api.getPrintInfos";
            try
            {

                // IsSuccess is not consulted; only whether the reply has a non-empty "body"
                // decides the outcome.
                string getResult = WebHelper.UploadData(apiPath, parameters);
                JObject response = JsonConvert.DeserializeObject(getResult) as JObject;
                string getBody = response.Value<string>("body");
                if (!string.IsNullOrEmpty(getBody))
                {
                    // The body is decoded from base64 before the file is opened, so invalid base64
                    // throws FormatException and the target file is neither created nor truncated.
                    byte[] by = Convert.FromBase64String(getBody);
                    // FileMode.Create overwrites an existing file of that name or creates a new
                    // one.
                    using (FileStream file = new FileStream(fileName, FileMode.Create))
                    {
                        file.Write(by, 0, by.Length);
                    }
                }
                else
                {
                    // A missing or empty body raises an ApiException saying there is no valid
                    // tracking number; it is not a RequestWebException, so it passes the catch
                    // below unchanged.
                    throw new ApiException("没有一个有效的物流单号");
                }
            }
            catch (RequestWebException ex)
            {
                var exapi = new ApiException(string.IsNullOrEmpty(ex.Description) ? ex.Message : ex.Description, ex, APIErrorHander.ParseException);
                throw exapi;
            }
        }
    }

}
