/*
 * Implements ILogistics2 for one carrier. Creating orders and printing labels are handed to
 * dialogs (CreateOrder and PrintLabels), while a status query posts an XML request built by
 * GetXmlDatas to Helper.getReOrderBillid and reads the tracking number from the XML reply.
 * Packages are identified by PostAccountId, read as a corpbillid and a channelid separated by '&'.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.Entity.Orders;
using JSON.GTA.Logistics.ywbb.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;

namespace JSON.GTA.Logistics.ywbb
{
    // 义乌忠进国际(YongWang)
    public class YwbbLogistics : ILogistics2, IDisposable
    {
        /// <summary>
        /// 物流名称
        /// </summary>
        public LogisticsCompany Company
        {
            get { return LogisticsCompany.YongWang; }
        }

        /// <summary>
        /// 批量创建物流订单
        /// </summary>
        /// <param name="datas">物流订单集合</param>
        public bool CreateOrders(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            // Orders without a receiver or receiver country are filtered out here, but the filter
            // only decides whether the dialog opens; the full collection is passed to it.
            LogisticsOrder2[] availables = (from d in datas
                                            where d.Receiver != null && d.Receiver.Country != null
                                            select d).ToArray();
            if (availables.Length > 0)
            {
                return CreateOrder.ShowDialog(datas, type);
            }
            return false;
        }

        /// <summary>
        /// 打印物流标签
        /// </summary>
        public bool GetPrintLabels(LogisticsPackage[] packageList, ShopType type)
        {
            List<string> billidAChannelids =new  List<string>();
            foreach (LogisticsPackage package in packageList)
            {
                // Keeps the part before the first '&': "A100&7" gives "A100", a value without '&'
                // is kept whole, and blank parts are skipped.
                if (!string.IsNullOrWhiteSpace(package.PostAccountId.Split('&')[0]))
                {
                    billidAChannelids.Add(package.PostAccountId.Split('&')[0]);
                }
            }

            PrintLabels window = new PrintLabels(billidAChannelids.ToArray(), this);
            var result = window.ShowDialog();
            // Only a dialog result of true gives true; false or null give false.
            return result.GetValueOrDefault() && result.HasValue;
        }

        /// <summary>
        /// 查询状态
        /// </summary>
        /// <param name="package"></param>
        public LogisticsResult2 QueryLogisticsInfo(LogisticsPackage package, ShopType type)
        {
            // When the login check returns false, control falls through to the exception at the
            // end.
            if (Helper.ValidationLogin())
            {

                // Two entries are expected: index 0 goes into clientid and index 1 into authtoken.
                string[] datas = Helper.GetCusPas();
                string str = package.PostAccountId;
                string[] corpbillidAChannelids = str.Split(new char[] { '&' });

                // Both the credentials and the PostAccountId must split into exactly two parts
                // before a request is sent.
                if (datas.Length == 2 && corpbillidAChannelids.Length == 2)
                {
                    // The XML is appended as the form field value without URL encoding.
                    string strData = "xml=" + GetXmlDatas(datas, corpbillidAChannelids);

                    // The body is encoded with code page 936, and ContentLength below is set from
                    // this byte count.
                    byte[] postData = Encoding.GetEncoding(936).GetBytes(strData);
                    string soapResult = null;
                    try
                    {
                        HttpWebRequest webRequest = WebRequest.Create(Helper.getReOrderBillid) as HttpWebRequest;
                        webRequest.Method = "post";
                        webRequest.ContentType = "application/x-www-form-urlencoded"; //采用POST方式提交数据
                        webRequest.KeepAlive = false;
                        webRequest.AllowAutoRedirect = false;
                        webRequest.ContentLength = postData.Length;
                        System.IO.Stream newStream = webRequest.GetRequestStream();
                        newStream.Write(postData, 0, postData.Length);
                        newStream.Flush();
                        newStream.Close();
                        HttpWebResponse response = webRequest.GetResponse() as HttpWebResponse;
                        System.IO.StreamReader sr = new System.IO.StreamReader(response.GetResponseStream());
                        soapResult = sr.ReadToEnd();
                        sr.Close();
                        response.Close();
                    }
                    catch
                    {
                        // Any failure while sending or reading is replaced by
                        // NotFoundServiceException, so the original error text is not passed on.
                        throw new NotFoundServiceException();
                    }
                    if (soapResult != null)
                    {
                        System.Xml.XmlDocument xdc = new System.Xml.XmlDocument();
                        xdc.LoadXml(soapResult);
                        // Ack must equal "true" exactly, including case.
                        if (string.Compare(xdc.GetElementInnerText("Ack"), "true") == 0)
                        {
                            if (!string.IsNullOrWhiteSpace(xdc.GetElementInnerText("rebillid")))
                            {
                                // rebillid becomes the tracking result, and the original
                                // PostAccountId is carried along with it.
                                return new LogisticsResult2(xdc.GetElementInnerText("rebillid"), null, 0, null, str);
                            }
                            else
                            {
                                throw new Exception("单号不存在");
                            }
                        }
                        else
                        {
                            // A reply whose Ack is not "true" throws with the text read from the
                            // reply's error element.
                            throw new Exception(xdc.GetElementInnerText("Errror"));
                        }
                    }


                }
                else if (str.Length != 2)
                {
                    throw new Exception("单号不存在");
                }
            }
            // Reached when the login check fails, and also from any branch above that neither
            // returns nor throws.
            throw new Exception("请先登录后，再更新物流信息！");
        }

        /// <summary>
        /// 组装查询单号xml字符串方法
        /// </summary>
        /// <param name="strs"></param>
        /// <param name="corpbillidAChannelids"></param>
        /// <returns></returns>
        private string GetXmlDatas(string[] strs, string[] corpbillidAChannelids)
        {
            // The writer fills this stream, which is read only after the using block has disposed
            // the writer and so flushed it.
            MemoryStream stream = new MemoryStream();

            System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings();
            settings.Indent = true;

            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                // Builds a ChannelAndCorpBillidServiceRequest root holding authtoken and clientid,
                // then a ChannelAndCorpBillidArray child holding corpbillid and channelid, in that
                // order.
                writer.WriteStartElement("ChannelAndCorpBillidServiceRequest");
                writer.WriteElementString("authtoken", strs[1]);
                writer.WriteElementString("clientid", strs[0]);
                writer.WriteStartElement("ChannelAndCorpBillidArray");
                writer.WriteElementString("corpbillid", corpbillidAChannelids[0]);
                writer.WriteElementString("channelid", corpbillidAChannelids[1]);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }

            // The default writer encoding emits a UTF-8 byte order mark, which decodes to a
            // leading U+FEFF character; cutting at the first '<' removes it and keeps the XML
            // declaration.
            string str = Encoding.UTF8.GetString(stream.ToArray());
            return str.Substring(str.IndexOf('<'));
        }

        /// <summary>
        /// 释放占用的非托管资源及释放托管资源
        /// </summary>
        public void Dispose()
        {

        }
    }
}
