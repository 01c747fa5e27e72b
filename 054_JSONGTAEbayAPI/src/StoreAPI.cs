/*
 * Reads the authorized shop's eBay store for a caller-chosen site with a GetStore call and copies
 * its name, description, URL and custom category tree into an EbayStoreDetails. GetStore maps the
 * top-level categories and hands each one to GetChildCategory, which fills in the nested levels
 * recursively. It returns null when the response carries no acknowledgement or one other than
 * Success or Warning. An exception whose message reports an invalid or hard-expired token raises
 * the shop's login event once and repeats the call. Any other failure, or a second token failure,
 * is rethrown.
 */
using eBay.Service.Core.Sdk;
using eBay.Service.Core.Soap;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Security.AutoLogin;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Contexts;

namespace JSON.GTA.Ebay.API
{
    /// <summary>
    /// 获取店铺信息
    /// </summary>
    [AuthorizeAttribute]
    public class StoreAPI : ContextBoundObject
    {
        public StoreAPI(OnlineShop currentShop)
        {
            this.CurrentShop = currentShop;
        }
        /// <summary>
        /// 当前授权商铺
        /// </summary>
        public OnlineShop CurrentShop { get; private set; }

        /// <summary>
        /// 获取ebay店铺信息
        /// </summary>
        /// <returns></returns>
        [AutoLogin("CurrentShop")]
        public EbayStoreDetails GetStore(int siteID)
        {
            // Counts token-driven retries. The first token failure raises it from 0 to 1 and loops
            // again. A second failure finds it at 1 and rethrows, so the request is sent at most
            // twice.
            int retryCount = 0;
            while (true)
            {
                try
                {

                    GetStoreRequestType request = new GetStoreRequestType();
                    request.Version = Helper.Version;

                    // The access token is read again on each pass of the loop, so a retry uses
                    // whatever token the shop holds after the login event has been raised.
                    GetStoreResponseType response = Helper.CreateService("GetStore", CurrentShop.AccessToken, siteID).GetStore(request);

                    // A Warning ack still yields details. A missing ack or any other code gives
                    // null rather than an exception, so callers must check for null.
                    if (response.AckSpecified)
                    {
                        if (response.Ack == AckCodeType.Success || response.Ack == AckCodeType.Warning)
                        {
                            StoreType store = response.Store;

                            EbayStoreDetails details;

                            IList<CustomCategory> customCategory = new List<CustomCategory>();

                            details = new EbayStoreDetails();

                            details.Description = store.Description;
                            details.Name = store.Name;
                            details.URL = store.URL;

                            // When the store has no custom categories, CustomCategorys is left
                            // unassigned rather than set to an empty array.
                            if (store.CustomCategories != null && store.CustomCategories.Count > 0)
                            {
                                foreach (StoreCustomCategoryType c in store.CustomCategories)
                                {
                                    CustomCategory c1 = new CustomCategory();

                                    c1.CategoryID = c.CategoryID;
                                    c1.CategoryName = c.Name;
                                    c1.CategoryOrder = c.Order;

                                    // Top-level entries get no ParentCategory. Only the levels
                                    // below them are linked to their parent's CategoryID.
                                    GetChildCategory(c, c1);

                                    customCategory.Add(c1);
                                }

                                details.CustomCategorys = customCategory.ToArray();
                            }

                            return details;
                        }
                        else return null;
                    }
                    else
                    {
                        return null;
                    }
                }
                catch (ApiException ex)
                {
                    throw ex;
                }
                catch (Exception ex)
                {
                    // Only non-ApiException exceptions whose message exactly equals one of these
                    // two texts qualify for a retry. A message with any other wording falls
                    // through to the rethrow.
                    if (ex.Message == "Auth token is invalid." || ex.Message == "Auth token is hard expired.")
                    {
                        //如果已经重试，退出
                        if (retryCount <= 0)
                        {
                            retryCount++;
                            CurrentShop.RaiseLoginEvent(false);
                            continue;
                        }
                    }
                    throw ex;
                }
            }
        }

        /// <summary>
        /// 获取分类
        /// </summary>
        /// <param name="c"></param>
        /// <param name="childCategory"></param>
        private static void GetChildCategory(StoreCustomCategoryType c, CustomCategory childCategory)
        {
            // Builds the direct children in the same order as the source list. Each child records
            // c's CategoryID as its parent.
            if (c.ChildCategory != null && c.ChildCategory.Count > 0)
            {
                IList<CustomCategory> childCategoryList = new List<CustomCategory>();

                foreach (StoreCustomCategoryType child in c.ChildCategory)
                {
                    CustomCategory child1 = new CustomCategory();

                    child1.CategoryID = child.CategoryID;
                    child1.CategoryName = child.Name;
                    child1.CategoryOrder = child.Order;
                    child1.ParentCategory = c.CategoryID;

                    childCategoryList.Add(child1);
                }
                childCategory.ChildCategory = childCategoryList.ToArray();
            }

            // Recurses by index, which relies on childCategory.ChildCategory[i] having been built
            // from c.ChildCategory[i] just above. An empty or null child list stops the recursion
            // and leaves that node's ChildCategory unset.
            for (int i = 0; c.ChildCategory != null && i < c.ChildCategory.Count; i++)
            {
                GetChildCategory(c.ChildCategory[i], childCategory.ChildCategory[i]);
            }
        }
    }
}
