namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// One row of car fitment data. Numbers stay numbers and the other fields stay text, as
    /// received.
    /// </summary>
    public class CarCascadeData
    {
        /// <summary>
        /// 国家
        /// </summary>
        public string Country { get; set; }
        /// <summary>
        /// 车
        /// </summary>
        public long CarType { get; set; }
        /// <summary>
        /// 车符合
        /// </summary>
        public string Trim { get; set; }
        /// <summary>
        /// 年
        /// </summary>
        public string Year { get; set; }

        /// <summary>
        /// 发动机
        /// </summary>
        public string Engine { get; set; }

        /// <summary>
        /// 模型
        /// </summary>
        public string Model { get; set; }

        /// <summary>
        /// 品牌
        /// </summary>
        public string Make { get; set; }

        /// <summary>
        /// 汽车
        /// </summary>
        public string Afid { get; set; }

    }
}
