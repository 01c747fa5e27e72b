/*
 * Contract for getting the list of shipping types.
 */
using JSON.GTA.DHGate.Entity;

namespace JSON.GTA.DHGate.IAPI
{
    public interface IShippingTypeAPI
    {
        DHShippingType[] GetShippingTypeList();
    }
}
