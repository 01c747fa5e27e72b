/*
 * One shared factory object is built when the type is first used, and it creates the data-access
 * objects. Each Create method here returns a new object, bound either to the shop passed in or to
 * a fixed database from DatabaseInfo.
 */
namespace JSON.GTA.Ali.DAL
{
    /// <summary>
    /// 速卖通数据访问对象的工厂（单例）
    /// </summary>
    public partial class DALFactory
    {
        private static readonly DALFactory _instance = new DALFactory();

        /// <summary>
        /// The private constructor leaves EnsureInstance as the only way to reach a factory.
        /// </summary>
        private DALFactory()
        {
        }

        /// <summary>
        /// Returns the same object on every read, and nothing is created lazily.
        /// </summary>
        public static DALFactory EnsureInstance
        {
            get { return _instance; }
        }

        public IMSOrderDAL CreateMSOrderDAL()
        {
            return new MSOrderDAL();
        }

        public IProductDAL CreateProductDAL(JSON.GTA.Entity.OnlineShop shop)
        {
            return new ProductDAL(shop);
        }

        public IProductCategoryDAL CreateProductCategoryDAL(JSON.GTA.Entity.OnlineShop shop)
        {
            return new ProductCategoryDAL(shop);
        }

        public IProductDetailModuleDAL CreateProductDetailModuleDAL(JSON.GTA.Entity.OnlineShop shop)
        {
            return new ProductDetailModuleDAL(shop);
        }

        public INationQuoteTemplateDAL CreateNationQuoteTemplateDAL()
        {
            return new NationQuoteTemplateDAL();
        }

        public IMappingDAL CreateMappingDAL()
        {
            return new MappingDAL();
        }

        public IIssueDAL CreateIssueDAL()
        {
            return new IssueDAL(JSON.GTA.Entity.DatabaseInfo.IssueDB.ConnectionString);
        }

        public IMarketingDAL CreateMarketingDAL(JSON.GTA.Entity.OnlineShop shop)
        {
            return new MarketingDAL(shop);
        }

        public IOnlineDeliveryDAL CreateOnlineDeliveryDAL()
        {
            return new OnlineDeliveryDAL();
        }
    }
}
