/*
 * Loads the platform-wide list of measurement units from an XML file once, on first use, and
 * answers unit-name lookups against it. Both the instance and the unit list are created through
 * Lazy. Every unit node carries a numeric value attribute and comma-separated names.
 * GetActualUnitName picks the singular or plural English name for a quantity.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 速卖通的计量单位（全平台一份）：平台目录下 Units.xml 的 &lt;unit value="编号"&gt;中文名,英文名[,英文复数]&lt;/unit&gt;
    /// （018 的 Unit 读的同一个文件），第一次用到时读出
    /// </summary>
    public class UnitBLL
    {
        private static readonly Lazy<UnitBLL> _instance = new Lazy<UnitBLL>(() => new UnitBLL());

        private readonly Lazy<ReadOnlyCollection<AliUnit>> _units;

        private UnitBLL()
        {
            // The file path is built only when Units is first read, not when the instance is
            // created.
            _units = new Lazy<ReadOnlyCollection<AliUnit>>(() => new ReadOnlyCollection<AliUnit>(ReadUnits(Path.Combine(OnlineShop.GetPlatformPath(ShopType.Ali), "Units.xml"))));
        }

        public static UnitBLL Instance
        {
            get { return _instance.Value; }
        }

        public ReadOnlyCollection<AliUnit> Units
        {
            get { return _units.Value; }
        }

        private static List<AliUnit> ReadUnits(string file)
        {
            var units = new List<AliUnit>();
            // With no file the list is simply empty, and GetActualUnitName then returns every name
            // unchanged.
            if (!File.Exists(file))
                return units;
            var document = new XmlDocument();
            document.Load(file);
            foreach (XmlNode node in document.DocumentElement.ChildNodes)
            {
                if (node.NodeType != XmlNodeType.Element)
                    continue;
                // The text is split on commas into names. For example, value "5" with text
                // "件,piece,pieces" becomes a unit numbered 5 with a Chinese name, "piece" and
                // plural "pieces". With only two names the plural is null.
                string[] names = node.InnerText.Split(',');
                units.Add(new AliUnit(Convert.ToInt32(node.Attributes["value"].Value), names[0].Trim(), names[1].Trim(), names.Length > 2 ? names[2].Trim() : null));
            }
            return units;
        }

        /// <summary>
        /// 数量的单位名：单位（英文名）有复数名且数量多于 1 时用复数名
        /// </summary>
        public string GetActualUnitName(string unitName, int quantity)
        {
            // The input may be either the singular or the plural English name, compared without
            // regard to case. The first matching unit wins.
            var unit = Units.FirstOrDefault(u => string.Equals(u.EnName, unitName, StringComparison.OrdinalIgnoreCase) || string.Equals(u.EnNames, unitName, StringComparison.OrdinalIgnoreCase));
            if (unit == null)
                return unitName;
            // Example: "pieces" with quantity 1 matches through its plural and returns "piece".
            // With quantity 3 it returns "pieces". A name that matches no unit comes back as
            // passed.
            return quantity > 1 && !string.IsNullOrEmpty(unit.EnNames) ? unit.EnNames : unit.EnName;
        }
    }
}
