/*
 * Plain holders for rows of two lookup tables: destination countries, and insurance types. Each
 * row has a code, a Chinese name and an English name.
 */
namespace JSON.GTA.Logistics.FourPX
{
    /// <summary>
    /// 4PX 的目的国家(4PX.xls 第1页)：代码、中文名、英文名
    /// </summary>
    public class CountryInfo
    {
        public CountryInfo(string code, string cnName, string enName)
        {
            this.Code = code;
            this.CnName = cnName;
            this.EnName = enName;
        }

        public string Code { get; set; }

        public string CnName { get; set; }

        public string EnName { get; set; }
    }

    /// <summary>
    /// 4PX 的保险类型(4PX.xls 第6页)：代码、中文名、英文名
    /// </summary>
    public class InsurType
    {
        /// <summary>
        /// InsureCode is the code for this insurance type.
        /// </summary>
        public InsurType(string insureCode, string cnName, string enName)
        {
            this.InsureCode = insureCode;
            this.CnName = cnName;
            this.EnName = enName;
        }

        public string InsureCode { get; set; }

        public string CnName { get; set; }

        public string EnName { get; set; }
    }
}
