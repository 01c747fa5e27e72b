using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.API.Contract.Entity.Collection;
using JSON.GTA.API.Contract.Entity.SkuPairing;

namespace JSON.GTA.API.Contract
{
    /// <summary>
    /// 营销模块（关联产品模块）及其与产品的关联
    /// </summary>
    public class MarketingClient : Client.ApiClientBase
    {
        public MarketingClient(MemberInfo member)
            : base("Marketing", member)
        { }

        public List<MarketingModuleStyle> GetModuleStyleList()
        {
            return Invoke<List<MarketingModuleStyle>>("GetModuleStyleList");
        }

        public bool UpdateModuleStyleCount(string styleKey)
        {
            return Invoke<bool>("UpdateModuleStyleCount", new { styleKey });
        }

        public List<MarketingModuleNew> GetModuleListNew(int shopId)
        {
            return Invoke<List<MarketingModuleNew>>("GetModuleListNew", new { shopId });
        }

        public long AddModuleNew(MarketingModuleNew module)
        {
            return Invoke<long>("AddModuleNew", new { module });
        }

        public bool UpdateModuleNew(MarketingModuleNew module)
        {
            return Invoke<bool>("UpdateModuleNew", new { module });
        }

        public bool DelModuleNew(long marketingId)
        {
            return Invoke<bool>("DelModuleNew", new { marketingId });
        }

        public List<MarketingProductNew> GetProductListNew(long marketingId)
        {
            return Invoke<List<MarketingProductNew>>("GetProductListNew", new { marketingId });
        }

        public List<MarketingModuleProductRelation> GetProductRelationNew(long marketingId)
        {
            return Invoke<List<MarketingModuleProductRelation>>("GetProductRelationNew", new { marketingId });
        }

        public bool UpdateProductRelation(MarketingModuleProductRelation relation)
        {
            return Invoke<bool>("UpdateProductRelation", new { relation });
        }

        public bool DelProductRelationNew(long marketingId, long productId)
        {
            return Invoke<bool>("DelProductRelationNew", new { marketingId, productId });
        }

        public MarketingModuleBaseInfo[] GetMarketingModuleList2(int shopId)
        {
            return Invoke<MarketingModuleBaseInfo[]>("GetMarketingModuleList", new { shopId });
        }

        public MarketingModuleDetail GetMarketingModuleDetail(long moduleId)
        {
            return Invoke<MarketingModuleDetail>("GetMarketingModuleDetail", new { moduleId });
        }

        public bool AddMarketingModuleDetail(MarketingModuleDetail module)
        {
            return Invoke<bool>("SaveMarketingModuleDetail", new { module });
        }

        public bool UpdateMarketingModuleDetail(MarketingModuleDetail module)
        {
            return Invoke<bool>("SaveMarketingModuleDetail", new { module });
        }

        public bool DelModule(long moduleId)
        {
            return Invoke<bool>("DelModule", new { moduleId });
        }

        public List<MarketingModuleProductRelation> GetProductRelation(long moduleId)
        {
            return Invoke<List<MarketingModuleProductRelation>>("GetProductRelation", new { moduleId });
        }

        public bool DelProductRelation(long marketingId, long productId)
        {
            return Invoke<bool>("DelProductRelation", new { marketingId, productId });
        }
    }

    /// <summary>
    /// 速卖通买家、分组与交易记录
    /// </summary>
    public class TradeClient : Client.ApiClientBase
    {
        public TradeClient(MemberInfo member)
            : base("Trade", member)
        { }

        public ListResult<SmtBuyer2> GetBuyers4(int pageIndex, int pageSize, int shopId, string searchValue, int groupId, int minScore, int maxScore, SortFieldForBuyer sortField, OrderBy orderBy)
        {
            return Invoke<ListResult<SmtBuyer2>>("GetBuyers", new { pageIndex, pageSize, shopId, searchValue, groupId, minScore, maxScore, sortField, orderBy });
        }

        public SmtBuyer2 GetBuyer2(int shopId, string buyerLoginId)
        {
            return Invoke<SmtBuyer2>("GetBuyer", new { shopId, buyerLoginId });
        }

        public bool UpdateBuyerEmail(int shopId, string buyerLoginId, string buyerEmail)
        {
            return Invoke<bool>("UpdateBuyerEmail", new { shopId, buyerLoginId, buyerEmail });
        }

