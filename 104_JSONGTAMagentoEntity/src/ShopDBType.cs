namespace JSON.GTA.Magento.Entity
{
    /// <summary>
    /// Shop Database class
    /// </summary>
    public class ShopDBType
    {
        #region Value

        /// <summary>
        /// product
        /// </summary>
        public const int Product = 0;

        #endregion
        #region instance method

        /// <summary>
        /// constructor
        /// </summary>
        public ShopDBType() { }

        #endregion

    }
}
