/*
 * Wraps the distribution API (FindProducts) for the UI, checks for a product token before most
 * calls, and tracks which distribution products each shop has bound. One shared instance is
 * created on first use of CreateFindProductBLL; its constructor creates the token store and the
 * API client and runs FindToken. The static drpIds map, from shop identity to bound product IDs,
 * is filled by AddIds and grown by FindAllByIds, and SummaryProducts reads it to flag bound
 * products. Methods that need authorization throw DRPException with code "401" when
 * AppContext.ProductToken is missing or its access token is blank.
 */
using System;
using System.Collections.Generic;
using JSON.GTA.Business;
using JSON.GTA.Distributor;
using JSON.GTA.Entity;

namespace JSON.GTA.BLL
{
    /// <summary>
    /// 分销管理.
    /// </summary>
    public class FindProductBLL
    {
        /// <summary>
        /// 种子token业务类
        /// </summary>
        private readonly DistributorBLL tokenBLL;

        /// <summary>
        /// 分销接口类
        /// </summary>
        public FindProducts findProductsAPI { get; private set; }

        /// <summary>
        /// 已经绑定的店铺对应的绑定产品信息
        /// </summary>
        public static Dictionary<string, List<DRPProductIds>> drpIds = new Dictionary<string, List<DRPProductIds>>();

        #region 全局信息

        /// <summary>
        /// 加载绑定产品信息
        /// </summary>
        /// <param name="shopIdentity">绑定当前店铺标识</param>
        /// <param name="list">绑定产品ID</param>
        public static void AddIds(string shopIdentity, List<DRPProductIds> list)
        {
            // An existing entry is replaced by the new list, not merged with it.
            if (drpIds.ContainsKey(shopIdentity))
            {
                drpIds[shopIdentity] = list;
            }
            else
            {
                drpIds.Add(shopIdentity, list);
            }
        }

        private static FindProductBLL _bll;

        /// <summary>
        /// 创建产品BLL
        /// </summary>
        public static FindProductBLL CreateFindProductBLL
        {
            // Created on the first read and reused afterwards.
            get { return _bll ?? (_bll = new FindProductBLL()); }
        }

        #endregion

        #region 构造函数

        private FindProductBLL()
        {
            tokenBLL = new DistributorBLL();
            findProductsAPI = new FindProducts();
            // The returned bool is not used here.
            FindToken();
        }

        #endregion

        #region token管理

        /// <summary>
        /// 查询token
        /// </summary>
        public bool FindToken()
        {
            var access = tokenBLL.GetThisToken();
            // True only when the stored token's access token is non-blank.
            return !string.IsNullOrWhiteSpace(access.Access_token);
        }

