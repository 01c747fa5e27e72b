namespace JSON.GTA.Ali.Entity
{
    using System;
    /// <summary>
    /// AliAutoLogisticsInfo
    /// </summary>
    public class AliAutoLogisticsInfo
    {
        /// <summary>
        /// ShopIdentity
        /// </summary>
        public string ShopIdentity { get; set; }
        /// <summary>
        /// LogisticsType
        /// </summary>
        public string LogisticsType { get; set; }
        /// <summary>
        /// TotalQty
        /// </summary>
        public long TotalQty { get; set; }
        /// <summary>
        /// TotalFreight
        /// </summary>
        public decimal TotalFreight { get; set; }
        /// <summary>
        /// CreateTime
        /// </summary>
        public DateTime CreateTime { get; set; }
    }
}
