/*
 * Loads the country table from an XML file into a read-only list and finds a country by code or
 * name. Current loads the default file on first use and reuses it on later calls, while Create can
 * build a list from any file.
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
    /// 国家列表
    /// </summary>
    public class Country2Collection : ReadOnlyCollection<Country2>
    {
        private static Country2Collection _current;

        private Country2Collection(IList<Country2> countries)
            : base(countries)
        {
        }

        /// <summary>
        /// 所有国家：程序目录下Logistics/Setting/Country.xml
        /// </summary>
        public static Country2Collection Current
        {
            get
            {
                // If Create throws, for example because the file is missing, _current stays null
                // and the next read tries again.
                if (_current == null)
                {
                    _current = Create(Path.Combine(LogisticsHelper.SettingPath, "Country.xml"));
                }
                return _current;
            }
        }

        /// <summary>
        /// 从国家列表文件创建：Countries/Country元素，属性Code、NameEN、NameCN
        /// </summary>
        public static Country2Collection Create(string file)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, the document does not fetch external resources named in the file,
            // such as an external DTD.
            doc.XmlResolver = null;
            doc.Load(file);
            return new Country2Collection(doc.SelectNodes("Countries/Country").Cast<XmlNode>()
                .Select(n => new Country2(n.GetAttributeValue("Code"), n.GetAttributeValue("NameEN"), n.GetAttributeValue("NameCN"))).ToList());
        }

        /// <summary>
        /// 按国家简码、英文名或中文名(不区分大小写)查找，找不到时返回null
        /// </summary>
        public Country2 this[string country]
        {
            get
            {
                if (string.IsNullOrWhiteSpace(country))
                {
                    return null;
                }
                country = country.Trim();
                // Code and English name are compared ignoring case, and the Chinese name exactly.
                // Each is tried over the whole list before the next, and the first match in file
                // order wins, so " us " trimmed to "us" matches a code "US" before any name.
                return this.FirstOrDefault(c => string.Equals(c.Code, country, StringComparison.OrdinalIgnoreCase))
                    ?? this.FirstOrDefault(c => string.Equals(c.NameEN, country, StringComparison.OrdinalIgnoreCase))
                    ?? this.FirstOrDefault(c => c.NameCN == country);
            }
        }
    }
}
