/*
 * Category access for the current shop: GetTree returns the category tree as a single MgtCategory.
 */
using JSON.GTA.Magento.Entity;

namespace JSON.GTA.Magento.IAPI
{
    public interface IMgtCategoryApi : IMgtBaseAPI
    {
        MgtCategory GetTree();
    }
}
