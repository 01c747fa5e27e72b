/*
 * Declares an import of cross-platform product data from another shop, run under a GTATask, plus a
 * generic equality delegate type.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using System.ComponentModel.DataAnnotations;
using JSON.GTA.Tasks;

namespace JSON.GTA.Wish.DataConverter
{
    public delegate bool EqualsComparer<T>(T x, T y);

    public interface IShopInteraction
    {
        void ImportProduct(ICrossPlatform[] ProductData, ONLINE_SHOP fromShop, GTATask task);

    }


}
