/*
 * Loads the third-party carrier list from an XML file in the setting folder and splits it into the
 * user's common carriers and the rest. The order of the common carriers is kept in a text file
 * with one Value per line. The constructor reads both files once. SetDisplayItems replaces the
 * common list, rewrites the text file and raises CommonItemsChanged. SetItems rebuilds CommonItems
 * and NoCommonItems together, so each item of AllItems ends up in exactly one of them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 常用物流配置：线上发货的第三方物流(Logistics/Setting/SmtThridLogisticsConfig.xml，List/Item的Value、Name、IsNew)，
    /// 其中常用的显示为订单界面的按钮，依次保存在Logistics/Setting/SmtThridCommon.txt
    /// </summary>
    public class SmtThridLogisticsConfig
    {
        /// <summary>
        /// Created on first use of Current and reused afterwards, so the files are read once unless
        /// an instance is constructed directly.
        /// </summary>
        private static SmtThridLogisticsConfig _current;

        public static SmtThridLogisticsConfig Current
        {
            get
            {
                if (_current == null)
                {
                    _current = new SmtThridLogisticsConfig();
                }
                return _current;
            }
        }

        public SmtThridLogisticsConfig()
        {
            var file = Path.Combine(LogisticsHelper.SettingPath, "SmtThridLogisticsConfig.xml");
            var doc = new XmlDocument();
            // With no resolver, loading does not fetch external resources such as a DTD.
            doc.XmlResolver = null;
            try
            {
                doc.Load(file);
            }
            catch
            {
                // Any load failure, whether a missing file or malformed XML, becomes one exception
                // that names the path. The inner exception is not kept.
                throw new Exception(string.Format("无法找到文件或文件有误({0})。", file));
            }
            // Each List/Item node becomes one item. IsNew is true only when the attribute text
            // equals True exactly, because the string comparison is case-sensitive.
            AllItems = new ReadOnlyCollection<SmtThridLogisticsConfigItem>(doc.SelectNodes("List/Item").Cast<XmlNode>()
                .Select(n => new SmtThridLogisticsConfigItem(n.GetAttributeValue("Value"), n.GetAttributeValue("Name"), n.GetAttributeValue("IsNew") == "True")).ToList());
            // A missing common file means there are no common items.
            var common = File.Exists(GetCommonFile()) ? File.ReadAllLines(GetCommonFile()) : new string[0];
            // Saved values are matched to AllItems by Value, in file order. Unknown values drop
            // out and repeats collapse: lines B, X, B with X unknown give [B].
            SetItems(common.Select(v => AllItems.FirstOrDefault(i => i.Value == v)).Where(i => i != null).Distinct());
        }

        /// <summary>
        /// 所有线上发货的第三方物流
        /// </summary>
        public ReadOnlyCollection<SmtThridLogisticsConfigItem> AllItems { get; private set; }

        /// <summary>
        /// 常用的物流，按保存的顺序
        /// </summary>
        public ReadOnlyCollection<SmtThridLogisticsConfigItem> CommonItems { get; private set; }

        /// <summary>
        /// 其余的物流
        /// </summary>
        public ReadOnlyCollection<SmtThridLogisticsConfigItem> NoCommonItems { get; private set; }

        /// <summary>
        /// 常用物流改变事件
        /// </summary>
        public event EventHandler CommonItemsChanged;

        /// <summary>
        /// Keeps the common items in the order given and lists the rest in AllItems order.
        /// </summary>
        private void SetItems(IEnumerable<SmtThridLogisticsConfigItem> commonItems)
        {
            CommonItems = new ReadOnlyCollection<SmtThridLogisticsConfigItem>(commonItems.ToList());
            NoCommonItems = new ReadOnlyCollection<SmtThridLogisticsConfigItem>(AllItems.Except(CommonItems).ToList());
        }

        /// <summary>
        /// 设置并保存常用的物流；为null时不变
        /// </summary>
        public void SetDisplayItems(IEnumerable<SmtThridLogisticsConfigItem> items)
        {
            if (items == null)
            {
                return;
            }
            // Only Value is read, so the items passed in need not be the instances held in
            // AllItems. They are mapped back to those instances exactly as on load.
            var values = items.Select(i => i.Value).ToList();
            SetItems(values.Select(v => AllItems.FirstOrDefault(i => i.Value == v)).Where(i => i != null).Distinct());
            // Saves the filtered list, not the input, so the file holds only known and distinct
            // values.
            File.WriteAllLines(GetCommonFile(), CommonItems.Select(i => i.Value));
            if (CommonItemsChanged != null)
            {
                // Raised only after the file has been written. If writing throws, the properties
                // have already changed but the event is not raised.
                CommonItemsChanged(this, EventArgs.Empty);
            }
        }

        private static string GetCommonFile()
        {
            return Path.Combine(LogisticsHelper.SettingPath, "SmtThridCommon.txt");
        }
    }
}
