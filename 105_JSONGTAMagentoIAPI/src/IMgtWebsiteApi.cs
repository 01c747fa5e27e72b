/*
 * Declares a single call that lists websites as an array.
 */
using JSON.GTA.Magento.Entity;

namespace JSON.GTA.Magento.IAPI
{
    public interface IMgtWebsiteApi : IMgtBaseAPI
    {
        MgtWebsite[] GetList();
    }
}
