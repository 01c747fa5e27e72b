/*
 * Reads a task file of prefixed lines and takes the shop id, the user id and semicolon-separated
 * product ids from it. It then loads that shop, attaches an auth object, a platform directory and
 * a database to it, and passes the parsed product ids to OnlineAeProducts.
 */
using JSON.GTA.BLL;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace JSON.GTA.Ali.Schedules
{
    class Excutor
    {
        public void Excute(string file)
        {
            var lines = File.ReadAllLines(file);
            long shopid = 0;
            string[] products = null;
            long userid = 0;
            // Each matching prefix overwrites any earlier value, so a later Shop:, Products: or
            // UserId: line wins. A value that fails to parse leaves 0, because TryParse writes 0
            // on failure.
            foreach (var l in lines)
            {
                if (l.StartsWith("Shop:"))
                {
                    long.TryParse(l.Replace("Shop:", ""), out shopid);
                }
                if (l.StartsWith("Products:"))
                {
                    var productstr = l.Replace("Products:", "");
                    // For example "Products:123;456;" gives ["123","456"], because empty entries
                    // are dropped.
                    products = productstr.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                }
                if (l.StartsWith("UserId:"))
                {
                    long.TryParse(l.Replace("UserId:", ""), out userid);
                }            
            }

            Shop shopbll = new Shop();
            var shop = shopbll.GetById(userid, shopid);
            shop.ShopAuth = new Ali.BLL.Shop();
            // Platform is set to the directory that holds the Ali.BLL assembly.
            shop.Platform = Path.GetDirectoryName(typeof(Ali.BLL.Shop).Assembly.Location);
            var db = new Ali.BLL.DB(shop);
            shop.DBS = db.EnsureDB();
            var productbll = Ali.BLL.Product.EnsureInstance(shop);
            IList<long> aeproducts = new List<long>();
            foreach(var p in products)
            {
                long pid = 0;
                // Entries that are not valid longs are skipped rather than added as 0.
                if (long.TryParse(p, out pid))
                {
                    aeproducts.Add(pid);
                }
            }
            productbll.OnlineAeProducts(aeproducts.ToArray());
        }

    }
}