        public ListResult<SmtBuyerGroup> GetBuyerGroup(int pageIndex, int pageSize, int shopId)
        {
            return Invoke<ListResult<SmtBuyerGroup>>("GetBuyerGroup", new { pageIndex, pageSize, shopId });
        }

        public int AddGroup(SmtBuyerGroup group)
        {
            return Invoke<int>("AddGroup", new { group });
        }

        public bool DeleteGroup(int shopId, int groupId)
        {
            return Invoke<bool>("DeleteGroup", new { shopId, groupId });
        }

        public TradeOrder[] GetOrderList2(int shopId, string buyerLoginId)
        {
            return Invoke<TradeOrder[]>("GetOrderList", new { shopId, buyerLoginId });
        }

        public SmtOrderAnalyze GetOrderAnalyze(int shopId, SmtOrderAnalyzeKinds kind, DateTime startDate, DateTime endDate)
        {
            return Invoke<SmtOrderAnalyze>("GetOrderAnalyze", new { shopId, kind, startDate, endDate });
        }
    }

    /// <summary>
    /// 详情模板、区域定价等按类型保存的模板
    /// </summary>
    public class GtaTemplateInfoClient : Client.ApiClientBase
    {
        public GtaTemplateInfoClient(MemberInfo member)
            : base("GtaTemplateInfo", member)
        { }

        public List<GtaTemplateInfo> GetInfos(TemplateType type)
        {
            return Invoke<List<GtaTemplateInfo>>("GetInfos", new { type });
        }

        public List<GtaTemplateInfo> GetInfos(TemplateType type, ShopType shopType)
        {
            return Invoke<List<GtaTemplateInfo>>("GetInfos", new { type, shopType });
        }

        public bool Save(GtaTemplateInfo info)
        {
            return Invoke<bool>("Save", new { info });
        }

        public bool Saves(GtaTemplateInfo[] infos)
        {
            return Invoke<bool>("Saves", new { infos });
        }

        public bool Update(GtaTemplateInfo info)
        {
            return Invoke<bool>("Update", new { info });
        }

        public bool Delete(int id)
        {
            return Invoke<bool>("Delete", new { id });
        }

        /// <summary>
        /// 同类型中是否已有该名称（不算 Id 本身）
        /// </summary>
        public bool ExistNameId(string name, TemplateType type, int id)
        {
            return Invoke<bool>("ExistNameId", new { name, type, id });
        }
    }

    /// <summary>
    /// 错误帮助
    /// </summary>
    public class GTAErrorHelpClient : Client.ApiClientBase
    {
        public GTAErrorHelpClient(MemberInfo member)
            : base("GTAErrorHelp", member)
        { }

        public bool SaveErrorHelp(ErrorHelp help)
        {
            return Invoke<bool>("SaveErrorHelp", new { help });
        }

        public ListResult<ErrorHelp> GetErrorHelpList(int pageIndex, int pageSize, string searchValue)
        {
            return Invoke<ListResult<ErrorHelp>>("GetErrorHelpList", new { pageIndex, pageSize, searchValue });
        }
    }
}

namespace JSON.GTA.API.Contract.Client
{
    /// <summary>
    /// 速卖通产品的自定义信息（来源、报关等）与产品标签
    /// </summary>
    public class ProductClient : ApiClientBase
    {
        public ProductClient(MemberInfo member)
            : base("Product", member)
        { }

        public ProductCustom GetCustom(int shopId, long productId)
        {
            return Invoke<ProductCustom>("GetCustom", new { shopId, productId });
        }

        public ProductCustom GetCustomWithoutSource(int shopId, long productId)
        {
            return Invoke<ProductCustom>("GetCustom", new { shopId, productId, withoutSource = true });
        }

        public bool UploadCustom(int shopId, ProductCustom custom)
        {
            return Invoke<bool>("UploadCustom", new { shopId, custom });
        }

        public bool UploadCustomWithoutSource(int shopId, ProductCustom custom)
        {
            return Invoke<bool>("UploadCustom", new { shopId, custom, withoutSource = true });
        }

        /// <summary>
        /// 与服务上已有的自定义信息合并后保存，返回合并的结果
        /// </summary>
        public ProductCustom UploadAndMergeCustom(int shopId, ProductCustom custom)
        {
            return Invoke<ProductCustom>("UploadAndMergeCustom", new { shopId, custom });
        }

