/*
 * Requests a channel list from a remote service and parses the XML reply into Code/Name pairs.
 * GetChannelsByXml posts the caller's string as the form field xml to Helper.getChannelUrl and
 * reads the whole reply. Any failure during that exchange becomes NotFoundServiceException. The
 * parsed reply is checked for a CreateOrderService root or a non-empty error element, and either
 * one becomes UnlicensedException.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Net;
using System.IO;

namespace JSON.GTA.Logistics.Morego
{
    public class Channels
    {
        public string Code { get; set; }
        public string Name { get; set; }

        public static List<Channels> GetChannelsByXml(string datas)
        {
            string resultData = null;
            HttpWebRequest req;
            byte[] senddata;
            Stream myReqstream;
            HttpWebResponse res;

            StreamReader myReader;

            try
            {
                req = WebRequest.Create(Helper.getChannelUrl) as HttpWebRequest;
                // The body is encoded with code page 936, and datas is appended without
                // URL-encoding.
                senddata = Encoding.GetEncoding(936).GetBytes("xml=" + datas);
                req.Method = "Post";
                req.ContentType = "application/x-www-form-urlencoded";
                req.KeepAlive = false;
                req.AllowAutoRedirect = false;
                req.ContentLength = senddata.Length;

                myReqstream = req.GetRequestStream();
                myReqstream.Write(senddata, 0, senddata.Length);
                myReqstream.Flush();
                myReqstream.Close();

                res = req.GetResponse() as HttpWebResponse;
                myReader = new StreamReader(res.GetResponseStream());

                resultData = myReader.ReadToEnd();

                myReader.Close();
                res.Close();
            }
            catch
            {
                // The original exception is discarded, including the one GetResponse throws for an
                // error HTTP status.
                throw new NotFoundServiceException();
            }

            List<Channels> list = new List<Channels>();
            Channels channel=null;

            if (resultData != null)
            {
                XmlDocument xmlResultDoc = new XmlDocument();
                // With no resolver, no external resources are fetched while the document loads.
                xmlResultDoc.XmlResolver = null;
                xmlResultDoc.LoadXml(resultData);

                // Item(1) is the second top-level node, which is the root element when an XML
                // declaration comes first.
                if (string.Compare(xmlResultDoc.ChildNodes.Item(1).Name, "CreateOrderService") == 0)
                {
                    throw new UnlicensedException(xmlResultDoc.GetElementInnerText("Ack"));
                }

                XmlNode node = xmlResultDoc.SelectSingleNode("Channel");

                string error = null;

                XmlNodeList listNode = node.ChildNodes;

                try
                {
                    // Failures in this lookup are swallowed, so error stays null and parsing
                    // continues.
                    error = xmlResultDoc.GetElementInnerText("error");
                }
                catch (Exception)
                {
                }
                if (!string.IsNullOrEmpty(error))
                {
                    throw new UnlicensedException(error);
                }

                // Children alternate code and name, with code at even indexes. For example, five
                // children yield two channels, and the last code is dropped.
                for (int i = 0; i < listNode.Count; i++)
                {
                    if (i % 2 == 0)
                    {
                        channel = new Channels();
                        channel.Code = listNode.Item(i).InnerText;
                    }
                    else
                    {
                        channel.Name = listNode.Item(i).InnerText;
                        list.Add(channel);
                    }
                }

            }
            return list;
        }
    }
}
