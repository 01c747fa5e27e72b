/*
 * Looks up one tracking number by downloading an HTML page for it and reading the JSON stored as
 * the text of one element in that page. Track builds the query URL, parses the page with
 * HtmlAgilityPack, deserializes the embedded JSON and scans its "data" array for the entry
 * belonging to the requested number. The matched entry is turned into a LogisticsResult:
 * GetLogisticsStatus maps the status string to an enum value, and GetEventInfos and GetEventInfo
 * convert the event sections into EventInfo arrays. No state is kept between calls.
 */
using HtmlAgilityPack;
using JSON.Trackers.Entity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;
using System.Text;
using System.Web;

namespace JSON.Trackers
{
    /// <summary>
    /// 菜鸟物流查询助手
    /// </summary>
    internal class CaiNiaoTrackHelper
    {
        /// <summary>
        /// 物流信息查询
        /// </summary>
        public LogisticsResult Track(string trackingNumber)
        {
            // A null, empty or whitespace-only number skips the request entirely and falls through
            // to the null return.
            if (!string.IsNullOrWhiteSpace(trackingNumber))
            {
                using (WebClient webClient = new WebClient())
                {
                    // The number is URL-encoded into the mailNoList query parameter, and the
                    // response bytes are always decoded as UTF-8.
                    string page = Encoding.UTF8.GetString(webClient.DownloadData(Tracker.CaiNiaoTrackUri + "?mailNoList=" + HttpUtility.UrlEncode(trackingNumber)));
                    HtmlDocument htmlDoc = new HtmlDocument();
                    htmlDoc.LoadHtml(page);
                    // The element text is HTML-decoded so that escaped quotes and brackets become
                    // valid JSON again before it is deserialized.
                    string waybillList = HttpUtility.HtmlDecode(htmlDoc.GetElementbyId("waybill_list_val_box").InnerText);
                    if (!string.IsNullOrWhiteSpace(waybillList))
                    {
                        JObject item = JsonConvert.DeserializeObject<JObject>(waybillList);
                        var data = item?.Value<JArray>("data");
                        // The null-conditional comparison is false when "data" is missing, so a
                        // payload without it also ends in a null result.
                        if (data?.Count > 0)
                        {
                            foreach (JToken childItem in data)
                            {
                                //注意：单号每项返回的很多信息都是全部单号信息都是一样的（但有的状态也有差异），只能靠单号属性来过滤是否自己的结果
                                if((childItem.Value<string>("mailNo"))?.Contains(trackingNumber) == true)
                                {
                                    // The first matching entry is returned at once. The match is a
                                    // substring test, so "AB12" would also match an entry whose
                                    // mailNo is "XAB123". Section1 fills the origin-side events
                                    // and section2 the destination-side events.
                                    return new LogisticsResult(trackingNumber, LogisticsType.CaiNiao)
                                    {
                                        From = childItem.Value<string>("originCountry"),
                                        To = childItem.Value<string>("destCountry"),
                                        Success = childItem.Value<bool>("success"),
                                        Status = GetLogisticsStatus(childItem.Value<string>("status")),
                                        StatusDesc = childItem.Value<string>("statusDesc"),
                                        LatestEvent = GetEventInfo(childItem.Value<JToken>("latestTrackingInfo")),
                                        FromEventList = GetEventInfos(childItem.Value<JObject>("section1")),
                                        ToEventList = GetEventInfos(childItem.Value<JObject>("section2")),
                                    };
                                }
                            }
                        }
                    }
                }
            }
            // Reached for blank input, an empty payload, an empty "data" array, or when no entry's
            // mailNo contains the number.
            return null;
        }

        /// <summary>
        /// Maps the service's status codes to LogisticsStatus; matching is case-sensitive and
        /// exact.
        /// </summary>
        private LogisticsStatus GetLogisticsStatus(string status)
        {
            switch (status)
            {
                case "PICKEDUP":
                    return LogisticsStatus.PickedUp;
                case "SHIPPING":
                    return LogisticsStatus.Shipping;
                case "DEPART_FROM_ORIGINAL_COUNTRY":
                    return LogisticsStatus.DepartFromOriginalCountry;
                case "ARRIVED_AT_DEST_COUNTRY":
                    return LogisticsStatus.ArrivedAtDestCountry;
                // Both sign-in codes collapse to the same Signin value.
                case "CWS_SIGNIN":
                case "SIGNIN":
                    return LogisticsStatus.Signin;
                case "WAIT4PICKUP":
                    return LogisticsStatus.WaitPickup;
                case "WAIT4SIGNIN":
                    return LogisticsStatus.WaitSignin;
                case "ORDER_NOT_EXISTS":
                    return LogisticsStatus.OrderNotExists;
                case "SIGNIN_EXC":
                    return LogisticsStatus.SigninExc;
                case "RETURN":
                    return LogisticsStatus.Return;
                case "SHIPPING_OVER_TIME":
                    return LogisticsStatus.ShippingOverTime;
                case "DEPART_FROM_ORIGINAL_COUNTRY_EXC":
                    return LogisticsStatus.DepartFromOriginalCountryExc;
                case "ARRIVED_AT_DEST_COUNTRY_EXC":
                    return LogisticsStatus.ArrivedAtDestCountryExc;
                case "NOT_LAZADA_ORDER":
                    return LogisticsStatus.NotLazadaOrder;
            }

            // Any unlisted code, and also null, falls back to None.
            return LogisticsStatus.None;
        }

        /// <summary>
        /// Reads the section's "detailList" and converts each element in order. A missing section,
        /// a missing list or an empty list all yield null, never an empty array.
        /// </summary>
        private EventInfo[] GetEventInfos(JObject jObject)
        {
            JArray detailList = jObject?.Value<JArray>("detailList");
            if (detailList?.Count > 0)
            {
                EventInfo[] totalResult = new EventInfo[detailList.Count];
                for (int i = 0; i < detailList.Count; i++)
                {
                    totalResult[i] = GetEventInfo(detailList[i]);
                }
                return totalResult;
            }

            return null;
        }
        /// <summary>
        /// Shared by the latest event and the section lists. A null token gives a null event;
        /// otherwise "time" is converted to DateTime and "desc" is read as text.
        /// </summary>
        private static EventInfo GetEventInfo(JToken jToken)
        {
            if (jToken == null)
            {
                return null;
            }

            return new EventInfo(jToken.Value<DateTime>("time"), jToken.Value<string>("desc"));
        }
    }
}
