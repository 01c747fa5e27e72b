/*
 * A plain data record pairing a two-letter country code with its English and Chinese names.
 */
namespace JSON.GTA.Wish.Entity
{
    /// <summary>
    /// 国家（收件人国家的中英文名，本地保存的基础数据）
    /// </summary>
    public class Country
    {
        /// <summary>
        /// 国家二字码
        /// </summary>
        public string CountryCode { get; set; }

        public string CountryEnName { get; set; }

        public string CountryCnName { get; set; }
    }
}
