using JSON.GTA.Logistics.Valtenex.Properties;
using System;
using System.IO;
using System.Text;
using System.Xml;

namespace JSON.GTA.Logistics.Valtenex
{
    public static class Helper
    {
        public static readonly string addDJCCorder = "http://system.6ls.cc/WebCOrder?action=addYBCorder";
        public static readonly string getChannelUrl = "http://system.6ls.cc/WebCOrder?action=getChannel";
        public static readonly string getReOrderBillid = "http://system.6ls.cc/WebCOrder?action=getReOrderBillid";
        public static readonly string getOrderPrintLabel = "http://system.6ls.cc/WebCOrder?action=getOrderPrintLabel";

        /// <summary>
        /// 检查当前的登录信息是否有效
        /// </summary>
        public static bool ValidationLogin()
        {
            string[] datas = LogisticsClientHelper.Read(LogisticsCompany.Valtenex);
            if (datas != null && datas.Length == 2 && !string.IsNullOrWhiteSpace(datas[0]) && !string.IsNullOrWhiteSpace(datas[1]))
            {
                return true;
            }
            else
            {
                return LoginWindow.ShowWindow();
            }
        }

        /// <summary>
        /// 组装登录xml字符串方法
        /// </summary>
        /// <param name="datas"></param>
        /// <returns></returns>
        public static string GetLoginXml(string[] datas)
        {
            MemoryStream stream = new MemoryStream();

            System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings();
            settings.Encoding = new UTF8Encoding(true);
            settings.Indent = true;

            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                writer.WriteStartElement("CreateAndPreAlertOrderService");
                writer.WriteElementString("authtoken", datas[1]);
                writer.WriteElementString("clientid", datas[0]);
                writer.WriteFullEndElement();
            }


            string str = Encoding.UTF8.GetString(stream.ToArray());
            return str.Substring(str.IndexOf('<'));
        }

        public static string[] GetCusPas()
        {
            return LogisticsClientHelper.Read(LogisticsCompany.Valtenex);
        }
    }
}
