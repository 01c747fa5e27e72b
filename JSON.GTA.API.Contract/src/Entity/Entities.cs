using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using JSON.GTA.API.Contract.Entity.Filter;
using JSON.GTA.Entity;

namespace JSON.GTA.API.Contract.Entity
{
    /// <summary>
    /// 账号密码登录的请求
    /// </summary>
    public class GtaLoginReq
    {
        public string Account { get; set; }

        /// <summary>
        /// 密码（MD5）
        /// </summary>
        public string Password { get; set; }

        public string Mac { get; set; }

        public string Version { get; set; }

        public string SystemVersion { get; set; }

        public string NetVersion { get; set; }

        public string InstallPath { get; set; }
    }

    /// <summary>
    /// 第三方账号登录的请求
    /// </summary>
    public class GtaLoginForThirdPartyReq
    {
        public ThirdPartyKinds PartyKinds { get; set; }

        public string Identity { get; set; }

        public string Mac { get; set; }

        public string Version { get; set; }

        public string SystemVersion { get; set; }

        public string NetVersion { get; set; }

        public string InstallPath { get; set; }
    }

    /// <summary>
    /// 绑定到会员的店铺
    /// </summary>
    public class GtaShop
    {
        public int Id { get; set; }

        public ShopType ShopType { get; set; }

        public StoreType StoreType { get; set; }

        public ShopSite ShopSite { get; set; }

        public string ShopIdentity { get; set; }

        public string NickName { get; set; }

        public string ShopAccessToken { get; set; }

        public string ShopRefreshToken { get; set; }

        public bool IsValidToken { get; set; }

        public int ParentShopId { get; set; }

        public string Currency { get; set; }
    }

    /// <summary>
    /// 令牌更新到哪里
    /// </summary>
    public enum TokenUpdateType : byte
    {
        /// <summary>
        /// 服务与开放平台
        /// </summary>
        GtaAndOpenPlatform = 0,
        /// <summary>
        /// 只更新服务（不带令牌时清除服务上的令牌）
        /// </summary>
        GtaServer = 1,
        /// <summary>
        /// 管理端
        /// </summary>
        Admin = 2,
    }

    public class GtaUpdateTokenReq
    {
        public int ShopId { get; set; }

        public TokenUpdateType UpdateType { get; set; }

        public string AccessToken { get; set; }

        public string RefreshToken { get; set; }
    }

    public class GtaParentShopIdReq
    {
        public int ShopId { get; set; }

        public int ParentShopId { get; set; }
    }

    /// <summary>
    /// 解绑店铺的原因
    /// </summary>
    public class UnbindingReasonInfo
    {
        public string Contact { get; set; }

        public List<ReasonDetail> ReasonDetails { get; set; }
    }

    public class ReasonDetail
    {
        public int ReasonId { get; set; }

        public string Reason { get; set; }

        public string OtherReason { get; set; }
    }

    public enum GtaNoticeType : byte
    {
        [Display(Name = "公告")]
        Announcement = 1,
        [Display(Name = "知识交流")]
        KnowledgeExchange = 2,
        首页通知 = 3,
    }

    /// <summary>
    /// 公告
    /// </summary>
    public class GtaNotice
    {
        public int Id { get; set; }

        public GtaNoticeType NoticeType { get; set; }

        public string Title { get; set; }

        public string Content { get; set; }

        /// <summary>
        /// 有地址时打开地址，否则显示 Content
        /// </summary>
        public string Url { get; set; }

        public DateTime CreateTime { get; set; }
    }

    /// <summary>
    /// 会员设置的物流渠道
    /// </summary>
    public class LogisticsManager
    {
        public int SeqId { get; set; }

        public string Name { get; set; }

        public int LogisticsCompany { get; set; }

        public string LogisticsChannelId { get; set; }

        public int? FreightId { get; set; }

        public decimal? CustomWeight { get; set; }

        public decimal? FreightDiscount { get; set; }

        public decimal? RegistrationDiscount { get; set; }

        /// <summary>
        /// 渠道已启用
        /// </summary>
        public bool IsEnable { get; set; }

        /// <summary>
        /// 渠道已删除
        /// </summary>
        public bool IsDelete { get; set; }
    }

    /// <summary>
    /// 物流渠道规则：满足 OrderFilter 的订单使用 LogisticsIds 中的渠道
    /// </summary>
    public class LogisticsChannelRule
    {
        public int SeqId { get; set; }

        public string Name { get; set; }

        public int Priority { get; set; }

        public bool IsEnable { get; set; }

        public int FilterId { get; set; }

        public OrderFilterInfo OrderFilter { get; set; }

        public int LogisticsId { get; set; }

        public List<int> LogisticsIds { get; set; }

        public bool IsAneroidMarkup { get; set; }

        public bool IsBreakable { get; set; }

        public bool ContainsSpecialGoods { get; set; }

        public bool IsContainsBattery { get; set; }

        public bool IsOnlyBattery { get; set; }

        public DateTime CreateTime { get; set; }

        public DateTime UpdateTime { get; set; }
    }

    /// <summary>
    /// 物流预报记录
    /// </summary>
    public class ForecasRecord
    {
        public int ShopId { get; set; }

        public long OrderId { get; set; }

        public string PacketId { get; set; }

        public DateTime ForecasTime { get; set; }

        public int LogisticsAccountId { get; set; }

        public string Tracking { get; set; }

        public string SourceLogisticsServiceName { get; set; }

        public string TargeCountry { get; set; }

        public string TargeLogisticsComplany { get; set; }

        public string TargeLogisticsComplanyCode { get; set; }
    }

    /// <summary>
    /// 中邮等物流公司的账号
    /// </summary>
    public class LogisticsAccount
    {
        public int SeqId { get; set; }

        public int LogistCompanyId { get; set; }

        public string AccountId { get; set; }

        public string AccountName { get; set; }

        public string AccountPassword { get; set; }

        public bool IsDefault { get; set; }
    }

    /// <summary>
    /// 违禁词管理的分组
    /// </summary>
    public enum ProhibitedWordsType
    {
        /// <summary>
        /// 违禁词
        /// </summary>
        record,
        /// <summary>
        /// 检测到的隐形违禁词
        /// </summary>
        stealth,
        whiteList,
        /// <summary>
        /// 已删除的违禁词
        /// </summary>
        recycleBin,
    }

    /// <summary>
    /// 一个违禁词
    /// </summary>
    public class ProhibitedWords
    {
        public string ProhibitedWord { get; set; }

        /// <summary>
        /// 已删除（在回收站）
        /// </summary>
        public bool IsDelete { get; set; }
    }

    /// <summary>
    /// 店铺的白名单词
    /// </summary>
    public class ShopWhiteWords
    {
        public int ShopId { get; set; }

        public string Word { get; set; }

        public string[] Words { get; set; }
    }

    /// <summary>
    /// 揽收人
    /// </summary>
    public class LanShouPeople : IDataErrorInfo
    {
        public int SeqId { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// 语音提示
        /// </summary>
        public string Voice { get; set; }

        /// <summary>
        /// 负责的物流渠道（LogisticsManager.SeqId）
        /// </summary>
        public List<int> ChannelData { get; set; }

        public string this[string columnName]
        {
            get { return columnName == "Name" && string.IsNullOrWhiteSpace(Name) ? "请输入揽收人名称" : string.Empty; }
        }

        public string Error
        {
            get { return this["Name"]; }
        }
    }
}
