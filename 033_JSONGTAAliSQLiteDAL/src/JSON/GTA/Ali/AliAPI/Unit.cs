/*
 * Loads a list of units from the file Units.xml in the current shop's Platform folder and caches
 * it in a static field that every instance shares. The first call to Get reads the file; later
 * calls return the cached list. GetByID searches that list by Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.AliAPI
{
    public class Unit:JSON.GTA.Ali.IDAL.IUnit
    {
        /// <summary>
        /// Shared by all instances, so the list comes from the Platform folder of whichever shop
        /// first loads it. It stays null while the file is missing, so later calls try to read the
        /// file again.
        /// </summary>
        private static IList<AliUnit> Units;
        public IList<AliUnit> Get()
        {
            if (Units == null)
            {
                string path = Path.Combine(CurrentShop.Platform,"Units.xml");
                XmlDocument xmlDoc = new XmlDocument();
                if (File.Exists(path))
                {
                    xmlDoc.Load(path);
                    IList<AliUnit> list = new List<AliUnit>();
                    AliUnit model;
                    foreach (XmlNode node in xmlDoc.DocumentElement.ChildNodes)
                    {
                        model = new AliUnit();
                        model.Id = Convert.ToInt32( node.Attributes["value"].Value);
                        // Inner text "a,b" sets Names["zh"] to "a" and Names["en"] to "b". The
                        // text must hold at least one comma.
                        string[] names = node.InnerText.Split(',');
                        model.Names.Add("zh",names[0]);
                        model.Names.Add("en",names[1]);
                        list.Add(model);
                    }
                    Units = list;
                }

            }
            return Units;
            

        }

        public JSON.GTA.Entity.ONLINE_SHOP CurrentShop { get; set; }

        #region IUnit 成员


        public AliUnit GetByID(long ID)
        {
            IList<AliUnit> list = this.Get();
            AliUnit dd = new AliUnit();
            dd = list.FirstOrDefault(u => u.Id == ID);
            return dd;
        }
        #endregion
    }
}
