using JSON.GTA;
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Xml;
using System.IO;
using JSON.GTA.BLL;
using JSON.GTA.Logistics;
using JSON.GTA.Logistics.ywbb;

namespace JSON.GTA.Entity.Orders
{
    public class Channels
    {
        private string code;
        private string name;

        public string Code
        {
            get { return code; }
            set { code = value; }
        }
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public static List<Channels> GetChannelsByXml(string datas)
        {
            string resultStr = null;
            try
            {
                HttpWebRequest webrequest = (HttpWebRequest)WebRequest.Create(Helper.getChannelUrl);
                // The XML is sent as the form field "xml" in gb2312, and the content length is
                // this byte count.
                byte[] parmas = Encoding.GetEncoding("gb2312").GetBytes("xml=" + datas);
                webrequest.Method = "Post";
                webrequest.ContentType = "application/x-www-form-urlencoded";
                webrequest.KeepAlive = false;
                webrequest.AllowAutoRedirect = false;
                webrequest.ContentLength = parmas.Length;
                Stream inputStream = webrequest.GetRequestStream();
                inputStream.Write(parmas, 0, parmas.Length);
                inputStream.Flush();
                inputStream.Close();
                HttpWebResponse httpres = (HttpWebResponse)webrequest.GetResponse();
                StreamReader redata = new StreamReader(httpres.GetResponseStream());
                resultStr = redata.ReadToEnd();
                redata.Close();
                httpres.Close();
            }
            catch
            {
                // Any send or receive failure becomes NotFoundServiceException.
                throw new NotFoundServiceException();
            }

            List<Channels> channels = new List<Channels>();
            Channels channel = null;
            if (resultStr != null)
            {
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.LoadXml(resultStr);


                // A reply whose second child is named CreateOrderService means the account is not
                // licensed, and its Ack text becomes the message.
                if (string.Compare(xmldoc.ChildNodes.Item(1).Name, "CreateOrderService") == 0)
                {
                    throw new UnlicensedException(xmldoc.GetElementInnerText("Ack"));
                }
                XmlNode channelNode = xmldoc.SelectSingleNode("Channel");

                string errorstr = null;
                XmlNodeList list = channelNode.ChildNodes;
                // A missing error element counts as no error.
                try
                {
                    errorstr = xmldoc.GetElementInnerText("error");
                }
                catch (Exception)
                {
                }
                if (!string.IsNullOrEmpty(errorstr))
                    throw new UnlicensedException(errorstr);
                for (int i = 0; i < list.Count; i++)
                {
                    // Children alternate code then name, so each even index starts a channel and
                    // the next odd index completes and adds it. For example, four children give
                    // two channels, and a trailing unpaired code is never added.
                    if (i % 2 == 0)
                    {
                        channel = new Channels();
                        channel.Code = list.Item(i).InnerText;
                    }
                    else
                    {
                        channel.Name = list.Item(i).InnerText;
                        channels.Add(channel);
                    }
                }
            }
            return channels;
        }
    }
}