        public ProductMark SelectProductMark(int shopId, long productId)
        {
            return Invoke<ProductMark>("SelectProductMark", new { shopId, productId });
        }

        public bool AddOrUpdateProductMark(int shopId, long productId, List<int> markIds)
        {
            return Invoke<bool>("AddOrUpdateProductMark", new { shopId, productId, markIds });
        }

        public bool DeleteProductMark(int shopId, long productId, List<int> markIds)
        {
            return Invoke<bool>("DeleteProductMark", new { shopId, productId, markIds });
        }
    }

    /// <summary>
    /// 订单的自定义信息（标记、备注）
    /// </summary>
    public class OrderClient : ApiClientBase
    {
        public OrderClient(MemberInfo member)
            : base("Order", member)
        { }

        public bool UploadCustoms(int shopId, OrderCustom[] customs)
        {
            return Invoke<bool>("UploadCustoms", new { shopId, customs });
        }

        public bool DeleteAllCustoms(int shopId)
        {
            return Invoke<bool>("DeleteAllCustoms", new { shopId });
        }

        public OrderCustom[] GetCustomListByOrderIds(int shopId, long[] orderIds)
        {
            return Invoke<OrderCustom[]>("GetCustomListByOrderIds", new { shopId, orderIds });
        }

        public ListResult<OrderCustom> GetCustomList(int shopId, int pageIndex, int pageSize)
        {
            return Invoke<ListResult<OrderCustom>>("GetCustomList", new { shopId, pageIndex, pageSize });
        }
    }

    /// <summary>
    /// 违禁词与店铺白名单词
    /// </summary>
    public class ProhibitedClient : ApiClientBase
    {
        public ProhibitedClient(MemberInfo member)
            : base("Prohibited", member)
        { }

        public bool AddProhibitedWords(string[] words)
        {
            return Invoke<bool>("AddProhibitedWords", new { words });
        }

        /// <summary>
        /// 一个分组（违禁词、隐形违禁词、回收站）中含 search 的词
        /// </summary>
        public List<ProhibitedWords> GetProhibitedWords(ProhibitedWordsType type, string search)
        {
            return Invoke<List<ProhibitedWords>>("GetProhibitedWords", new { type, search });
        }

        /// <summary>
        /// 删除（移入回收站）
        /// </summary>
        public bool DeleteProhibitedWords(string[] words)
        {
            return Invoke<bool>("DeleteProhibitedWords", new { words });
        }

        /// <summary>
        /// 从回收站恢复
        /// </summary>
        public bool RecoverProhibitedWords(string[] words)
        {
            return Invoke<bool>("RecoverProhibitedWords", new { words });
        }

        public List<ShopWhiteWords> GetWhiteWordsByShop(int shopId)
        {
            return Invoke<List<ShopWhiteWords>>("GetWhiteWordsByShop", new { shopId });
        }

        public bool AddWhiteWord(List<ShopWhiteWords> words)
        {
            return Invoke<bool>("AddWhiteWord", new { words });
        }

        public bool DeleteWhiteWordsByShop(int shopId)
        {
            return Invoke<bool>("DeleteWhiteWordsByShop", new { shopId });
        }
    }

    /// <summary>
    /// 海外仓 SKU 配对
    /// </summary>
    public class SkuPairingClient : ApiClientBase
    {
        public SkuPairingClient(MemberInfo member)
            : base("SkuPairing", member)
        { }

        public PlusResponse AddResponse(AddNewRequest request)
        {
            return Invoke<PlusResponse>("Add", new { request });
        }

        public PlusResponse<List<SkuPairingModel>> ExportAnyAll(ExportAnyAllRequest request)
        {
            return Invoke<PlusResponse<List<SkuPairingModel>>>("ExportAnyAll", new { request });
        }

        public PageResult List(ListRequest request)
        {
            return Invoke<PageResult>("List", new { request });
        }

        public ResponseBase<bool> Delete(long[] ids)
        {
            return Invoke<ResponseBase<bool>>("Delete", new { ids });
        }
    }

    /// <summary>
    /// 类目映射与中文类目
    /// </summary>
    public class PmsProductClient : ApiClientBase
    {
        public PmsProductClient(MemberInfo member)
            : base("PmsProduct", member)
        { }

