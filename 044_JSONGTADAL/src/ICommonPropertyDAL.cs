/*
 * Contract to save a common SKU property, delete one by id, and list them all.
 */
namespace JSON.GTA.DAL
{
    using JSON.GTA.Entity;

    public interface ICommonPropertyDAL
    {
        void SaveCommonProperty(CommonSkuProperty property);

        bool DeleteCommonProperty(int propertyId);

        CommonSkuProperty[] SelectCommonProperty();
    }
}
