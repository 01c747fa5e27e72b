namespace JSON.GTA.Entity
{
    /// <summary>
    /// 店铺的欧盟增值税登记。
    /// </summary>
    public class EUVTATax
    {
        public OnlineShop OnlineShop { get; set; }

        public EUVTATaxType EUVTATaxType { get; set; }

        /// <summary>
        /// 税号
        /// </summary>
        public string Tax { get; set; }
    }

    public enum EUVTATaxType
    {
        /// <summary>
        /// 欧盟增值税号
        /// </summary>
        EUVATNumber,
    }
}
