/*
 * Maps a country code and name to a RiskType level; each level has an English and a Chinese member
 * with the same value, so either name parses to it.
 */
namespace JSON.GTA.API.Contract.Entity.Filter
{
    /// <summary>
    /// 线上物流（投保）的国家风险等级
    /// </summary>
    public enum RiskType : byte
    {
        LowRisk = 0,
        低风险 = LowRisk,
        MidRisk = 1,
        中风险 = MidRisk,
        HightRisk = 2,
        高风险 = HightRisk,
    }

    /// <summary>
    /// 一个国家的风险等级（快速模板的风险国家表，按国家代码查）
    /// </summary>
    public class LogisticsRiskRate
    {
        public string CountryCode { get; set; }

        public string CountryName { get; set; }

        public RiskType Level { get; set; }
    }
}
