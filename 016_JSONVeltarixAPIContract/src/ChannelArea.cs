using System.Runtime.Serialization;

namespace JSON.Veltarix.API.Contract {
    /// <summary>
    /// 物流渠道分区条件
    /// </summary>
    [DataContract]
    public class ChannelArea {
        /// <summary>
        /// 国家中文名
        /// </summary>
        [DataMember]
        public string CountryCn { get; private set; }
        /// <summary>
        /// 最小派送时间
        /// </summary>
        [DataMember]
        public int MinAgingDays { get; private set; }
        /// <summary>
        /// 最大派送时间
        /// </summary>
        [DataMember]
        public int MaxAgingDays { get; private set; }
        /// <summary>
        /// 最大重量
        /// </summary>
        [DataMember]
        public int MaxWeight { get; private set; }
        /// <summary>
        /// 最大长度
        /// </summary>
        [DataMember]
        public int MaxLength { get; private set; }
        /// <summary>
        /// 最大体积
        /// </summary>
        [DataMember]
        public int MaxVolume { get; private set; }
        /// <summary>
        /// 产品携带情况
        /// </summary>
        [DataMember]
        public BatteryStatus BatteryStatus { get; private set; }

        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="countryCn">国家中文名。</param>
        /// <param name="batteryStatus">产品携带情况。</param>
        /// <param name="minAgingDays">最小派送时间。</param>
        /// <param name="maxAgingDays">最大派送时间。</param>
        /// <param name="maxWeight">最大重量。</param>
        /// <param name="maxLength">最大长度。</param>
        /// <param name="maxVolume">最大体积。</param>
        public ChannelArea(string countryCn, BatteryStatus batteryStatus, int minAgingDays, int maxAgingDays, int maxWeight, int maxLength, int maxVolume) {
            this.CountryCn = countryCn;
            this.BatteryStatus = batteryStatus;
            this.MinAgingDays = minAgingDays;
            this.MaxAgingDays = maxAgingDays;
            this.MaxWeight = maxWeight;
            this.MaxLength = maxLength;
            this.MaxVolume = maxVolume;
        }
    }
}
