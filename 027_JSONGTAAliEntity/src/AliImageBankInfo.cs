namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 图片银行信息
    /// </summary>
    public class AliImageBankInfo
    {
        /// <summary>
        /// 容量
        /// </summary>
        public double Capicity { get; set; }
        /// <summary>
        /// 已使用的
        /// </summary>
        public double Useage { get; set; }
    }
}
