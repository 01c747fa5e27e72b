using JSON.GTA.API.Contract;
using JSON.GTA.Logistics.Obreza;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using System.Xml;

namespace JSON.GTA.Logistics.Obreza
{
    public class ObrezaLogistics : ILogistics2, IDisposable
    {
        public LogisticsCompany Company
        {
            get { return LogisticsCompany.Obreza; }
        }

        /// <summary>
        /// 创建普通订单 
        /// </summary>
        public bool CreateOrders(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            if (datas.Where(d => d.Receiver != null && d.Receiver.Country != null).ToArray().Length == 0) return false;
            else return CreateOrder.ShowDialog(datas, type);
        }

        /// <summary>
        /// 获取物流状态接口
        /// </summary>
        public LogisticsResult2 QueryLogisticsInfo(LogisticsPackage package, ShopType type)
        {
            if (Helper.ValidationLogin())
            {
                string[] strs = Helper.GetCusPas();
                var corpbillid = package.PostAccountId;
                var corpbillidAChannelids = corpbillid.Split('&');
                if (strs.Length == 2 && corpbillidAChannelids.Length == 2)
                {
                    string xml = "xml=" + GetXmlDatas(strs, corpbillidAChannelids);
                    byte[] toBytes = Encoding.GetEncoding(936).GetBytes(xml);
                    string str = default(string);
                    try
                    {
                        var hwRequest = WebRequest.Create(Helper.getReOrderBillid) as HttpWebRequest;
                        hwRequest.Method = "post";
                        hwRequest.ContentType = "application/x-www-form-urlencoded";
                        hwRequest.KeepAlive = false;
                        hwRequest.AllowAutoRedirect = false;
                        hwRequest.ContentLength = toBytes.Length;
                        var writeDada = hwRequest.GetRequestStream();//将数据写到缓冲区
                        writeDada.Write(toBytes, 0, toBytes.Length);//将缓冲区的数据写入流中
                        writeDada.Flush();//清除缓冲
                        writeDada.Close();//关闭流

                        var reponse = hwRequest.GetResponse() as HttpWebResponse; //读取回传值
                        var reader = new StreamReader(reponse.GetResponseStream());
                        str = reader.ReadToEnd();
                        reader.Close();
                        reponse.Close();
                    }
                    catch
                    {
                        throw new NotFoundServiceException();
                    }
                    if (str != null)
                    {
                        XmlDocument document = new XmlDocument();
                        document.LoadXml(str);
                        //解析Xml
                        if (string.Compare(document.GetElementInnerText("Ack"), "true") == 0)
                        {
                            if (!string.IsNullOrWhiteSpace(document.GetElementInnerText("rebillid")))
                            {
                                return new LogisticsResult2(document.GetElementInnerText("rebillid"), null, 0, null, corpbillid);
                            }
                            else
                            {
                                throw new Exception("单号不存在");
                            }
                        }
                        else
                        {
                            throw new Exception(document.GetElementInnerText("Errror"));
                        }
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
        /// 多个面单打印
        /// </summary>
        /// <param name="packageList"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public bool GetPrintLabels(LogisticsPackage[] packageList, ShopType type)
        {
            List<string> corpbillids = new List<string>();
            foreach (var package in packageList)
            {
                if (!string.IsNullOrWhiteSpace(package.PostAccountId.Split('&')[0]))
                {
                    corpbillids.Add(package.PostAccountId.Split('&')[0]);
                }
            }
            return new PrintLabels(corpbillids.ToArray(), this).ShowDialog() == true;
        }


        public void Dispose()
        {

        }

        private string GetXmlDatas(string[] strs,string[] corpbillidAChannelids)
        {
            var memory = new MemoryStream();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            using (var xmlw = XmlWriter.Create(memory, settings))
            {
                xmlw.WriteStartElement("ChannelAndCorpBillidServiceRequest");
                xmlw.WriteElementString("authtoken", strs[1]);
                xmlw.WriteElementString("clientid", strs[0]);
                xmlw.WriteStartElement("ChannelAndCorpBillidArray");
                xmlw.WriteElementString("corpbillid", corpbillidAChannelids[0]);
                xmlw.WriteElementString("channelid", corpbillidAChannelids[1]);
                xmlw.WriteEndElement();
                xmlw.WriteEndElement();
            }
            var str = Encoding.UTF8.GetString(memory.ToArray());
            return str.Substring(str.IndexOf('<'));
        }
    }
}
