/*
 * Routes cross-border order searches and shipping updates to a plug-in loaded by reflection from
 * JSON.GTA.Ali.BLL.dll in the executable folder. A single instance holds one plug-in object, which
 * is re-initialized for each associated shop of type Ali before each call. Both methods walk the
 * shops in order and stop at the first shop that gives a result.
 */
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace JSON.GTA.BLL
{
  public class CrossShopOrderHelper
  {
    public IList<ICrossShopOrder> CrossShopOrders;
    private ICrossShopOrder CorssShopOrder { get; set; }

    private CrossShopOrderHelper()
    {
      // Loading or creating the plug-in throws if the DLL or type is missing, so EnsureInstance
      // fails and no instance is stored.
      Assembly bll = Assembly.LoadFrom(Path.Combine(AppUtility.ExecPath, "JSON.GTA.Ali.BLL.dll"));
      CorssShopOrder = (ICrossShopOrder)bll.CreateInstance("JSON.GTA.Ali.BLL.CrossShopOrder");
    }
    private static CrossShopOrderHelper crossShopOrderHelper;
    public static CrossShopOrderHelper EnsureInstance()
    {
      if (crossShopOrderHelper == null)
      {
        crossShopOrderHelper = new CrossShopOrderHelper();
        return crossShopOrderHelper;
      }
      return crossShopOrderHelper;
    }
    /// <summary>
    ///查询跨境订单
    /// </summary>
    /// <param name="condition">查询条件</param>
    public object Search(string condition)
    {
      foreach (OnlineShop shop in AppContext.AssociatedShops)
      {
        if (shop.ShopType == API.Contract.ShopType.Ali)
        {
          CorssShopOrder.Init(shop);
          // When the plug-in reports it is locked, the search waits on its InitedDataEvent before
          // running.
          if (CorssShopOrder.IsLock)
          {
            CorssShopOrder.InitedDataEvent.WaitOne();
          }
          object orders = CorssShopOrder.Search(shop, new string[] { condition });
          // The event is set after each search, which releases any other waiting caller.
          CorssShopOrder.InitedDataEvent.Set();
          if (orders != null)
          {
            // The first non-null result wins; null from every Ali shop yields null.
            return orders;
          }
        }
      }
      return null;
    }
    /// <summary>
    /// 更新物流信息
    /// </summary>
    public bool UpdateShippingInfo(object package, string shippingCompany, object shippingWay, string trackingNumber,
      string memo, string trackingWebSite, double? weight, double? freight, double declareValue, string postAccountId, string postAccountName, string postAccountAddress, string returnPostOffice)
    {
      foreach (OnlineShop shop in AppContext.AssociatedShops)
      {
        if (shop.ShopType == API.Contract.ShopType.Ali)
        {
          CorssShopOrder.Init(shop);//对应跨境速卖通
          // Tries each Ali shop in turn; returns true at the first shop whose update succeeds,
          // otherwise false.
          if (CorssShopOrder.UpdateShippingInfo(shop, package, shippingCompany, shippingWay, trackingNumber,
              memo, trackingWebSite, weight, freight, declareValue, postAccountId, postAccountName, postAccountAddress, returnPostOffice))
          {
            return true;
          }
        }
      }
      return false;
    }
  }
}
