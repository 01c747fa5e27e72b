/*
 * Keeps one DRSProductBLL per shop id, created under a lock in EnsureInstance, each bound to that
 * shop's product API. Querydsrddisputeproductlist empties dRSProducts and refills it by requesting
 * pages of 50 from page 1 upward, appending each page while IsEmptyAndGreaterThanZero holds for it
 * and stopping at the first page for which it does not.
 */
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using System.Collections.Generic;

namespace JSON.GTA.Ali.BLL
{
  public class DRSProductBLL
  {
    public IProductAPI productAPI;
    private static Dictionary<long, DRSProductBLL> instances = new Dictionary<long, DRSProductBLL>();
    public static DRSProductBLL EnsureInstance(OnlineShop shop)
    {
      lock (instances)
      {
        DRSProductBLL instance;
        if (instances.TryGetValue(shop.ShopId, out instance))
        {
          return instance;
        }
        else
        {
          instance = new DRSProductBLL(shop);
          instances[shop.ShopId] = instance;
          return instance;
        }

      }
    }

    public List<DRSProduct> dRSProducts = new List<DRSProduct>();

    private DRSProductBLL(OnlineShop shop)
    {
      productAPI = ProductQmApi.EnsureInstance(shop);
    }
    public void Querydsrddisputeproductlist()
    {
      dRSProducts.Clear();
      var pageIndex = 1;
      var pageSize = 50;

      while (true)
      {
        var list = productAPI.Querydsrddisputeproductlist(pageIndex,pageSize);
        if (list.IsEmptyAndGreaterThanZero())
        {
          dRSProducts.AddRange(list);
          pageIndex++;
        }
        else
        {
          break;
        }

      }
    }
  }
}
