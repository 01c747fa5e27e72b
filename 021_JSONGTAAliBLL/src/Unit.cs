/*
 * Adapts the platform unit API behind IUnit to the business layer: the constructor obtains the API
 * for a shop from APIFactory, and GetUnits fetches the unit list on first use and returns the
 * cached list afterwards.
 */
using System.Collections.Generic;
using System.Xml.XPath;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.Ali.Exceptions;
using JSON.GTA.Ali.AliFactory;
using JSON.GTA.BLL;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 单位表 api库适配于BLL.GTA
    /// </summary>
    public class Unit
    {
        private IUnit unitAPI = null;
        /// <summary>
        /// Static, so the cached list is shared by every Unit instance, whatever shop each was
        /// created for.
        /// </summary>
        private static IList<AliUnit> Units = null;

        public Unit(ONLINE_SHOP shop)
        {
            this.CurrentShop = shop;   
            // The API object is chosen by the factory from the shop passed in.
            unitAPI = APIFactory.CreateUnitAPI(CurrentShop);           
        }

        /// <summary>
        /// 当前连接的平台
        /// </summary>
        public ONLINE_SHOP CurrentShop { get; private set; }

        /// <summary>
        /// 获取产品单位
        /// </summary>
        public IList<AliUnit> GetUnits()
        {
            // Only the first call across all instances reaches the API; a null result leaves the
            // cache empty, so the next call tries again.
            if (Units == null)
            {
                Units = unitAPI.Get();
            }
            return Units;
        }
    }
}
