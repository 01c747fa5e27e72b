/*
 * Defines the objects exchanged with the collect service. CollectManager.Collect builds a
 * CollectionInfo, which SaveAlibaba stores. GetList takes a QueryInfo and returns ProductListInfo
 * items wrapped in a PageList, and GetImportRecordInfos returns ImportRecordInfo. GroupCountInfo
 * feeds per-platform counts to a bound UI and notifies it only when Count changes. The account,
 * paging and 1688 union types are likewise what CollectAPI sends and receives.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace GTA.Collect.Model
{
    /// <summary>
    /// 存入采集箱的一条采集记录（页面的原始内容，由服务端解析）
    /// </summary>
    public class CollectionInfo
    {
        /// <summary>
        /// Unset, this is PlatFormType.None (0).
        /// </summary>
        public PlatFormType PlatFormType { get; set; }

        public string ProductId { get; set; }

        public string Url { get; set; }

        public string Title { get; set; }

        public string Image { get; set; }

        /// <summary>
        /// CollectManager.Collect fills only this HTML field, with the whole downloaded page.
        /// </summary>
        public string BaseInfoHtml { get; set; }

        public string DetailHtml { get; set; }

        public string SkuHtml { get; set; }

        public string ProductMobileDeteil { get; set; }

        public string UsUrlDeteil { get; set; }
    }

    /// <summary>
    /// 采集箱中的商品：DetailJson 为 CaptureProduct 的 JSON
    /// </summary>
    public class ProductInfo
    {
        public string DetailJson { get; set; }
    }

    /// <summary>
    /// 采集箱列表中的一项
    /// </summary>
    public class ProductListInfo : ProductInfo
    {
        public int Id { get; set; }

        public PlatFormType Source { get; set; }

        public string ProductId { get; set; }

        public string Title { get; set; }

        public string Image { get; set; }

        public string Url { get; set; }

        public double Price { get; set; }

        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 已认领（导入过店铺）
        /// </summary>
        public bool IsImport { get; set; }
    }

    /// <summary>
    /// 采集箱中一个来源平台的商品数
    /// </summary>
    public class GroupCountInfo : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// A plain auto-property, so changing Source raises no PropertyChanged. Only Count
        /// notifies.
        /// </summary>
        public PlatFormType Source { get; set; }

        private int _count;
        public int Count
        {
            get { return _count; }
            set
            {
                // Assigning the same value raises no event. The handler is copied to a local, so
                // an unsubscribe between the null check and the call cannot leave a null delegate
                // to invoke.
                if (_count != value)
                {
                    _count = value;
                    var handler = PropertyChanged;
                    if (handler != null) handler(this, new System.ComponentModel.PropertyChangedEventArgs("Count"));
                }
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// 采集箱列表的查询条件
    /// </summary>
    public class QueryInfo
    {
        /// <summary>
        /// Not nullable, so an unset query carries PlatFormType.None.
        /// </summary>
        public PlatFormType PlatFormType { get; set; }

        public string SearchValue { get; set; }

        public DateTime? StartTime { get; set; }

        public DateTime? EndTime { get; set; }

        /// <summary>
        /// 是否已认领，空为全部
        /// </summary>
        public bool? IsImport { get; set; }

        public int PageIndex { get; set; }

        public int PageSize { get; set; }
    }

    /// <summary>
    /// 采集箱商品导入店铺的记录
    /// </summary>
    public class ImportRecordInfo
    {
        public int Id { get; set; }

        public string ShopName { get; set; }

        public int ShopType { get; set; }

        public DateTime ImportTime { get; set; }
    }
}

namespace GTA.Collect.Model.CollectBox
{
    using System;

    /// <summary>
    /// 授权给采集服务的 1688 账号
    /// </summary>
    public class AlibabaMember
    {
        public long AliId { get; set; }

        public string Name { get; set; }

        public string Status { get; set; }

        public DateTime? RefreshTokenTimeout { get; set; }
    }

    /// <summary>
    /// 授权给采集服务的淘宝全球（卖家）账号
    /// </summary>
    public class TaoBaoGlobalMember
    {
        public string SellerId { get; set; }

        public string Account { get; set; }

        public string Status { get; set; }

        /// <summary>
        /// Both tokens travel in this object, so SaveTaobaoGlobalMember and
        /// UpdateTaobaoGlobalMember send them to the service. GenerateAccessToken returns a filled
        /// instance for an authorization code.
        /// </summary>
        public string AccessToken { get; set; }

        public string RefreshToken { get; set; }

        public DateTime? RefreshTokenTimeout { get; set; }
    }
}

namespace GTA.Collect.Model.Paging
{
    /// <summary>
    /// 一页数据；TotalCount 为页数
    /// </summary>
    public class PageList<T>
    {
        public List<T> Data { get; set; }

        public int TotalCount { get; set; }
    }
}

namespace GTA.Collect.Model.Product
{
    /// <summary>
    /// 1688 联盟（CPS）推荐的商品
    /// </summary>
    public class Union1688Goods
    {
        /// <summary>
        /// GetCpsRecommendSameOfferList sends only this field of a goods item.
        /// </summary>
        public long OfferId { get; set; }

        public string Title { get; set; }

        public string ImgUrl { get; set; }

        public string LongClickUrl { get; set; }

        public string DetailUrl { get; set; }

        public double Price { get; set; }
    }

    /// <summary>
    /// 1688 联盟商品的搜索方式
    /// </summary>
    public enum SearchType
    {
        /// <summary>
        /// The Display names are the labels shown for each option. Keyword is 0 and so is the
        /// default Type of a new UnionSearch.
        /// </summary>
        [Display(Name = "关键字")]
        Keyword,
        [Display(Name = "商品编号")]
        OfferId,
    }

    /// <summary>
    /// 1688 联盟商品的搜索条件
    /// </summary>
    public class UnionSearch
    {
        /// <summary>
        /// Unlike the other members, pageNo and pageSize are lowercase, the same names
        /// GetCpsRecommendOfferList passes as its own arguments.
        /// </summary>
        public int pageNo { get; set; }

        public int pageSize { get; set; }

        public string SearchText { get; set; }

        public SearchType Type { get; set; }
    }
}
