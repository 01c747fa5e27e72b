/*
 * Hands out the buyer-group object of whichever shop is current at the moment the property is
 * read.
 */
namespace JSON.GTA.Ali.DAL
{
    public partial class DALFactory
    {
        /// <summary>
        /// 当前店铺（AppContext.CurrentShop）的买家分组（021 GroupsBLL、BuyerBLL）
        /// </summary>
        public IBuyerGroupDAL CreateBuyerGroupDAL
        {
            get { return BuyerGroupDAL.CreateInstance(JSON.GTA.AppContext.CurrentShop); }
        }
    }
}
