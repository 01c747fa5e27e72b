/*
 * Reuses the base logistics class as it is and changes only the company value it reports.
 */
namespace JSON.GTA.Logistics.SFHLExpress
{
    using JSON.GTA.API.Contract;

    /// <summary>
    /// 顺丰(SFHL)：与顺丰相同的接口(066的SFHLExpressLogisticsBLL继承SFexpressLogisticsBLL)，提交、标签由088的SFLogistics完成
    /// </summary>
    public class SFLogistics : JSON.GTA.Logistics.SFExpress.SFLogistics, ILogistics2, ILogistics5
    {
        /// <summary>
        /// `new` hides the base property rather than overriding it, so a reference typed as the
        /// base class still reads the base value.
        /// </summary>
        public new LogisticsCompany Company
        {
            get { return LogisticsCompany.SFHLExpress; }
        }
    }
}
