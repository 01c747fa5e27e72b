/*
 * Configures the shared FourPXBaseBLL flow for this carrier's host: orders go through the
 * createOrderService operation as UTF-8 text/xml, and a sender is required. The channel list is
 * read from an XML file under WebUtility.GetApiUri() instead of from the carrier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.API.Contract;
using System.Xml;
using JSON.GTA.Utilities;

namespace JSON.GTA.Logistics
{
    public class FourPXLogisticsBLL : FourPXBaseBLL
    {
        public override string XmlType
        {
            get
            {
                return "text/xml; charset=utf-8";
            }
        }
        public override string ElementServer
        {
            get
            {
                return "createOrderService";
            }
        }

        public string LogisticsChannelUrl
        {
            get
            {
                return WebUtility.GetApiUri() + "/Data/Channel/4px.xml";
            }
        }

        public override bool HasSender
        {
            get
            {
                return true;
            }
        }

        public override string Uri
        {
            get
            {
                return "http://api.4px.com:8059";
            }
        }

        /// <summary>
        /// Reads Channels/Channel nodes with Key, Name and Detail attributes. Errors from loading
        /// the file propagate unchanged, while errors while reading nodes are rethrown as a plain
        /// Exception that keeps only the original message.
        /// </summary>
        public override LogisticsChannel[] GetChannels()
        {
            XmlDocument doc = WebUtility.LoadXml(LogisticsChannelUrl);
            List<LogisticsChannel> channelList = new List<LogisticsChannel>();
            try
            {
                foreach(XmlNode node in doc.SelectNodes("Channels/Channel"))
                {
                    string key = node.GetAttributeValue("Key");
                    string name = node.GetAttributeValue("Name");
                    string detail = node.GetAttributeValue("Detail");
                    channelList.Add(new LogisticsChannel(name, key, detail));
                }
                return channelList.ToArray();
            }
            catch(Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
    }
}
