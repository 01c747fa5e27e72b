/*
 * Looks up the tracking history of a parcel number. Track sends GlobalPostal and Local numbers to
 * ChinaPostHelper and every other type to CaiNiaoTrackHelper. A null reply or any exception is
 * turned into a LogisticsResult instead of being thrown. The two service addresses are static,
 * read from appSettings once in the static constructor, and can be reassigned afterwards.
 * XmlHelper reads child nodes of an XmlNode by name.
 */
using System;
using System.Configuration;
using JSON.Trackers.Entity;

namespace JSON.Trackers
{
    /// <summary>
    /// 物流轨迹查询：邮政小包（GlobalPostal、Local）查中国邮政，其余查菜鸟。
    /// 查询服务的地址来自程序配置（appSettings：CaiNiaoTrackUri、ChinaPostTrackUri），没有配置时用服务的公开地址。
    /// </summary>
    public class Tracker
    {
        /// <summary>
        /// Runs once, before Tracker is first used. Values assigned later through the properties
        /// replace the configured ones.
        /// </summary>
        static Tracker()
        {
            CaiNiaoTrackUri = ConfigurationManager.AppSettings["CaiNiaoTrackUri"] ?? "https://global.cainiao.com/detail.htm";
            ChinaPostTrackUri = ConfigurationManager.AppSettings["ChinaPostTrackUri"] ?? "http://4pl.routdata.com/mqrysrv/webservice/MailInfoService";
        }

        /// <summary>
        /// 菜鸟轨迹页面的地址
        /// </summary>
        public static string CaiNiaoTrackUri { get; set; }

        /// <summary>
        /// 中国邮政轨迹服务的地址
        /// </summary>
        public static string ChinaPostTrackUri { get; set; }

        /// <summary>
        /// 查询单号的轨迹：查不到时 Status 为 OrderNotExists，查询出错时为 Exception（Message 为错误信息）
        /// </summary>
        public LogisticsResult Track(string trackingNumber, LogisticsType type)
        {
            try
            {
                LogisticsResult result = type == LogisticsType.GlobalPostal || type == LogisticsType.Local
                    ? new ChinaPostHelper().Track(trackingNumber)
                    : new CaiNiaoTrackHelper().Track(trackingNumber);
                return result ?? new LogisticsResult(trackingNumber, type) { Status = LogisticsStatus.OrderNotExists };
            }
            catch (Exception ex)
            {
                // Any exception, including a failed request or a parse error inside a helper,
                // becomes a result that keeps the tracking number and type. The exception text
                // goes into Message.
                return new LogisticsResult(trackingNumber, type) { Status = LogisticsStatus.Exception, Message = ex.Message };
            }
        }
    }

    /// <summary>
    /// 读取 Xml 节点
    /// </summary>
    static class XmlHelper
    {
        /// <summary>
        /// 第一个有内容的子节点的文本；都没有时返回空字符串
        /// </summary>
        public static string GetXmlNodeInnerText(System.Xml.XmlNode node, params string[] names)
        {
            // Names are tried in the order given, and a child with empty or whitespace text counts
            // as missing. With names ("a", "b"), where a holds "  " and b holds " x ", the result
            // is "x".
            foreach (string name in names)
            {
                System.Xml.XmlNode child;
                if (TryGetXmlNode(node, name, out child) && !string.IsNullOrWhiteSpace(child.InnerText))
                    return child.InnerText.Trim();
            }
            return string.Empty;
        }

        public static bool TryGetXmlNode(System.Xml.XmlNode node, string name, out System.Xml.XmlNode child)
        {
            // The XmlNode indexer returns the first child element with that name, or null.
            child = node[name];
            return child != null;
        }
    }
}
