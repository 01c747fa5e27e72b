/*
 * Wraps a remote messaging API for one shop: it marks order and buyer messages as read, posts new
 * order and buyer messages, and fetches message lists. Each request starts from system parameters
 * built from the shop's access token, adds its own fields, and sends them through WebHelper.
 * Transport failures of type RequestWebException are rethrown as ApiException. List queries go
 * through three layers: a private method that validates paging and returns the raw JObject, a
 * public overload that turns it into AliMessage objects with the total count, and a public method
 * that loops over every page for one order or buyer.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.Ali.IAli;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;
using JSON.GTA.Utilities;
using JSON.GTA.Security.AutoLogin;
using System.Web;

namespace JSON.GTA.Ali.AliAPI
{
    #region MessageAPI
    [Authorize()]
    public class MessageAPI : ContextBoundObject, IMessageAPI
    {
        /// <summary>
        /// Also the largest pageSize the paged queries accept, and the page size the fetch-all
        /// methods use to work out the page count.
        /// </summary>
        private const int PageSize = 50;    //一次获取50条
        /// <summary>
        /// Stores the shop whose SHOP_AccessToken is read again for every request made through this
        /// instance.
        /// </summary>
        public MessageAPI(ONLINE_SHOP currentShop)
        {
            this.CurrentShop = currentShop;
        }

       /// <summary>
       /// Named as a string in every AutoLogin attribute, so renaming this property also means
       /// changing those attribute arguments.
       /// </summary>
       public ONLINE_SHOP CurrentShop { get; private set; }

        /// <summary>
        /// 更新指定的订单留言为已读
        /// </summary>
        /// <param name="orderId"></param>
        [RetryIfError, AutoLogin("CurrentShop")]
        public void UpdateReadOrderMsg(Int64 orderId)
        {
            // The order id is sent under the key typeId, not orderId, for this endpoint.
            var oOrderData = SmtApiHelper.GenSystemParameters(this.CurrentShop.SHOP_AccessToken);
            oOrderData["typeId"] = orderId.ToString();
            string strApiUri = SmtApiHelper.GenApiUri("api.updateReadOrderMessage", oOrderData);
            try
            {
                // The response body is never inspected; only a RequestWebException counts as
                // failure here.
                string sJsonRep = WebHelper.DownloadString(strApiUri);
            }
            catch (RequestWebException e)
            {
                // Prefers the exception's Description and falls back to its Message when
                // Description is null or empty; the request URI is attached for diagnosis.
                ApiException exp = new ApiException(string.IsNullOrEmpty(e.Description) ? e.Message : e.Description, e, APIErrorHander.ParseException, strApiUri);
                throw exp;
            }
        }


        [AutoLogin("CurrentShop"), RetryIfError]
        public bool AddOrderMsg(Int64 orderId, string content){
            // This endpoint is reached through UploadData with the API name and the parameter map,
            // unlike the read-marking calls, which download a URI built by GenApiUri.
            string sApi = "api.addOrderMessage";
            try
            {
                var oAppCommontData = SmtApiHelper.GenSystemParameters(this.CurrentShop.SHOP_AccessToken);
                oAppCommontData["orderId"] = orderId.ToString();
                oAppCommontData["content"] = content;
                // The raw response text decides the outcome: exactly "0" means success and returns
                // true.
                string strRsUploadData = WebHelper.UploadData(sApi, oAppCommontData);
                //成功返回结果为0，调用方需要注意
                if (strRsUploadData == "0") return true;
                else
                {
                    // Any other reply, including an empty one, goes to ParseException, and the
                    // reply text becomes the ApiException message.
                    var sError = APIErrorHander.ParseException(strRsUploadData);
                    ApiException exp = new ApiException(strRsUploadData, string.Empty, sError);
                    throw exp;
                }
            }
            catch (RequestWebException e)
            {
                // Unlike the URI-based calls, no request URI is attached, because this call never
                // builds one.
                ApiException exp = new ApiException(string.IsNullOrEmpty(e.Description) ? e.Message : e.Description, e, APIErrorHander.ParseException);
                throw exp;
            }
        }


        /// <summary>
        /// 查询订单留言列表
        /// </summary>
        /// <param name="orderId"></param>
        /// <returns></returns>
        [RetryIfError, AutoLogin("CurrentShop")]
        public AliMessage[] QueryOrderMsgList(Int64 orderId)
        {
            // Zero and negative ids are rejected before any request is sent.
            if (orderId <= 0)
            {
                throw new ArgumentOutOfRangeException("orderId");
            }
            int total;
            // Starts at 1 so the first page is always requested; the real page count is only known
            // once the first reply gives the total.
            int totalPage = 1;
            List<AliMessage> ret = new List<AliMessage>();
            for (int i = 1; i <= totalPage; i++)
            {
                AliMessage[] pageResult = this.QueryOrderMsgList(i, PageSize, out total, null, null, orderId);
                if (pageResult != null && pageResult.Length > 0)
                {
                    ret.AddRange(pageResult);
                }
                // Rounds up. With total 120: (120 + 49) / 50 = 3 pages. With total 0: 49 / 50 = 0,
                // so the loop stops after page 1. The count is worked out again after each page,
                // so it follows whatever total the latest reply gave.
                totalPage = (total + PageSize - 1) / PageSize;
            }
            return ret.ToArray();
        }


        /// <summary>
        /// 查询订单留言列表
        /// </summary>
        /// <param name="currentPage"></param>
        /// <param name="pageSize"></param>
        /// <param name="total"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="orderId"></param>
        /// <returns></returns>
        [RetryIfError, AutoLogin("CurrentShop")]
        public AliMessage[] QueryOrderMsgList(int currentPage, int pageSize, out int total, DateTime? startTime, DateTime? endTime, Int64? orderId)
        {
            return ParseMsgList(this.QueryOrderMsgList(currentPage, pageSize, startTime, endTime, orderId), out total);
        }

        /// <summary>
        /// Returns the unparsed reply; the public overload with the out parameter parses it, and
        /// the two overloads differ only by that parameter.
        /// </summary>
        [RetryIfError, AutoLogin("CurrentShop")]
        private JObject QueryOrderMsgList(int currentPage, int pageSize, DateTime? startTime, DateTime? endTime, Int64? orderId)
        {
            if (currentPage <= 0)
            {
                throw new ArgumentOutOfRangeException("currentPage");
            }
            // pageSize must lie in 1..PageSize (50); a larger value is rejected here rather than
            // sent to the API.
            if (pageSize > PageSize || pageSize <= 0)
            {
                throw new ArgumentOutOfRangeException("pageSize");
            }

            var oOrderData = SmtApiHelper.GenSystemParameters(this.CurrentShop.SHOP_AccessToken);
            oOrderData["currentPage"] = currentPage.ToString();
            oOrderData["pageSize"] = pageSize.ToString();

            // Optional filters are added only when they are supplied. Dates use month-first order
            // with a 24-hour clock.
            if (startTime != null)
            {
                oOrderData["startTime"] = ((DateTime)startTime).ToString("MM/dd/yyyy HH:mm:ss");
            }
            if (endTime != null)
            {
                oOrderData["endTime"] = ((DateTime)endTime).ToString("MM/dd/yyyy HH:mm:ss");
            }
            if (orderId != null)
            {
                // Sent under orderId here, while the read-marking call sends the order id under
                // typeId.
                oOrderData["orderId"] = orderId.ToString();
            }

            string strApiUri = SmtApiHelper.GenApiUri("api.queryOrderMsgList", oOrderData);
            //文档里没有说SYP里哪些出错，哪些不出错，所以只有监控HTTP错误
            string strOnlineOrders;
            JObject jsonResult;
            try
            {
                strOnlineOrders = WebHelper.DownloadString(strApiUri);
                // Only RequestWebException is caught, so a reply that is not valid JSON surfaces
                // as a Json.NET exception rather than an ApiException.
                jsonResult = JsonConvert.DeserializeObject<JObject>(strOnlineOrders);
            }
            catch (RequestWebException error)
            {
                ApiException exp = new ApiException(string.IsNullOrEmpty(error.Description) ? error.Message : error.Description, error, APIErrorHander.ParseException, strApiUri);
                throw exp;
            }
            return jsonResult;
        }

    
        ///function:	给某个指定买家在卖家后台中的消息列表中添加一条新的消息
        [AutoLogin("CurrentShop"), RetryIfError]
        public bool AddBuyerMsg(string buyerId, string content)
        {
            // Same flow as AddOrderMsg, except that it sends buyerId instead of orderId and passes
            // null instead of an empty string as the second ApiException argument.
            string sApi = "api.addMessage";
            try
            {
                var oAppCommontData = SmtApiHelper.GenSystemParameters(this.CurrentShop.SHOP_AccessToken);
                oAppCommontData["buyerId"] = buyerId;
                oAppCommontData["content"] = content;
                // "0" is the only reply treated as success; anything else is parsed and thrown.
                string strRsUploadData = WebHelper.UploadData(sApi, oAppCommontData);
                //成功返回结果为0，调用方需要注意
                if (strRsUploadData == "0") return true;
                else
                {
                    var sError = APIErrorHander.ParseException(strRsUploadData);
                    ApiException exp = new ApiException(strRsUploadData, null, sError);
                    throw exp;
                }
            }
            catch (RequestWebException e)
            {
                ApiException exp = new ApiException(string.IsNullOrEmpty(e.Description) ? e.Message : e.Description, e, APIErrorHander.ParseException);
                throw exp;
            }
        }

        ///function:	更新指定的买家留言为已读
        [AutoLogin("CurrentShop"), RetryIfError]
        public void UpdateReadBuyerMsg(Int64 buyerRelationId)
        {
            // The buyer relation id goes under typeId, the same key the order read-marking call
            // uses.
            var oOrderData = SmtApiHelper.GenSystemParameters(this.CurrentShop.SHOP_AccessToken);
            oOrderData["typeId"] = buyerRelationId.ToString();
            string strApiUri = SmtApiHelper.GenApiUri("api.updateReadMessage", oOrderData);
            try
            {
                // The reply is ignored, so success means only that no RequestWebException was
                // raised.
                string sJsonRep = WebHelper.DownloadString(strApiUri);
            }
            catch (RequestWebException e)
            {
                ApiException exp = new ApiException(string.IsNullOrEmpty(e.Description) ? e.Message : e.Description, e, APIErrorHander.ParseException, strApiUri);
                throw exp;
            }
        }

        /// <summary>
        /// 查询与买家的留言
        /// </summary>
        /// <returns></returns>
        [RetryIfError, AutoLogin("CurrentShop")]
        public AliMessage[] QueryBuyerMsgList(string buyerId)
        {
            // Null, empty and whitespace-only ids are all rejected with ArgumentNullException
            // before any paging starts.
            if (string.IsNullOrWhiteSpace(buyerId))
            {
                throw new ArgumentNullException("buyerId");
            }
            //总留言数
            int total;
            int totalPage = 1;
            List<AliMessage> ret = new List<AliMessage>();
            for (int i = 1; i <= totalPage; i++)
            {
                AliMessage[] pageResult = this.QueryBuyerMsgList(i, PageSize, out total, null, null, buyerId);
                if (pageResult != null && pageResult.Length > 0)
                {
                    ret.AddRange(pageResult);
                }
                // Same ceiling division as the order version: a total of 51 gives (51 + 49) / 50 =
                // 2 pages.
                totalPage = (total + PageSize - 1) / PageSize;
            }
            return ret.ToArray();
        }


        /// <summary>
        /// 查询与买家的留言
        /// </summary>
        /// <param name="currentPage"></param>
        /// <param name="pageSize"></param>
        /// <param name="total"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="buyerId"></param>
        /// <returns></returns>
        [RetryIfError, AutoLogin("CurrentShop")]
        public AliMessage[] QueryBuyerMsgList(int currentPage, int pageSize, out int total, DateTime? startTime, DateTime? endTime, string buyerId)
        {
            return ParseMsgList(this.QueryBuyerMsgList(currentPage, pageSize, startTime, endTime, buyerId), out total);
        }

        /// <summary>
        /// Mirrors the private order query, but calls api.queryMessageList and filters by buyerId.
        /// </summary>
        [RetryIfError, AutoLogin("CurrentShop")]
        private JObject QueryBuyerMsgList(int currentPage, int pageSize, DateTime? startTime, DateTime? endTime, string buyerId)
        {
            if (currentPage <= 0)
            {
                throw new ArgumentOutOfRangeException("currentPage");
            }
            if (pageSize > PageSize || pageSize <= 0)
            {
                throw new ArgumentOutOfRangeException("pageSize");
            }

            var oOrderData = SmtApiHelper.GenSystemParameters(this.CurrentShop.SHOP_AccessToken);
            oOrderData["currentPage"] = currentPage.ToString();
            oOrderData["pageSize"] = pageSize.ToString();

            if (startTime != null)
            {
                oOrderData["startTime"] = ((DateTime)startTime).ToString("MM/dd/yyyy HH:mm:ss");
            }
            if (endTime != null)
            {
                oOrderData["endTime"] = ((DateTime)endTime).ToString("MM/dd/yyyy HH:mm:ss");
            }
            // A blank buyerId is left out instead of being sent, so the public paged overload can
            // list messages without a buyer filter.
            if (!string.IsNullOrWhiteSpace(buyerId))
            {
                oOrderData["buyerId"] = buyerId;
            }

            // From here the request and error handling match the order query step for step.
            string strApiUri = SmtApiHelper.GenApiUri("api.queryMessageList", oOrderData);
            //文档里没有说SYP里哪些出错，哪些不出错，所以只有监控HTTP错误
            string strOnlineOrders;
            JObject jsonResult;
            try
            {
                strOnlineOrders = WebHelper.DownloadString(strApiUri);
                jsonResult = JsonConvert.DeserializeObject<JObject>(strOnlineOrders);
            }
            catch (RequestWebException error)
            {
                ApiException exp = new ApiException(string.IsNullOrEmpty(error.Description) ? error.Message : error.Description, error, APIErrorHander.ParseException, strApiUri);
                throw exp;
            }
            return jsonResult;
        }

        /// <summary>
        /// Reads the reply's total field as an int.
        /// </summary>
        private int ParseTotal(JObject jObject)
        {
            return jObject.Value<int>("total");
        }

        /// <summary>
        /// Turns a list reply into AliMessage objects and reports the total through the out
        /// parameter, which the fetch-all loops use to decide how many pages to request.
        /// </summary>
        private Entity.AliMessage[] ParseMsgList(JObject jObject, out int total)
        {
            // Called before total or msgList is read, so the reply passes through
            // CommonData.IsSuccess before any parsing.
            CommonData.IsSuccess(jObject, true);
            total = this.ParseTotal(jObject);
            // Only a positive total leads to msgList being read; the array length follows
            // msgList's own count, not total.
            if (total > 0)
            {
                JArray result = jObject.Value<JArray>("msgList");
                Entity.AliMessage[] ret = new Entity.AliMessage[result.Count];
                for (int i = 0; i < result.Count; i++)
                {
                    ret[i] = this.ParseMsgItem(result[i]);
                }
                return ret;
            }
            // Sets a zero or negative total to 0, so callers never see a negative count.
            total = 0;
            return new Entity.AliMessage[0];
        }

        /// <summary>
        /// Maps one msgList entry to an AliMessage, checking messageType first so that an entry of
        /// unknown type stops parsing before any other field is read.
        /// </summary>
        private Entity.AliMessage ParseMsgItem(JToken jToken)
        {
            AliMessateType messageType;
            const string keyMessageType = "messageType";
            // The match ignores case; a missing or unrecognised messageType throws
            // ApiParseExecption naming the key.
            if (!Enum.TryParse(jToken.Value<string>(keyMessageType), true, out messageType))
            {
                throw new JSON.GTA.Ali.Exceptions.ApiParseExecption(keyMessageType);
            }
            Int64 id = jToken.Value<Int64>("id");
            string content = jToken.Value<string>("content");
            // Content arrives HTML-encoded, for example &amp; becomes &.
            content = HttpUtility.HtmlDecode(content);
            // Reads gmtCreate through CommonData.ParesDateTime and takes .Value of what it
            // returns.
            DateTime gmtCreate = CommonData.ParesDateTime(jToken.Value<string>("gmtCreate")).Value;
            string fileUrl;
            // fileUrl is read only when haveFile is true, so a URL present on an entry without a
            // file is dropped and null is stored.
            if (jToken.Value<bool>("haveFile"))
            {
                fileUrl = jToken.Value<string>("fileUrl");
            }
            else
            {
                fileUrl = null;
            }

            string receiverLoginId = jToken.Value<string>("receiverLoginId");
            string receiverName = jToken.Value<string>("receiverName");
            string senderLoginId = jToken.Value<string>("senderLoginId");
            string senderName = jToken.Value<string>("senderName");
            bool read = jToken.Value<bool>("read");
            Int64 relationId = jToken.Value<Int64>("relationId");
            Int64 typeId = jToken.Value<Int64>("typeId");
            // The argument order differs from the order the fields are read: sender comes before
            // receiver, and content and fileUrl follow the receiver fields.
            return new Entity.AliMessage(id, gmtCreate, senderLoginId, senderName, receiverLoginId, receiverName, content, fileUrl, read, relationId, messageType, typeId);
        }
    }
    #endregion
}
