/*
 * Builds the Szyys print-type list from an XML file fetched from the API server at construction.
 * The list is kept as PrintPaper with the first entry selected, and the same entries are grouped
 * by channel key in PrintTypesDic. Construction therefore needs the network and throws if loading
 * or parsing fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Utilities;
using System.Xml;

namespace JSON.GTA.Logistics
{
    using System.Runtime.Serialization;

    [DataContract]
    public class SzyysPrintParameter : PrintParameterBase
    {
        /// <summary>
        /// Field initialisers run before the constructor body, so the URI and the dictionary are
        /// ready when GetLable is called.
        /// </summary>
        string ChannelUri = string.Concat(WebUtility.GetApiUri(), "/Data/Channel/Szyys.xml") ;
        public Dictionary<string, List<Map>> PrintTypesDic { get; set; } = new Dictionary<string, List<Map>>();

        public SzyysPrintParameter()
        {
            this.PrintPaper = GetLable();
            // Selects the first print type, or null if the file lists none.
            SelectPrintPaper = PrintPaper.FirstOrDefault();
        }

        List<Map> _printPaper;
        /// <summary>
        /// 打印类型
        /// </summary>
        public List<Map> PrintPaper
        {
            get { return _printPaper; }
            set
            {
                if (this._printPaper != value)
                {
                    this._printPaper = value;
                    OnPropertyChanged("PrintPaper");
                }
            }
        }
        Map _selectPrintPaper;
        /// <summary>
        /// 选择打印类型
        /// </summary>
        public Map SelectPrintPaper
        {
            get { return _selectPrintPaper; }
            set
            {
                if (this._selectPrintPaper != value)
                {
                    this._selectPrintPaper = value;
                    OnPropertyChanged("SelectPrintPaper");
                }
            }
        }


        /// <summary>
        /// 获取所有的打印类型
        /// </summary>
        /// <returns></returns>
        List<Map> GetLable()
        {
            List<Map> allPrintPaper = new List<Map>();
            try
            {
                XmlDocument xd = WebUtility.LoadXml(ChannelUri);

                // Expects Item elements under a root Items element, each with Name and Key
                // attributes and PrintItem children.
                XmlNodeList nodeList = xd.SelectNodes("Items/Item");
                foreach (XmlNode item in nodeList)
                {
                    List<Map> printPapers = new List<Map>();
                    XmlNodeList printItems = item.SelectNodes("PrintItem");
                    string itemName = item.GetAttributeValue("Name");
                    string itemKey = item.GetAttributeValue("Key");
                    foreach (XmlNode printItem in printItems)
                    {
                        // For an item named A with a print item named B and key k, the entry shows
                        // "A【B】" and carries k.
                        string name = $"{itemName}【{printItem.GetAttributeValue("Name")}】";
                        string key = printItem.GetAttributeValue("Key");
                        printPapers.Add(new Map(name, key));
                    }
                    // 获取渠道配置信息
                    if (!PrintTypesDic.ContainsKey(itemKey))
                    {
                        PrintTypesDic.Add(itemKey, printPapers);
                    }
                    allPrintPaper.AddRange(printPapers);
                }
            }
            catch (Exception ex)
            {
                // Rethrows with only the message, so the original exception type and stack trace
                // are lost.
                throw new Exception(ex.Message);
            }
            return allPrintPaper;
        }
    }
}
