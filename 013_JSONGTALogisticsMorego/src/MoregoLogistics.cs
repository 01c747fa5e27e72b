using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Logistics.Morego.Properties;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Xml;
using System.Net;
using System.Text;
using System.IO;

namespace JSON.GTA.Logistics.Morego
{
    /// <summary>
    /// Morego的物流接口类
    /// </summary>
    public class MoregoLogistics : ILogistics2, IDisposable
    {
        #region ILogistics 成员
        /// <summary>
        /// 物流公司
        /// </summary>
        public LogisticsCompany Company
        {
            get { return LogisticsCompany.Morego; }
        }

        /// <summary>
        /// 创建物流订单
        /// </summary>
        public bool CreateOrders(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            var morego = datas.Where(d => null != d.Receiver && null != d.Receiver.Country).ToArray();
            if (morego.Length > 0)
            {
                return CreateOrder.ShowDialog(datas, type);
            }
            return false;
        }

        /// <summary>
        /// 刷新物流单的物流信息
        /// </summary>
        public LogisticsResult2 QueryLogisticsInfo(LogisticsPackage package, ShopType type)
        {
            if (Helper.ValidationLogin())
            {
                string[] custp = Helper.GetCusPas();
                string corpbillid = package.PostAccountId;//公司单号
                string[] corpbillidAChannelids = corpbillid.Split('&');//公司单号与渠道ID号
                if (custp.Length == 2 && corpbillidAChannelids.Length == 2)
                {
                    HttpWebResponse webResponse = null;
                    StreamReader sr = null;
                    string xmldatas = "xml=" + GetXmlDatas(custp, corpbillidAChannelids);
                    byte[] btBodys = Encoding.GetEncoding(936).GetBytes(xmldatas);
                    string responseText = null;
                    try
                    {
                        HttpWebRequest webRequest = WebRequest.Create(Helper.getReOrderBillid) as HttpWebRequest;
                        webRequest.Method = "post";
                        webRequest.ContentType = "application/x-www-form-urlencoded";
                        webRequest.KeepAlive = false;
                        webRequest.AllowAutoRedirect = false;
                        webRequest.ContentLength = btBodys.Length;

                        Stream stream = webRequest.GetRequestStream();
                        stream.Write(btBodys, 0, btBodys.Length);
                        stream.Flush();
                        stream.Close();

                        webResponse = webRequest.GetResponse() as HttpWebResponse;
                        sr = new StreamReader(webResponse.GetResponseStream());
                        responseText = sr.ReadToEnd();
                        sr.Close();
                        webResponse.Close();
                    }
                    catch
                    {
                        throw new NotFoundServiceException();
                    }
                    if (responseText != null)
                    {
                        XmlDocument xmlDoc = new XmlDocument();
                        xmlDoc.LoadXml(responseText);
                        if (string.Compare(xmlDoc.GetElementInnerText("Ack"), "true") == 0)
                        {
                            if (!string.IsNullOrWhiteSpace(xmlDoc.GetElementInnerText("rebillid")))
                            {
                                return new LogisticsResult2(xmlDoc.GetElementInnerText("rebillid"), null, 0, null, corpbillid, null, null, null);
                            }
                            throw new Exception("单号不存在");
                        }
                        throw new Exception(xmlDoc.GetElementInnerText("Errror"));
                    }
                }
                else if (corpbillid.Length != 2)
                {
                    throw new Exception("单号不存在");
                }
            }
            throw new Exception("请先登录后，再更新物流信息！");
        }

        /// <summary>
        /// 获取打印面单
        /// </summary>
        public bool GetPrintLabels(LogisticsPackage[] packageList, ShopType type)
        {
            List<string> labels = new List<string>();
            foreach (var p in packageList)
            {
                if (!string.IsNullOrWhiteSpace(p.PostAccountId.Split('&')[0]))
                {
                    labels.Add(p.PostAccountId.Split('&')[0]);
                }
            }
            var print = new PrintLabels(labels.ToArray(), this);
            return print.ShowDialog() ?? false;
        }
        #endregion

        public void Dispose()
        {

        }

        /// <summary>
        /// 取得公司单号的标签地址(getOrderPrintLabel)：paper 为纸张规格，content 为打印内容(1 地址,2 报关,3 配货，逗号分隔)
        /// </summary>
        public string GetLabelUri(string[] corpbillids, string paper, string content, bool isPrintTime)
        {
            string[] custp = Helper.GetCusPas();
            MemoryStream ms = new MemoryStream();
            using (XmlWriter writer = XmlWriter.Create(ms, new XmlWriterSettings { Indent = true }))
            {
                writer.WriteStartElement("GeOrdertPrintServiceRequest");
                writer.WriteElementString("authtoken", custp[1]);
                writer.WriteElementString("clientid", custp[0]);
                writer.WriteElementString("corpbillid", string.Join(",", corpbillids));
                writer.WriteElementString("url", Helper.ServiceUri);
                writer.WriteElementString("paper", paper);
                writer.WriteElementString("content", content);
                writer.WriteElementString("ifprinttime", isPrintTime ? "1" : "0");
                writer.WriteEndElement();
            }
            var xml = Encoding.UTF8.GetString(ms.ToArray());
            XmlDocument doc = Helper.Post(Helper.getOrderPrintLabel, System.Web.HttpUtility.UrlEncode(xml.Substring(xml.IndexOf('<'))));
            if (string.Compare(doc.GetElementInnerText("Ack"), "true") == 0)
            {
                return doc.GetElementInnerText("printurl");
            }
            throw new Exception(doc.GetElementInnerText("Errror"));
        }

        private string GetXmlDatas(string[] strs, string[] corpbillidAChannelids)
        {
            MemoryStream ms = new MemoryStream();
            XmlWriterSettings settings = new XmlWriterSettings()
            {
                Indent = true
            };
            using (XmlWriter writer = XmlWriter.Create(ms, settings))
            {
                writer.WriteStartElement("ChannelAndCorpBillidServiceRequest");
                writer.WriteElementString("authtoken", strs[1]);
                writer.WriteElementString("clientid", strs[0]);
                writer.WriteStartElement("ChannelAndCorpBillidArray");
                writer.WriteElementString("corpbillid", corpbillidAChannelids[0]);
                writer.WriteElementString("channelid", corpbillidAChannelids[1]);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            var str = Encoding.UTF8.GetString(ms.ToArray());
            return str.Substring(str.IndexOf('<'));
        }
    }
}
