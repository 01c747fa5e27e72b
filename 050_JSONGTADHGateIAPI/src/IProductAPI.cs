/*
 * Contract for getting one product by its numeric id.
 */
using JSON.GTA.DHGate.Entity;

namespace JSON.GTA.DHGate.IAPI
{
    public interface IProductAPI
    {
        DHProduct GetProduct(long productId);
    }
}
