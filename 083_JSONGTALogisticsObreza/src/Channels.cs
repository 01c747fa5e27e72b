/*
 * Fetches a list of channels by posting the caller's XML to the address in Helper.getChannelUrl
 * and turning the XML reply into Channels objects that each hold a code and a name.
 * GetChannelsByXml does the network call first, then checks the reply for a licence refusal or an
 * error element, and only then reads the channel pairs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Xml;
using System.IO;
using JSON.GTA;

namespace JSON.GTA.Logistics.Obreza
{
    public class Channels
    {
        #region 属性

        public String Code { get; set; }
        public String Name { get; set; }
        #endregion

        #region 构造函数

        public Channels(string name, string code)
        {
            this.Name = name;
            this.Code = code;
        }

        public Channels()
        {
        }
        #endregion

        #region 其它方法

        public static List<Channels> GetChannelsByXml(string datas)
        {
            string http_ret_data = null;
            try
            {
                HttpWebRequest myRequest = WebRequest.Create(Helper.getChannelUrl) as HttpWebRequest;
                // The body is "xml=" plus the caller's text, encoded with code page 936, and
                // ContentLength below takes its size from this same byte array, so both must stay
                // in step.
                byte[] PostData = Encoding.GetEncoding(936).GetBytes("xml=" + datas);
                myRequest.Method = "Post";
                myRequest.ContentType = "application/x-www-form-urlencoded";
                myRequest.KeepAlive = false;
                myRequest.AllowAutoRedirect = false;
                myRequest.ContentLength = PostData.Length;
                Stream requestStream = myRequest.GetRequestStream();
                requestStream.Write(PostData, 0, PostData.Length);
                requestStream.Flush();
                requestStream.Close();

                HttpWebResponse wr = myRequest.GetResponse() as HttpWebResponse;
                StreamReader sr = new StreamReader(wr.GetResponseStream());
                http_ret_data = sr.ReadToEnd();
                sr.Close();
                wr.Close();
            }
            catch
            {
                // Any failure while sending or reading the reply is rethrown as
                // NotFoundServiceException, and the original exception is not kept.
                throw new NotFoundServiceException();
            }
            List<Channels> clist = new List<Channels>();
            Channels chanel = null;
            if (http_ret_data != null)
            {
                XmlDocument xd = new XmlDocument();
                xd.LoadXml(http_ret_data);
                // Item(1) is the reply's second top-level node; when it is named
                // CreateOrderService, the reply is taken as a refusal and its Ack text becomes the
                // exception message.
                if (String.Compare(xd.ChildNodes.Item(1).Name, "CreateOrderService") == 0)
                {
                    throw new UnlicensedException(xd.GetElementInnerText("Ack"));
                }

                XmlNode root = xd.SelectSingleNode("Channel");
                string errorMsg = null;
                XmlNodeList childnodeLists = root.ChildNodes;
                // A failed lookup of the error element is ignored, so a reply without one counts
                // as having no error.
                try
                {
                    errorMsg = xd.GetElementInnerText("error");
                }
                catch (Exception)
                {
                }
                
                //错误信息
                if (!String.IsNullOrEmpty(errorMsg))
                {
                    throw new UnlicensedException(errorMsg);
                }

                // Children are read in pairs: an even index starts a new channel with its code,
                // and the next odd index sets the name and adds it. With 5 children, 2 channels
                // are returned and the fifth code is dropped.
                for (int i = 0; i < childnodeLists.Count; i++)
                {
                    if (i % 2 == 0)
                    {
                        chanel = new Channels();
                        chanel.Code = childnodeLists.Item(i).InnerText;
                    }
                    else
                    {
                        chanel.Name = childnodeLists.Item(i).InnerText;
                        clist.Add(chanel);
                    }
                }
            }
            return clist;
        }
        #endregion
    }
}
