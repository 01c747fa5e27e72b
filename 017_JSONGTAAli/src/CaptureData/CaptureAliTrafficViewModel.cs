/*
 * Fetches per-day product traffic and transaction metrics from a statistics endpoint and reshapes
 * them into one record per day. EnsureInstance hands out one instance per shop id from a locked
 * static dictionary, and each instance has its own web client, so cookies stay separate per shop.
 * When that client reports a skipped request to one of two login or security hosts, the handler
 * runs a login and puts the returned cookies on the client. GetTrafficByProductId posts a query
 * naming every ProFlowStatistics member and flattens the per-metric arrays in the response into
 * one list. GetValue then picks each metric out of that list for each day of the returned range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.Entity;
using System.Collections.Specialized;
using Newtonsoft.Json;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using Newtonsoft.Json.Linq;
using JSON.GTA.BasicLibrary;
using JSON.GTA.Caching;


namespace JSON.GTA.Ali.CaptureData
{
    public class CaptureAliTrafficViewModel
    {
        private readonly GtaWebClient _webClient;
        /// <summary>
        /// Comma-joined names of every ProFlowStatistics member, sent as the indexList parameter.
        /// The same enum names are later used as keys into the response, so the request and the
        /// parsing stay in step when the enum changes.
        /// </summary>
        private readonly string _proFlowStatistics;
        /// <summary>
        /// Private, so instances come only from EnsureInstance; the Skipped handler is attached
        /// before any request can be made.
        /// </summary>
        private CaptureAliTrafficViewModel()
        {
            _webClient = new GtaWebClient();
            _webClient.Skipped += _webClient_Skipped;
            _proFlowStatistics = string.Join(",", Enum.GetNames(typeof(ProFlowStatistics)));
        }

        /// <summary>
        /// Maps shop id to its instance; nothing here removes entries, so each shop id keeps one
        /// instance for the life of the process.
        /// </summary>
        private static readonly Dictionary<long, CaptureAliTrafficViewModel> _dict = new Dictionary<long, CaptureAliTrafficViewModel>();
        /// <summary>
        /// Locking the dictionary makes lookup and insert one step, so two threads asking for the
        /// same shop get the same instance. Only ShopId is read from the shop.
        /// </summary>
        public static CaptureAliTrafficViewModel EnsureInstance(JSON.GTA.Entity.OnlineShop shop)
        {
            lock (_dict)
            {
                CaptureAliTrafficViewModel obj;
                if (!_dict.TryGetValue(shop.ShopId, out obj))
                {
                    obj = new CaptureAliTrafficViewModel();
                    _dict[shop.ShopId] = obj;
                }
                return obj;
            }
        }

        /// <summary>
        /// Acts only on events from this instance's own client and only for the two hosts below,
        /// compared case-insensitively. If login yields cookies, they are set on the client and
        /// IsHandle becomes true. If login yields null, a message box is shown and IsHandle is left
        /// unchanged. Other hosts pass through untouched.
        /// </summary>
        private void _webClient_Skipped(object sender, RequsetSkippedEventArgs e)
        {
            if (_webClient == sender)
            {
                if (string.Compare(e.SkippedUri.Host, "login.aliexpress.com", true) == 0 ||
                    string.Compare(e.SkippedUri.Host, "cnsec.aliexpress.com", true) == 0)
                {
                    System.Net.CookieContainer cookie = JSON.GTA.WebLoginHelper.LoginSmt(e.SkippedUri.OriginalString, ShopType.Ali);
                    if (cookie == null)
                    {
                        MessageBoxHelper.ShowMessage("登录异常！");
                    }
                    else
                    {
                        _webClient.SetCookies(cookie);
                        e.IsHandle = true;
                        return;
                    }
                }
            }
        }

        private const string API_PRODUCT_BUSINESS_DATA = "https://datamatrix.aliexpress.com/common/.dox?action=CommonAction2&iName=productAnalysisIndexInfo";   //商品交易指标数据API

        /// <summary>
        /// 获取商品流量数据
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="priorStatDate">优先抓取数据日，如果该日为昨天，则不抓取</param>
        /// <returns></returns>
        public AliProEverydayBusinessInfo[] GetTrafficByProductId(long productId, DateTime? priorStatDate = null)
        {
            // The comparison uses only the date part. Called on day D with D-1, the method returns
            // null and sends no request. With D-3, the query runs from D-3 through D-1.
            if (priorStatDate != null)
            {//优先抓取数据日
                if (priorStatDate.Value.Date == DateTime.Now.Date.AddDays(-1))
                {//昨天的数据已更新
                    return null;
                }
            }
            if (priorStatDate == null)
            {
                // Without a prior date the window starts one calendar month back at the current
                // time of day. The end date is always yesterday.
                priorStatDate = DateTime.Now.AddMonths(-1);   //默认抓取当前日期之前一个月的数据
            }

            NameValueCollection data = new NameValueCollection();
            data.Add("productId", productId.ToString());
            data.Add("gmvLevel", "1");
            data.Add("startDate", priorStatDate.Value.ToString("yyyy-MM-dd"));
            data.Add("endDate", DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"));   //默认截止到前一天
            data.Add("indexList", _proFlowStatistics);
            data.Add("platformName", "TOTAL");
            data.Add("countryCode", "TOTAL");
            data.Add("compareType", "0");
            data.Add("iName", "productAnalysisIndexInfo");

            // The response must hold returnValue.indexList. The startDate and endDate used below
            // come from this response, not from the request, so the result covers the period the
            // server actually returned.
            var indexListField = JsonConvert.DeserializeObject<JObject>(_webClient.PostDownLoadString(API_PRODUCT_BUSINESS_DATA, data))
                .Value<JObject>("returnValue")
                .Value<JObject>("indexList");
            DateTime startDate = indexListField.Value<DateTime>("startDate");   //返回的起始时间
            DateTime endDate = indexListField.Value<DateTime>("endDate");       //返回的截至时间
            var indexDetailMap = indexListField.Value<JObject>("indexDetailMap");   //此为流量统计字段列表对应的数据，包括折线图的数据（每日统计），和折线图下面的数据（周期内总和，和最大值）
            // If the response has no indexDetailMap, the method returns null, the same as the
            // up-to-date case above.
            if (indexDetailMap != null)
            {
                List<AliProductTraffic> listTraffic = new List<AliProductTraffic>();
                // Each enum name is parsed back to its value and used as a key into
                // indexDetailMap. Metrics missing from the response are skipped, so listTraffic
                // may hold only some of them.
                foreach (var flow in Enum.GetNames(typeof(ProFlowStatistics)))
                {
                    var flowType = (ProFlowStatistics)Enum.Parse(typeof(ProFlowStatistics), flow);
                    var jsonData = indexDetailMap.Value<JArray>(flow);
                    if (jsonData != null)
                    {
                        foreach (JObject obj in jsonData)
                        {
                            listTraffic.Add(new AliProductTraffic()
                            {
                                Date = obj.Value<DateTime>("statDate"),
                                TrafficType = flowType,
                                Value = obj.Value<double>("value")
                            });
                        }
                    }
                }
                // The range is inclusive. Equal start and end dates give 1 element, and start D-30
                // with end D-1 gives 30. Element i holds startDate plus i days.
                var rever = new AliProEverydayBusinessInfo[(endDate - startDate).Days + 1];//每日数据

                for (int i = 0; i < rever.Length; i++)
                {
                    rever[i] = new AliProEverydayBusinessInfo();
                    DateTime day = startDate.AddDays(i);
                    rever[i].Date = day;
                    rever[i].ProductId = productId;//商品ID
                    rever[i].AvgStayTime = GetValue(listTraffic, day, ProFlowStatistics.avgStayTime);//平均停滞时间
                    // Count metrics are cast to int, which truncates, so 12.9 becomes 12. Rates
                    // and amounts such as AvgStayTime keep their double value.
                    rever[i].ClickGwcByrCnt = (int)GetValue(listTraffic, day, ProFlowStatistics.clickGwcByrCnt);//点击加购买家数
                    rever[i].ClickGwcCnt = (int)GetValue(listTraffic, day, ProFlowStatistics.clickGwcCnt);//点击加购指数
                    rever[i].ClickScjByrCnt = (int)GetValue(listTraffic, day, ProFlowStatistics.clickScjByrCnt);//点击收藏买家数
                    rever[i].ClickScjCnt = (int)GetValue(listTraffic, day, ProFlowStatistics.clickScjCnt);//点击收藏指数
                    rever[i].CookieCnt = (int)GetValue(listTraffic, day, ProFlowStatistics.cookieCnt);//商品访客数（全球）
                    rever[i].ExpCnt = (int)GetValue(listTraffic, day, ProFlowStatistics.expCnt);//商品曝光数（全球）
                    rever[i].OldVstCrtByrRate = GetValue(listTraffic, day, ProFlowStatistics.oldVstCrtByrRate);//老买家加购转化率
                    rever[i].OrderByrCnt = (int)GetValue(listTraffic, day, ProFlowStatistics.orderByrCnt);//下单买家数
                    rever[i].OrderCnt = (int)GetValue(listTraffic, day, ProFlowStatistics.orderCnt);//下单订单数
                    rever[i].PayAmt = GetValue(listTraffic, day, ProFlowStatistics.payAmt);//支付金额
                    rever[i].PayByrCnt = (int)GetValue(listTraffic, day, ProFlowStatistics.payByrCnt);//支付买家数
                    rever[i].PayOrderCnt = (int)GetValue(listTraffic, day, ProFlowStatistics.payOrderCnt);//支付订单数
                    rever[i].RefundAmt = GetValue(listTraffic, day, ProFlowStatistics.refundAmt);//退款金额
                    rever[i].RiskAmt = GetValue(listTraffic, day, ProFlowStatistics.riskAmt);//风险预扣金额
                    rever[i].SrhClickRate = GetValue(listTraffic, day, ProFlowStatistics.srhClickRate);//搜索点击率
                    rever[i].StoreOldBuyerCnt = (int)GetValue(listTraffic, day, ProFlowStatistics.storeOldBuyerCnt);//店铺老买家数
                    rever[i].StoreOldBuyerCrtCnt = (int)GetValue(listTraffic, day, ProFlowStatistics.storeOldBuyerCrtCnt);//店铺老买家下单数
                    rever[i].StoreOldBuyerPayamt = GetValue(listTraffic, day, ProFlowStatistics.storeOldBuyerPayamt);//店铺老买家营收金额
                    rever[i].StoreOldBuyerPayCnt = (int)GetValue(listTraffic, day, ProFlowStatistics.storeOldBuyerPayCnt);//店铺老买家订单数
                    rever[i].StoreOldCookieCnt = (int)GetValue(listTraffic, day, ProFlowStatistics.storeOldCookieCnt);//商品老访客数
                    rever[i].StoreOldOrderBuyerCnt = (int)GetValue(listTraffic, day, ProFlowStatistics.storeOldOrderBuyerCnt);//老买家下单数
                    rever[i].TotalPv = (int)GetValue(listTraffic, day, ProFlowStatistics.totalPv);//商品浏览量
                    rever[i].VstCrtByrRate = GetValue(listTraffic, day, ProFlowStatistics.vstCrtByrRate);//访问下单转化率
                }

                // The records are built oldest first and returned newest first.
                return rever.OrderByDescending(s => s.Date).ToArray();
            }

            return null;
        }

        /// <summary>
        /// Matches by exact DateTime equality, so a statDate must carry the same time part as
        /// startDate.AddDays(i) to be found. Only the first entry for that day and metric is used.
        /// </summary>
        private double GetValue(List<AliProductTraffic> lis, DateTime day, ProFlowStatistics flow)
        {
            return lis.FirstOrDefault(s => s.Date == day && s.TrafficType == flow).Value;
        }
    }
}
