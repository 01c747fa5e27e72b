/*
 * Holds the DhGate country list as one shared instance, loaded from Countries.xml when the type is
 * first used and refreshed online through CountryAPI. Lookups go through the string indexer, on
 * which the English and Chinese name helpers are built.
 */
using System;
using System.Linq;
using JSON.GTA.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.DHGate.API;
using JSON.GTA.DHGate.Entity;


namespace JSON.GTA.DHGate.BLL
{
    /// <summary>
    /// 国家类型BLL
    /// </summary>
    public class CountryBLL : BasicDataBLL<DHCountry>
    {
        /// <summary>
        /// Private, so _instance is the only object, and the file named "Countries" backs it.
        /// </summary>
        private CountryBLL()
            : base("Countries")
        { }

        #region override

        protected override DHCountry[] GetOnlineList(OnlineShop currentShop)
        {
            return new CountryAPI(currentShop).GetCountryList();
        }

        #endregion


        /// <summary>
        /// 根据国家代码获取国家信息
        /// </summary>
        /// <param name="code">国家代码</param>
        public DHCountry this[string code]
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(code) && Datas != null)
                {
                    // Both sides are trimmed and upper-cased and either Name or CountryId may
                    // match, so " us " finds an entry whose CountryId is "US". The first match in
                    // array order wins.
                    string compareCode = code.Trim().ToUpper();
                    return Datas.FirstOrDefault(d => d.Name.Trim().ToUpper() == compareCode || d.CountryId.Trim().ToUpper() == compareCode);
                }

                // A blank code or a null Datas gives null.
                return null;
            }
        }

        /// <summary>
        /// 根据国代码获取国家英文名称
        /// </summary>
        public string GetEnName(string code)
        {
            var country = this[code];
            // An unknown code comes back unchanged instead of null.
            return country == null ? code : country.Name;
        }

        /// <summary>
        /// 根据国家代码获取国家中文名称
        /// </summary>
        public string GetCnName(string code)
        {
            var country = this[code];
            return country == null ? code : country.Description;
        }


        /// <summary>
        /// The static initializer runs the constructor, which reads the cached file when the type
        /// is first used.
        /// </summary>
        private static readonly CountryBLL _instance = new CountryBLL();
        public static CountryBLL Instance
        {
            get
            {
                return _instance;
            }
        }
    }
}
