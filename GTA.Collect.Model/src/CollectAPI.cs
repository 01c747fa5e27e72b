/*
 * Wraps each operation of the remote Collect service as a typed method. Each method passes the
 * operation name and, where it has arguments, an anonymous object holding them to the inherited
 * Invoke, then returns the result. Some array results are first replaced by an empty array when
 * they are null. The operations fall into groups: the collect box (saving, listing, sharing),
 * authorized 1688 and Taobao Global accounts, 1688 union goods, and category and property
 * mappings. An instance is created only through CreateInstance, which binds it to the current
 * member.
 */
using System.Collections.Generic;
using System.Configuration;
using GTA.Collect.Model.Map.Request;
using GTA.Collect.Model.Map.Response;
using GTA.Collect.Model.Paging;
using GTA.Collect.Model.Product;
using JSON.GTA;
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Client;

namespace GTA.Collect.Model.CollectBox
{
    /// <summary>
    /// 采集服务（采集箱、授权的 1688 和淘宝全球账号、采集映射）的客户端，以当前登录的会员调用。
    /// 服务地址为设置 CollectApiUri，没有时为程序服务的地址（ApiUri）。
    /// </summary>
    public class CollectAPI : ApiClientBase
    {
        /// <summary>
        /// The constructor is private, so CreateInstance is the only way to build an instance.
        /// AppSettings yields null when the CollectApiUri key is absent, and that value goes to the
        /// base client along with the service name "Collect".
        /// </summary>
        private CollectAPI(MemberInfo member)
            : base(ConfigurationManager.AppSettings["CollectApiUri"], "Collect", member)
        {
        }

        public static CollectAPI CreateInstance()
        {
            // The member is read once from ApiClient.GetMemberInfo, at the moment the instance is
            // created.
            return new CollectAPI(ApiClient.GetMemberInfo());
        }

        /// <summary>
        /// 智能采集网页的地址
        /// </summary>
        public string GetUrl()
        {
            return Invoke<string>("GetUrl");
        }

        #region 采集箱
        public bool SaveAlibaba(CollectionInfo info)
        {
            // The anonymous object's member name comes from the variable (info). Renaming the
            // parameter therefore renames the argument that the object carries to Invoke.
            return Invoke<bool>("SaveAlibaba", new { info });
        }

        public List<GroupCountInfo> GetGroupCount()
        {
            return Invoke<List<GroupCountInfo>>("GetGroupCount");
        }

        public PageList<ProductListInfo> GetList(QueryInfo query)
        {
            return Invoke<PageList<ProductListInfo>>("GetList", new { query });
        }

        public ProductInfo GetById(int id)
        {
            // Asks Invoke for a ProductListInfo but declares the base type ProductInfo. Callers
            // who need Id, Title or Price must cast the result back to ProductListInfo.
            return Invoke<ProductListInfo>("GetById", new { id });
        }

        public ProductInfo GetByPlatformId(PlatFormType platFormType, string productId)
        {
            return Invoke<ProductListInfo>("GetByPlatformId", new { platFormType, productId });
        }

        public bool Delete(int id)
        {
            return Invoke<bool>("Delete", new { id });
        }

        public List<ImportRecordInfo> GetImportRecordInfos(int id)
        {
            return Invoke<List<ImportRecordInfo>>("GetImportRecordInfos", new { id });
        }

        /// <summary>
        /// 生成分享这些商品的口令
        /// </summary>
        public string GeneratePassword(int[] ids)
        {
            return Invoke<string>("GeneratePassword", new { ids });
        }

        /// <summary>
        /// 按口令把分享的商品复制到自己的采集箱
        /// </summary>
        public bool CopyByPassword(string password)
        {
            return Invoke<bool>("CopyByPassword", new { password });
        }
        #endregion

        /// <summary>
        /// 1688 货源商品的状态（在售、下架……）
        /// </summary>
        public string QueryAliBabaProState(string url)
        {
            return Invoke<string>("QueryAliBabaProState", new { url });
        }

        #region 授权的账号
        public string GetAuthorizationUrl(string state)
        {
            return Invoke<string>("GetAuthorizationUrl", new { state });
        }

        public AlibabaMember[] GetAlibabaMembers()
        {
            // The ?? turns a null result into an empty array, so callers can enumerate it without
            // a null check. The List-returning methods above have no such guard.
            return Invoke<AlibabaMember[]>("GetAlibabaMembers") ?? new AlibabaMember[0];
        }

        public bool DeleteAliMember(long aliId)
        {
            return Invoke<bool>("DeleteAliMember", new { aliId });
        }

        public TaoBaoGlobalMember GenerateAccessToken(string code)
        {
            return Invoke<TaoBaoGlobalMember>("GenerateAccessToken", new { code });
        }

        public TaoBaoGlobalMember[] GetTaobaoGlobalMembers()
        {
            return Invoke<TaoBaoGlobalMember[]>("GetTaobaoGlobalMembers") ?? new TaoBaoGlobalMember[0];
        }

        public bool SaveTaobaoGlobalMember(TaoBaoGlobalMember member)
        {
            return Invoke<bool>("SaveTaobaoGlobalMember", new { member });
        }

        public bool UpdateTaobaoGlobalMember(TaoBaoGlobalMember member)
        {
            return Invoke<bool>("UpdateTaobaoGlobalMember", new { member });
        }

        public bool DeleteTaobaoGlobalMember(string sellerId)
        {
            return Invoke<bool>("DeleteTaobaoGlobalMember", new { sellerId });
        }
        #endregion

        #region 1688 联盟商品
        public Union1688Goods[] GetCpsRecommendOfferList(int pageNo, int pageSize)
        {
            return Invoke<Union1688Goods[]>("GetCpsRecommendOfferList", new { pageNo, pageSize }) ?? new Union1688Goods[0];
        }

        public Union1688Goods[] GetCpsRecommendSameOfferList(Union1688Goods goods)
        {
            // Only goods.OfferId is sent, under the name offerId. A null goods therefore throws
            // NullReferenceException before Invoke is reached.
            return Invoke<Union1688Goods[]>("GetCpsRecommendSameOfferList", new { offerId = goods.OfferId }) ?? new Union1688Goods[0];
        }

        public Union1688Goods[] SearchProduct(UnionSearch search)
        {
            return Invoke<Union1688Goods[]>("SearchProduct", new { search }) ?? new Union1688Goods[0];
        }
        #endregion

        #region 采集映射
        public CategoryMapSourceResponse GetCategoryMapWithSource(CategoryMapRequest request)
        {
            // CategoryMapInfo has fields named SysCategoryId, SysMapCategoryId, MapType and
            // MapSite, the same as a returned candidate plus the response's MapType. This is the
            // request GetMapByCategory takes next.
            return Invoke<CategoryMapSourceResponse>("GetCategoryMapWithSource", new { request });
        }

        public List<PropertyValueMapResponse> GetMapByCategory(CategoryMapInfo request)
        {
            return Invoke<List<PropertyValueMapResponse>>("GetMapByCategory", new { request });
        }

        public bool SaveMap(MapSaveRequest request)
        {
            return Invoke<bool>("SaveMap", new { request });
        }
        #endregion
    }
}
