/*
 * Sends one tracking number to a postal SOAP service and maps the XML reply into a
 * LogisticsResult. Track posts the envelope to Tracker.ChinaPostTrackUri and reads the first
 * return element. Its data children are sorted into origin and destination event lists, and a
 * newData child supplies the latest event, the destination and the status through
 * GetLogisticsStatus. A reply with no return element gives null, and errors from WebClient or
 * XmlDocument are not caught.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Net;
using JSON.Trackers.Entity;

namespace JSON.Trackers
{
    class ChinaPostHelper
    {
        public JSON.Trackers.Entity.LogisticsResult Track(string trackingNumber)
        {
            using (WebClient wClient = new WebClient())
            {
                // Sets the XML content type and an empty SOAPAction header, as used for a SOAP 1.1
                // post.
                wClient.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                wClient.Headers["SOAPAction"] = "";

                StringBuilder requestBuilder = new StringBuilder();
                requestBuilder.AppendLine("<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">");
                requestBuilder.AppendLine("  <s:Body xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");
                requestBuilder.AppendLine("    <queryMailCodeInfoByService xmlns=\"http://service.mqrysrv.routdata.com/\">");
                // Escaping keeps characters such as < or & in the tracking number from breaking
                // the envelope.
                requestBuilder.AppendFormat("      <arg0 xmlns=\"\">{0}</arg0>", System.Security.SecurityElement.Escape(trackingNumber)).AppendLine();
                requestBuilder.AppendLine("      <arg1 xmlns=\"\">CRAWL_USER</arg1>");
                requestBuilder.AppendLine("      <arg2 xmlns=\"\">CRAWL_PASSWOR</arg2>");
                requestBuilder.AppendLine("    </queryMailCodeInfoByService>");
                requestBuilder.AppendLine("  </s:Body>");
                requestBuilder.AppendLine("</s:Envelope>");
                string response = wClient.UploadString(Tracker.ChinaPostTrackUri, requestBuilder.ToString());

                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, loading the reply does not fetch external DTDs or entities.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(response);

                XmlNodeList nodeList = xmlDoc.GetElementsByTagName("return");
                // Only the first return element is read; if there is none, control falls through
                // to return null.
                if (nodeList.Count > 0)
                {
                    JSON.Trackers.Entity.LogisticsResult result = new Entity.LogisticsResult(trackingNumber, Entity.LogisticsType.GlobalPostal);
                    result.From = XmlHelper.GetXmlNodeInnerText(nodeList[0], "localCountry");

                    XmlNode dataNode;
                    if (XmlHelper.TryGetXmlNode(nodeList[0], "data", out dataNode) && dataNode.HasChildNodes)
                    {
                        List<EventInfo> fromEvents = new List<EventInfo>();
                        List<EventInfo> toEvents = new List<EventInfo>();

                        foreach (XmlNode node in dataNode.ChildNodes)
                        {
                            DateTime time;
                            // An event whose time text does not parse under zh-cn is skipped
                            // entirely, so it lands in no list and cannot set the latest event.
                            if (DateTime.TryParse(XmlHelper.GetXmlNodeInnerText(node, "procTimeTrans", "procTimeOri"), new System.Globalization.CultureInfo("zh-cn"), System.Globalization.DateTimeStyles.AllowWhiteSpaces, out time))
                            {
                                string description = XmlHelper.GetXmlNodeInnerText(node, "noteOri", "procNowOri", "placeOri");

                                switch (node.Name)
                                {
                                    case "china":
                                        // Inserting at index 0 reverses the reply's order:
                                        // children listed A, B, C end up as C, B, A.
                                        fromEvents.Insert(0, new EventInfo(time, description));
                                        break;
                                    case "foreign":
                                        toEvents.Insert(0, new EventInfo(time, description));
                                        break;
                                    // If several newData children occur, the last one parsed wins.
                                    // Success is set only here, so a reply without a parseable
                                    // newData still returns a result, with Success false.
                                    case "newData":
                                        result.LatestEvent = new JSON.Trackers.Entity.EventInfo(time, description);
                                        result.Success = true;
                                        result.To = XmlHelper.GetXmlNodeInnerText(node, "sendCountry", "placeOri");
                                        result.Status = result.LogisticsStatus = this.GetLogisticsStatus(XmlHelper.GetXmlNodeInnerText(node, "paraName"), description);
                                        break;
                                }
                            }
                        }

                        // The arrays are assigned only when a data node with children exists;
                        // otherwise both stay null.
                        result.ToEventList = toEvents.ToArray();
                        result.FromEventList = fromEvents.ToArray();
                    }

                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Maps a status name, or failing that the event description, to Delivered; every other
        /// case gives Shipment.
        /// </summary>
        private LogisticsStatus GetLogisticsStatus(string status, string message)
        {
            if (string.IsNullOrWhiteSpace(status))
            {
                // With a blank status, the description is searched for the delivery marker text
                // anywhere within it.
                if (message.IndexOf("已妥投") != -1)
                {
                    return LogisticsStatus.Delivered;
                }
                return LogisticsStatus.Shipment;
            }

            // A non-blank status must equal the case label exactly; any other value, even one
            // containing it, gives Shipment.
            switch (status)
            {
                case "妥投":  // 已妥投
                    return Entity.LogisticsStatus.Delivered;
                default:
                    return Entity.LogisticsStatus.Shipment;
            }
        }
    }
}
