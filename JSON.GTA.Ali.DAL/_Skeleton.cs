using JSON.GTA.Entity;
namespace JSON.GTA.Ali.DAL
{
    public partial interface IProductDAL { }
    public partial interface IProductCategoryDAL { }
    public partial interface IOnlineDeliveryDAL { }
    public partial interface IBuyerGroupDAL { }
    public partial interface IAliBuyerLevelDAL { }
    public partial interface IAliForecasRecordDAL { }
    public partial interface IArchiveDAL { }
    public partial interface IMappingDAL { }
    public partial interface IImageDAL { }
    public partial interface ILogisticsDAL { }
    public partial interface IReceiptRecordDAL { }
    public partial interface IProductDetailModuleDAL { }
    public partial class DALFactory
    {
        public IProductDAL CreateProductDAL(OnlineShop shop) { return null; }
        public IProductCategoryDAL CreateProductCategoryDAL(OnlineShop shop) { return null; }
        public IOnlineDeliveryDAL CreateOnlineDeliveryDAL() { return null; }
        public IBuyerGroupDAL CreateBuyerGroupDAL { get { return null; } }
        public IAliBuyerLevelDAL CreateBuyerLevelDAL() { return null; }
        public IAliForecasRecordDAL CreateForecasRecordDAL() { return null; }
        public IArchiveDAL CreateArchiveDAL() { return null; }
        public IMappingDAL CreateMappingDAL() { return null; }
        public IImageDAL CreateImageDAL(OnlineShop shop) { return null; }
        public ILogisticsDAL CreateLogisticsDAL(string connectionString) { return null; }
        public IProductDetailModuleDAL CreateProductDetailModuleDAL(OnlineShop shop) { return null; }
    }
}
