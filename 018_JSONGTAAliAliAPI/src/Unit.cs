/*
 * Supplies the unit-of-measure list, read from Units.xml inside the folder named by
 * CurrentShop.Platform. The list is cached in a static field shared by every instance. GetByID
 * searches that same list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.IAli;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using System.Xml;
using System.IO;

namespace JSON.GTA.Ali.AliAPI
{
    /// <summary>
    /// ali计量单位 API
    /// </summary>
    public class Unit : IBaseAliAPI, IUnit
    {
        /// <summary>
        /// Being static, the first successful load serves all later callers, whatever
        /// CurrentShop.Platform they carry.
        /// </summary>
        private static IList<AliUnit> Units;
        /// <summary>
        /// 获取ali 计量单位 列表
        /// </summary>
        /// <returns>ali 计量单位 列表</returns>
        public IList<AliUnit> Get()
        {
            if (Units == null)
            {
                string xmlPath = Path.Combine(CurrentShop.Platform, "Units.xml");
                XmlDocument xmlDocument = new XmlDocument();
                // A missing file leaves Units null, so Get returns null and tries to load again on
                // the next call.
                if (File.Exists(xmlPath))
                {
                    xmlDocument.Load(xmlPath);
                    IList<AliUnit> l = new List<AliUnit>();
                    AliUnit u;
                    string[] names;
                    foreach (XmlNode unitNode in xmlDocument.DocumentElement.ChildNodes)
                    {
                        u = new AliUnit();
                        u.Id = Convert.ToInt32(unitNode.Attributes["value"].Value);
                        // The text is split on commas: an element with value="3" and text "a,b"
                        // gives Id 3, a "zh" name of "a" and an "en" name of "b".
                        names = unitNode.InnerText.Split(new char[] { ',' });
                        u.Names.Add("zh", names[0]);
                        u.Names.Add("en", names[1]);
                        l.Add(u);
                    }
                    Units = l;
                }

            }
            return Units;
        }

        /// <summary>
        /// 店铺
        /// </summary>
        public ONLINE_SHOP CurrentShop
        {
            get;
            set;
        }

        /// <summary>
        /// 通过ID 获取一个计量单位对象
        /// </summary>
        /// <param name="ID">计量单位的ID</param>
        /// <returns>计量单位对象</returns>
        public AliUnit GetByID(long ID)
        {
            IList<AliUnit> l = Get();
            AliUnit unit = new AliUnit();
            // FirstOrDefault gives null when no unit has that id.
            unit = l.FirstOrDefault(u => u.Id == ID);
            return unit;
        }
    }
}
