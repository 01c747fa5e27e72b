using System.Collections.Generic;
using System.Linq;
using JSON.GTA.BLL;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// The countries offered by the evaluation texts: "ALL" (every country) first, then the
    /// local country list. Built once, so the same Country objects come back on every read.
    /// </summary>
    static class Countrys
    {
        public const string AllCode = "ALL";

        private static List<Country> _instance;

        public static IList<Country> Instance
        {
            get
            {
                if (_instance == null)
                {
                    var list = new List<Country> { new Country { Code = AllCode, EnName = "All countries", CnName = "所有国家" } };
                    list.AddRange(CountryCodeBll.EnsureInstance().CountryCodes
                        .Where(c => !string.IsNullOrEmpty(c.Code) && c.Code != AllCode)
                        .Select(c => new Country { Code = c.Code, EnName = c.EnName, CnName = c.CnName }));
                    _instance = list;
                }
                return _instance;
            }
        }
    }

    class Country
    {
        public string CnName { get; set; }

        public string Code { get; set; }

        public string EnName { get; set; }

        /// <summary>
        /// Text shown in the country combo box, for example "China(中国)".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}({1})", this.EnName, this.CnName);
        }
    }
}
