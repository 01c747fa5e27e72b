/*
 * Mutable row for one saved carrier account, with its credentials, a default flag and five free
 * text fields.
 */
namespace JSON.GTA.Entity
{
    /// <summary>
    /// 本地保存的物流公司账号（Setting 库的 LogisticsAccount 表）；Extend1..5 由各物流公司自用。
    /// </summary>
    public class LogisticsAccount
    {
        /// <summary>
        /// 0 表示尚未保存
        /// </summary>
        public int SeqId { get; set; }

        /// <summary>
        /// 物流公司
        /// </summary>
        public int LogistCompany { get; set; }

        public string AccountId { get; set; }

        public string AccountPassword { get; set; }

        /// <summary>
        /// Nothing in this class keeps IsDefault unique per carrier; that is up to whoever saves
        /// the rows.
        /// </summary>
        public bool IsDefault { get; set; }

        public string Extend1 { get; set; }

        public string Extend2 { get; set; }

        public string Extend3 { get; set; }

        public string Extend4 { get; set; }

        public string Extend5 { get; set; }
    }
}