        public bool SaveCategoryMap(CategoryMap map)
        {
            return Invoke<bool>("SaveCategoryMap", new { map });
        }

        public CategoryMap SelectAttrMap(CategoryMap map)
        {
            return Invoke<CategoryMap>("SelectAttrMap", new { map });
        }

        public bool RepetrChineseCategory(ChineseCategory category)
        {
            return Invoke<bool>("RepetrChineseCategory", new { category });
        }
    }

    /// <summary>
    /// 揽收人
    /// </summary>
    public class LanShouPeopleOperationClient : ApiClientBase
    {
        public LanShouPeopleOperationClient(MemberInfo member)
            : base("LanShouPeople", member)
        { }

        public LanShouPeople[] GetLanShouPeoples()
        {
            return Invoke<LanShouPeople[]>("GetList");
        }

        public bool Save(LanShouPeople people)
        {
            return Invoke<bool>("Save", new { people });
        }

        public bool Update(LanShouPeople people)
        {
            return Invoke<bool>("Update", new { people });
        }

        public bool Delete(int seqId)
        {
            return Invoke<bool>("Delete", new { seqId });
        }
    }

    /// <summary>
    /// 批量编辑模板的名称
    /// </summary>
    public class BatchEditTempClient : ApiClientBase
    {
        public BatchEditTempClient(MemberInfo member)
            : base("BatchEditTemp", member)
        { }

        public bool ExistName(string name)
        {
            return Invoke<bool>("ExistName", new { name });
        }

        public bool ExistNameByShopType(string name, ShopType shopType)
        {
            return Invoke<bool>("ExistName", new { name, shopType });
        }

        public bool UpdateName(int id, string name)
        {
            return Invoke<bool>("UpdateName", new { id, name });
        }

        /// <summary>
        /// 为所选的（至多 100 条）批量编辑模板生成分享码，其他会员可凭它导入
        /// </summary>
        public string CreateSharePassword(int[] ids)
        {
            return Invoke<string>("CreateSharePassword", new { ids });
        }

        /// <summary>
        /// 凭分享码导入别人分享的批量编辑模板
        /// </summary>
        public bool ImportBySharePassword(string code)
        {
            return Invoke<bool>("ImportBySharePassword", new { code });
        }
    }

    /// <summary>
    /// 采集箱
    /// </summary>
    public class CollectionBoxClient : ApiClientBase
    {
        public CollectionBoxClient(MemberInfo member)
            : base("CollectionBox", member)
        { }

        /// <summary>
        /// 已授权的 1688 账号
        /// </summary>
        public List<string> GetAlibabaMembers()
        {
            return Invoke<List<string>>("GetAlibabaMembers");
        }

        public bool SaveAlibaba(CollectionInfo info)
        {
            return Invoke<bool>("SaveAlibaba", new { info });
        }
    }

    /// <summary>
    /// 产品优化建议
    /// </summary>
    public class ProductOptimizationClient : ApiClientBase
    {
        public ProductOptimizationClient(MemberInfo member)
            : base("ProductOptimization", member)
        { }

        public bool SetIsOptimization(int shopId, long[] productIds)
        {
            return Invoke<bool>("SetIsOptimization", new { shopId, productIds });
        }
    }

    /// <summary>
    /// 买家黑名单
    /// </summary>
    public class BlackListClient : ApiClientBase
    {
        public BlackListClient(MemberInfo member)
            : base("BlackList", member)
        { }

        public bool AddBuyerToBlackList(BlackList list)
        {
            return Invoke<bool>("AddBuyerToBlackList", new { list });
        }
    }

    /// <summary>
    /// 条码打印记录
    /// </summary>
    public class BarcodePrintingClient : ApiClientBase
    {
        public BarcodePrintingClient(MemberInfo member)
            : base("BarcodePrinting", member)
        { }

        public bool Add(BarcodePrintingData data)
        {
            return Invoke<bool>("Add", new { data });
        }

        public bool Update(BarcodePrintingData data)
        {
            return Invoke<bool>("Update", new { data });
        }

        /// <summary>
        /// 会员保存的全部条码模板
        /// </summary>
        public List<BarcodePrintingData> GetList()
        {
            return Invoke<List<BarcodePrintingData>>("GetList");
        }

        public bool Delete(int id)
        {
            return Invoke<bool>("Delete", new { id });
        }
    }
}