        /// <summary>
        /// 刷新并保存token
        /// </summary>
        public bool RefreshToken()
        {
            if (AppContext.ProductToken == null || string.IsNullOrWhiteSpace(AppContext.ProductToken.Access_token))
            {
                throw new DRPException(false, "401", "授权过期，或没有授权码");
            }

            // The refreshed token is saved through ModifyDistributor only when the API reports
            // success; otherwise nothing is stored and false is returned.
            var isRef = findProductsAPI.RefreshToken();
            if (isRef)
            {
                tokenBLL.ModifyDistributor(AppContext.ProductToken);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 删除token
        /// </summary>
        public bool DeleteToken()
        {
            // The in-memory token is cleared only after the stored token for the current local
            // account has been deleted, so a failed delete leaves both in place.
            if (tokenBLL.DeleteToken(AppContext.AccountLocalId))
            {
                AppContext.ClerProductToken();
                return true;
            }
            return false;
        }

        #endregion

        #region 分销采集辅助方法

        /// <summary>
        /// 获取产品返回第三方URL
        /// </summary>
        public string GetProductWebUrl(string productId)
        {
            return findProductsAPI.GetProductWebUrl(productId);
        }

        /// <summary>
        /// 供应商注册 URL
        /// </summary>
        public string GetXieYiWebUrl(string enterpriseId)
        {
            return findProductsAPI.GetXieYiWebUrl(enterpriseId);
        }

        /// <summary>
        /// 获取分销产品
        /// </summary>
        /// <param name="pageIndex">当前页数</param>
        /// <param name="searchText">搜索关键字</param>
        /// <param name="selCode">类目查询</param>
        /// <param name="pageSize">显示个数</param>
        /// <param name="count">产品总个数</param>
        public DRPProductModel[] SummaryProducts(int pageIndex, string searchText, string selCode, int pageSize, out int count)
        {
            // count receives the total number of matching products from the API, not the number on
            // this page.
            var lis = findProductsAPI.GetProductList(pageIndex, searchText, selCode, pageSize, out count);

            var ids = new List<DRPProductIds>();
            // A shop with no bound list uses an empty one, so no product is flagged; nothing is
            // added to drpIds here.
            if (drpIds.Keys.Contains(AppContext.CurrentShop.ShopIdentity))
            {
                ids = drpIds[AppContext.CurrentShop.ShopIdentity];
            }

            for (int i = 0; i < lis.Length; i++)
            {
                // Flags each returned product whose ProductId equals a bound DRPProductId; other
                // products keep the IsDRP value the API returned.
                if (ids.Contains(m => m.DRPProductId == lis[i].ProductId))
                {
                    lis[i].IsDRP = true;
                }
            }

            return lis;
        }

        /// <summary>
        /// 获取搜索对象
        /// </summary>
        public SearchItemModel GetSearchItemModels(string categoryId = null)
        {
            return findProductsAPI.CategoryList(categoryId);
        }

        /// <summary>
        /// 根据Ids查询产品信息
        /// </summary>
        public DRPProductModel[] FindAllByIds(string[] ids)
        {
            if (AppContext.ProductToken == null || string.IsNullOrWhiteSpace(AppContext.ProductToken.Access_token))
            {
                throw new DRPException(false, "401", "授权过期，或没有授权码");
            }

            var lis = findProductsAPI.GetProductModelList(ids);

            var bindlist = new List<DRPProductIds>();

            // Unlike SummaryProducts, this registers an empty list for a shop that has none. The
            // same list object is then added to, so the new bindings show through drpIds.
            if (drpIds.Keys.Contains(AppContext.CurrentShop.ShopIdentity))
            {
                bindlist = drpIds[AppContext.CurrentShop.ShopIdentity];
            }
            else
            {
                drpIds[AppContext.CurrentShop.ShopIdentity] = bindlist;
            }

            for (int i = 0; i < lis.Length; i++)
            {
                // Only products returned without an ErrorMessage are bound, and each ProductId is
                // added at most once per shop.
                if (string.IsNullOrWhiteSpace(lis[i].ErrorMessage))
                {
                    if (!bindlist.Contains(m => m.DRPProductId == lis[i].ProductId))
                    {
                        bindlist.Add(new DRPProductIds(AppContext.CurrentShop.ShopIdentity)
                        {
                            DRPProductId = lis[i].ProductId
                        });
                    }
                }
            }

            return lis;
        }

        /// <summary>
        /// 查询分销产品员工有效性
        /// </summary>
        public bool ValidateProduct(string productId)
        {
            // The token is checked before any request is made, so without one no API call occurs.
            if (AppContext.ProductToken == null || string.IsNullOrWhiteSpace(AppContext.ProductToken.Access_token))
            {
                throw new DRPException(false, "401", "授权过期，或没有授权码");
            }
            return findProductsAPI.ValidateProduct(productId);
        }

        #endregion

        #region 产品

        /// <summary>
        /// 同步产品到分销
        /// </summary>
        public bool AddDistributorProduct(DRPProductModel model)
        {
            if (AppContext.ProductToken == null || string.IsNullOrWhiteSpace(AppContext.ProductToken.Access_token))
            {
                throw new DRPException(false, "401", "授权过期，或没有授权码");
            }
            return findProductsAPI.AddDistributorProduct(model);
        }

        #endregion

        #region 订单同步和订单物流

        /// <summary>
        /// 添加订单
        /// </summary>
        public bool AddOrder(DRPOrder order)
        {
            if (AppContext.ProductToken == null || string.IsNullOrWhiteSpace(AppContext.ProductToken.Access_token))
            {
                throw new DRPException(false, "401", "授权过期，或没有授权码");
            }
            return findProductsAPI.AddOrder(order);
        }

        /// <summary>
        /// 查询卖家订单物流
        /// </summary>
        public DRPLogisics[] FindLogistics(string orderId)
        {
            if (AppContext.ProductToken == null || string.IsNullOrWhiteSpace(AppContext.ProductToken.Access_token))
            {
                throw new DRPException(false, "401", "授权过期，或没有授权码");
            }
            return findProductsAPI.FindLogistics(orderId);
        }

        /// <summary>
        /// 查询供应商订单物流
        /// </summary>
        public DRPLogisics FindLogisticsByDRP(string orderId)
        {
            if (AppContext.ProductToken == null || string.IsNullOrWhiteSpace(AppContext.ProductToken.Access_token))
            {
                throw new DRPException(false, "401", "授权过期，或没有授权码");
            }
            return findProductsAPI.FindLogisticsByDRP(orderId);
        }

        #endregion

        #region 充值管理和销售数据

        /// <summary>
        /// 获取充值流水账地址
        /// </summary>
        public string GetRechargeUrl()
        {
            return findProductsAPI.GetRechargeUrl();
        }
        #endregion
    }
}
