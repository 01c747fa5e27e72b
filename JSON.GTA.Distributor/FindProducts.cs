using System;
using System.Collections.ObjectModel;
using System.Linq;
using JSON.GTA.Business;
using JSON.GTA.Entity;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Distributor
{
    /// <summary>
    /// 分销（DRP）系统的接口（035 FindProductBLL、041 Findtoken 调用）：授权、分销产品的类目与列表、产品详情、
    /// 产品与订单的同步、订单物流，以及授权、产品、供应商协议和充值的网页地址。服务地址为设置 DistributorUri。
    /// </summary>
    public class FindProducts
    {
        #region 授权

        /// <summary>
        /// 取授权码的网页
        /// </summary>
        public string GetCodeUrl()
        {
            return DRPApiClient.BaseUri + "oauth/authorize";
        }

        /// <summary>
        /// 以授权码换令牌：成功时返回空串，token 为当前账号的令牌（还没有保存）；否则返回错误，token 为 null
        /// </summary>
        public string GetAccessToken(string code, out JSON.GTA.Entity.Distributor token)
        {
            token = null;
            try
            {
                JToken data = DRPApiClient.Call("Token", new { code }, false);
                token = new JSON.GTA.Entity.Distributor
                {
                    LocalId = AppContext.AccountLocalId,
                    Access_token = (string)data["access_token"],
                    Refresh_token = (string)data["refresh_token"],
                    DRPUserName = (string)data["user_name"],
                };
                return string.Empty;
            }
            catch (DRPException ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// 以 refresh_token 换新令牌，写入 AppContext.ProductToken（由调用者保存）；系统拒绝时为 false
        /// </summary>
        public bool RefreshToken()
        {
            var current = AppContext.ProductToken;
            JToken data;
            try
            {
                data = DRPApiClient.Call("RefreshToken", new { refresh_token = current.Refresh_token }, false);
            }
            catch (DRPException ex)
            {
                if (ex.MessageCode == "401")
                    throw;
                return false;
            }
            current.Access_token = (string)data["access_token"];
            current.Refresh_token = (string)data["refresh_token"] ?? current.Refresh_token;
            AppContext.SetProductToken(current);
            return true;
        }

        #endregion

        #region 网页

        public string GetProductWebUrl(string productId)
        {
            return DRPApiClient.BaseUri + "product/" + Uri.EscapeDataString(productId ?? string.Empty);
        }

        /// <summary>
        /// 供应商的分销协议页
        /// </summary>
        public string GetXieYiWebUrl(string enterpriseId)
        {
            return DRPApiClient.BaseUri + "enterprise/" + Uri.EscapeDataString(enterpriseId ?? string.Empty) + "/agreement";
        }

        /// <summary>
        /// 充值流水页
        /// </summary>
        public string GetRechargeUrl()
        {
            return DRPApiClient.BaseUri + "recharge";
        }

        #endregion

        #region 分销产品

        /// <summary>
        /// 类目 categoryId（空为顶级）的下级，作为一个根节点的 ChildNodes
        /// </summary>
        public SearchItemModel CategoryList(string categoryId)
        {
            JArray categories = DRPApiClient.Call<JArray>("CategoryList", new { categoryId = categoryId ?? string.Empty }, false) ?? new JArray();
            var root = new SearchItemModel { Tag = categoryId, Code = categoryId };
            root.ChildNodes = new ObservableCollection<SearchItemModel>(categories.Select(c =>
            {
                var node = new SearchItemModel { Name = (string)c["name"], Code = (string)c["code"], Tag = (string)c["id"] };
                if ((bool?)c["hasChildren"] == true)
                {
                    node.IsLoadChildNodes = true;
                    node.ChildNodes.Add(new SearchItemModel());
                }
                return node;
            }));
            return root;
        }

        /// <summary>
        /// 一页分销产品（概要）：关键字与类目（编码，含下级）筛选，count 为符合的总数
        /// </summary>
        public DRPProductModel[] GetProductList(int pageIndex, string searchText, string selCode, int pageSize, out int count)
        {
            JToken data = DRPApiClient.Call("ProductList", new { pageIndex, pageSize, searchText, categoryCode = selCode }, false);
            count = (int)data["count"];
            return data["items"].ToObject<DRPProductModel[]>();
        }

        /// <summary>
        /// 按 id 取产品详情（需授权）；取不到的产品带 ErrorCode/ErrorMessage
        /// </summary>
        public DRPProductModel[] GetProductModelList(string[] ids)
        {
            return DRPApiClient.Call<DRPProductModel[]>("ProductDetails", new { ids });
        }

        /// <summary>
        /// 产品是否仍可分销（需授权）
        /// </summary>
        public bool ValidateProduct(string productId)
        {
            return DRPApiClient.Call<bool>("ValidateProduct", new { productId });
        }

        /// <summary>
        /// 把分销商在平台上发布的产品（平台产品 id、各 SKU 售价）同步到分销系统（需授权）
        /// </summary>
        public bool AddDistributorProduct(DRPProductModel model)
        {
            return DRPApiClient.Call<bool>("AddDistributorProduct", model);
        }

        #endregion

        #region 订单与物流

        /// <summary>
        /// 提交一张分销订单（需授权）；已存在时为错误 N001
        /// </summary>
        public bool AddOrder(DRPOrder order)
        {
            return DRPApiClient.Call<bool>("AddOrder", order);
        }

        /// <summary>
        /// 按分销商的订单号（包裹号）查物流
        /// </summary>
        public DRPLogisics[] FindLogistics(string orderId)
        {
            return DRPApiClient.Call<DRPLogisics[]>("FindLogistics", new { orderNumber = orderId }) ?? new DRPLogisics[0];
        }

        /// <summary>
        /// 按分销系统的订单号查物流
        /// </summary>
        public DRPLogisics FindLogisticsByDRP(string orderId)
        {
            return DRPApiClient.Call<DRPLogisics>("FindLogisticsByDRP", new { drpOrderId = orderId });
        }

        #endregion
    }
}
