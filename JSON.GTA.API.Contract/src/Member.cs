/*
 * Contracts for members and their shops, tags, message templates and logistics ways, plus small
 * request and result records and byte-backed enums. MemberInfo carries login state, and
 * GetMemberId folds sub-accounts onto their main account. NotifyEntity gives MemberMark and
 * MemberAliLogisticsWay change notification, raised only when a value really changes. MemberMark
 * validates itself through IDataErrorInfo. MarkItem builds a two-level tag menu with shared
 * cancel-all and edit entries. MsShop lets a handler answer a login request.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using JSON.GTA.API.Contract.Enum;
using JSON.GTA.Entity;

namespace JSON.GTA.API.Contract
{
    /// <summary>
    /// 会员（主账号或子账号）及其店铺、标签、物流方式
    /// </summary>
    public class MemberInfo
    {
        public MemberInfo()
        { }

        public MemberInfo(int id, string account, string password, IList<ShopInfo> shops)
        {
            Id = id;
            Account = account;
            Password = password;
            // ReadOnlyCollection wraps the given list instead of copying it, so later changes to
            // the caller's list show through Shops; a null list leaves Shops null. This
            // constructor does not set Marks or AliLogisticsWays.
            Shops = shops == null ? null : new ReadOnlyCollection<ShopInfo>(shops);
        }

        public int Id { get; set; }

        /// <summary>
        /// 主账号的 Id，主账号自身为 0
        /// </summary>
        public int ParentId { get; set; }

        public string Account { get; set; }

        /// <summary>
        /// 密码（MD5）
        /// </summary>
        public string Password { get; set; }

        public string Phone { get; set; }

        public bool IsEnable { get; set; }

        /// <summary>
        /// 是否与子账号共享店铺授权
        /// </summary>
        public bool IsEnableShare { get; set; }

        /// <summary>
        /// 可用的导航菜单（按位组合）
        /// </summary>
        public NavigationMenus NavigationMenu { get; set; }

        /// <summary>
        /// 登录令牌，调用服务时带上
        /// </summary>
        public string Token { get; set; }

        public string HwToken { get; set; }

        /// <summary>
        /// 服务器时间（Ticks）
        /// </summary>
        public long ServiceTime { get; set; }

        public int SalesId { get; set; }

        public string SalesName { get; set; }

        public string SalesQQ { get; set; }

        public string SalesPhone { get; set; }

        public ReadOnlyCollection<ShopInfo> Shops { get; set; }

        public ReadOnlyCollection<MemberMark> Marks { get; set; }

        public ReadOnlyCollection<MemberAliLogisticsWay> AliLogisticsWays { get; set; }

        /// <summary>
        /// 主账号的 Id（子账号取 ParentId）
        /// </summary>
        public int GetMemberId()
        {
            // Example: a sub-account with Id 30 and ParentId 12 returns 12, and a main account
            // with ParentId 0 returns its own Id. A negative ParentId also falls back to Id.
            return ParentId > 0 ? ParentId : Id;
        }
    }

    /// <summary>
    /// 会员在服务上的店铺
    /// </summary>
    public class ShopInfo
    {
        public ShopInfo()
        { }

        /// <summary>
        /// Sets 13 properties. StoreType, ShopSource, ParentShopId, Currency and IsSelect keep
        /// their defaults: None, Purchase, 0, null and false.
        /// </summary>
        public ShopInfo(Guid key, int id, int memberId, string identity, ShopType shopType, bool isDefault, DateTime? expirationDate,
            string nickname, string accessToken, string refreshToken, string moreInfo, ShopSite shopSite, bool isValidToken)
        {
            Key = key;
            Id = id;
            MemberId = memberId;
            Identity = identity;
            ShopType = shopType;
            IsDefault = isDefault;
            ExpirationDate = expirationDate;
            Nickname = nickname;
            AccessToken = accessToken;
            RefreshToken = refreshToken;
            MoreInfo = moreInfo;
            ShopSite = shopSite;
            IsValidToken = isValidToken;
        }

        public Guid Key { get; set; }

        public int Id { get; set; }

        public int MemberId { get; set; }

        /// <summary>
        /// 店铺在平台上的标识
        /// </summary>
        public string Identity { get; set; }

        public ShopType ShopType { get; set; }

        public StoreType StoreType { get; set; }

        public ShopSite ShopSite { get; set; }

        public ShopSource ShopSource { get; set; }

        /// <summary>
        /// 是否已购买
        /// </summary>
        public bool IsDefault { get; set; }

        public DateTime? ExpirationDate { get; set; }

        public string Nickname { get; set; }

        /// <summary>
        /// 显示名称
        /// </summary>
        public string MoreInfo { get; set; }

        public string AccessToken { get; set; }

        public string RefreshToken { get; set; }

        public bool IsValidToken { get; set; }

        public int ParentShopId { get; set; }

        public string Currency { get; set; }

        /// <summary>
        /// 界面上是否选中
        /// </summary>
        public bool IsSelect { get; set; }
    }

    /// <summary>
    /// 属性变更通知的基类
    /// </summary>
    public abstract class NotifyEntity : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copying the handler into a local guards against a subscriber being removed between the
        /// check and the call. The method is virtual, so a derived entity can add work around each
        /// notification.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// 会员的标签
    /// </summary>
    public class MemberMark : NotifyEntity, IDataErrorInfo
    {
        public int SeqId { get; set; }

        /// <summary>
        /// 对应的本地标签 Id
        /// </summary>
        public int LocalSeqId { get; set; }

        public MarkType MType { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// 简称（不超过 5 个字符）
        /// </summary>
        public string ShortTitle { get; set; }

        public string Background { get; set; }

        public string Foreground { get; set; }

        public int Sort { get; set; }

        public bool IsSystem { get; set; }

        /// <summary>
        /// 是否可以取消
        /// </summary>
        public bool IsCancel { get; set; }

        public DateTime? MarkDateTime { get; set; }

        /// <summary>
        /// Starts true, so a new mark, or a deserialized one with no IsShow value, is shown.
        /// </summary>
        private bool _isShow = true;

        /// <summary>
        /// 是否在标签列表中显示（本地设置）
        /// </summary>
        public bool IsShow
        {
            get { return _isShow; }
            set
            {
                // Notifies only on a real change, so assigning the current value again raises
                // nothing.
                if (_isShow != value)
                {
                    _isShow = value;
                    OnPropertyChanged("IsShow");
                }
            }
        }

        /// <summary>
        /// 复制一份；withTime 为假时不带标记时间
        /// </summary>
        public MemberMark Clone(bool withTime)
        {
            // MemberwiseClone is shallow and also copies the event's backing delegate, so the copy
            // starts with the same PropertyChanged subscribers as the original.
            var mark = (MemberMark)MemberwiseClone();
            if (!withTime)
                mark.MarkDateTime = null;
            return mark;
        }

        public string this[string columnName]
        {
            get
            {
                // Unlike LogisticsFreightItem, this indexer returns string.Empty rather than null
                // when a value is valid or the column name is not listed.
                switch (columnName)
                {
                    case "Title":
                        if (string.IsNullOrWhiteSpace(Title)) return "请输入名称";
                        // Lengths are counted in UTF-16 characters: a 100-character title is
                        // accepted and a 101-character one is rejected.
                        if (Title.Length > 100) return "名称长度不能超过100字符";
                        break;
                    case "ShortTitle":
                        if (string.IsNullOrWhiteSpace(ShortTitle)) return "请输入简称";
                        if (ShortTitle.Length > 5) return "简称长度不能超过5字符";
                        break;
                }
                return string.Empty;
            }
        }

        public string Error
        {
            // Both messages are joined with a newline and trimmed. If only ShortTitle is blank,
            // the result is "" plus a newline plus the short-title message, which trims to that
            // message alone. If both are valid, the result is an empty string.
            get { return string.Join(Environment.NewLine, new[] { this["Title"], this["ShortTitle"] }).Trim(); }
        }

        /// <summary>
        /// 列表、筛选摘要里显示的名称
        /// </summary>
        public string DisplayTitle
        {
            get { return Title; }
        }
    }

    /// <summary>
    /// 标签菜单中的一项：一个标签（子项为添加、取消该标签），或取消全部、编辑
    /// </summary>
    public class MarkItem
    {
        /// <summary>
        /// Shared single instances with no mark, no parent and a null Items, so every menu gets the
        /// same two objects.
        /// </summary>
        private static readonly MarkItem _cancelAllItem = new MarkItem(null, MarkItemType.CancelAll, null);
        private static readonly MarkItem _editItem = new MarkItem(null, MarkItemType.Edit, null);

        public MarkItem(MemberMark value)
            : this(value, MarkItemType.Value, null)
        {
            // Runs after the chained constructor, so each child gets the same mark and this item
            // as its Parent. The children's own Items stay null, which keeps the menu at two
            // levels.
            Items = new[]
            {
                new MarkItem(value, MarkItemType.Mark, this),
                new MarkItem(value, MarkItemType.Cancel, this),
            };
        }

        private MarkItem(MemberMark value, MarkItemType type, MarkItem parent)
        {
            Value = value;
            Type = type;
            Parent = parent;
        }

        public static MarkItem CancelAllItem
        {
            get { return _cancelAllItem; }
        }

        public static MarkItem EditItem
        {
            get { return _editItem; }
        }

        public MemberMark Value { get; private set; }

        public MarkItemType Type { get; private set; }

        public MarkItem Parent { get; private set; }

        public MarkItem[] Items { get; private set; }
    }

    /// <summary>
    /// 速卖通等平台的物流方式（会员自定义的和系统的）
    /// </summary>
    public class MemberAliLogisticsWay : NotifyEntity, IComparable
    {
        public int SeqId { get; set; }

        /// <summary>
        /// 映射窗口按物流服务名匹配预设的物流方式
        /// </summary>
        public int CompareTo(object obj)
        {
            var other = obj as MemberAliLogisticsWay;
            // Accepts either another logistics way or a plain service-name string and compares
            // them ordinally, which is case-sensitive. Any other object is compared as null; a
            // null sorts before any string, and two nulls are equal. For example, "EMS" against
            // the string "EMS" gives 0.
            return string.CompareOrdinal(ServiceName, other == null ? obj as string : other.ServiceName);
        }

        public string ServiceName { get; set; }

        public string DisplayName { get; set; }

        public string MoreDisplayName { get; set; }

        public string CategoryName { get; set; }

        public string LogisticsCarrier { get; set; }

        public string TrackingNoRegex { get; set; }

        public string TrackingWebSite { get; set; }

        public bool IsTrackingWebsite { get; set; }

        public string Remark { get; set; }

        public bool IsSystem { get; set; }

        public LogisticsShowType LogisticsShowType { get; set; }

        private bool _isDefault;

        public bool IsDefault
        {
            get { return _isDefault; }
            set
            {
                if (_isDefault != value)
                {
                    _isDefault = value;
                    // Notifies only when the value really changes.
                    OnPropertyChanged("IsDefault");
                }
            }
        }

        /// <summary>
        /// Starts true, so a way is shown until it is turned off.
        /// </summary>
        private bool _isShow = true;

        public bool IsShow
        {
            get { return _isShow; }
            set
            {
                if (_isShow != value)
                {
                    _isShow = value;
                    OnPropertyChanged("IsShow");
                }
            }
        }
    }

    /// <summary>
    /// 会员的消息模板
    /// </summary>
    public class MemberMsgTemplate
    {
        public int SeqId { get; set; }

        public MsgTemplateType MType { get; set; }

        public string Title { get; set; }

        public string Content { get; set; }

        public byte EvaluationScore { get; set; }
    }

    /// <summary>
    /// Byte-backed, with display names for the user interface. TEMPLATE_TYPE_1 is used as named,
    /// with value 5.
    /// </summary>
    public enum MsgTemplateType : byte
    {
        [Display(Name = "评价")]
        Evaluation = 1,
        [Display(Name = "发货")]
        Deliver = 2,
        [Display(Name = "备注")]
        Remark = 3,
        [Display(Name = "速卖通")]
        Ali = 4,
        [Display(Name = "站内信")]
        TEMPLATE_TYPE_1 = 5,
    }

    /// <summary>
    /// 订单的包裹编号
    /// </summary>
    public class PackageCodeResult
    {
        public string OrderId { get; set; }

        public string PackageCode { get; set; }
    }

    /// <summary>
    /// 对客服的评价
    /// </summary>
    public class GTASalesGrade
    {
        public int SalesID { get; set; }

        public string SalesName { get; set; }

        public int Grade { get; set; }

        public string Label { get; set; }

        public string Comment { get; set; }
    }

    public class HwShopInfo
    {
        public int MemberId { get; set; }

        /// <summary>
        /// 0 未授权
        /// </summary>
        public int AuthState { get; set; }
    }

    /// <summary>
    /// 登录到平台的店铺（令牌由服务刷新）
    /// </summary>
    public class MsShop
    {
        public int ShopId { get; set; }

        public ShopType SType { get; set; }

        public string SRefreshToken { get; set; }

        public string SAccessToken { get; set; }

        /// <summary>
        /// 需要重新授权时引发，处理者返回是否已登录
        /// </summary>
        public event Func<MsShop, bool> RequireLogin;

        /// <summary>
        /// Returns false when nothing is subscribed. With several handlers, every one runs, but
        /// only the last one's result is returned.
        /// </summary>
        public bool RaiseLoginEvent()
        {
            var handler = RequireLogin;
            return handler != null && handler(this);
        }
    }

    /// <summary>
    /// 终端请求（请款提醒）
    /// </summary>
    public class RequestPayment
    {
        public int SeqId { get; set; }

        /// <summary>
        /// Being a byte, the value is limited to 0–255.
        /// </summary>
        public byte Interval { get; set; }

        public string Message { get; set; }

        public int[] ShopIds { get; set; }

        public DateTime UpdateTime { get; set; }
    }

    /// <summary>
    /// 物流账户的一条充值/扣款记录（账户信息窗口的记录列表）
    /// </summary>
    public class SoldaLioPaymentRecord
    {
    }

    /// <summary>
    /// 一条发货记录
    /// </summary>
    public class SubmitDeliveryItem
    {
        public int ShopId { get; set; }

        public string OrderId { get; set; }

        public string Channel { get; set; }

        public string TrackingNumber { get; set; }

        public string Country { get; set; }

        public string Postcode { get; set; }
    }

    /// <summary>
    /// Numbering starts at 1, so the default value 0 is not a named member. ThirdPartyKinds below
    /// follows the same rule.
    /// </summary>
    public enum VerifyKind : byte
    {
        Register = 1,
        Bind = 2,
        Activation = 3,
        AccountService = 4,
    }

    public enum ThirdPartyKinds : byte
    {
        QQ = 1,
        Sina = 2,
        Microsoft = 3,
        Google = 4,
    }

    /// <summary>
    /// 店铺类型（国内店、跨境店、主店与子店……）
    /// </summary>
    public enum StoreType : byte
    {
        /// <summary>
        /// None is 0, so it is the value a shop gets when its type is never set, as with the
        /// ShopInfo constructor.
        /// </summary>
        None = 0,
        China = 1,
        OutCross = 2,
        Main = 3,
        Sub = 4,
        New = 5,
        Chinese = 6,
        Lazada = 7,
        ShopeeGlobal = 8,
    }

    /// <summary>
    /// 店铺所在站点
    /// </summary>
    public enum ShopSite : byte
    {
        /// <summary>
        /// China is 0, so a shop whose site is not given reads as China.
        /// </summary>
        China = 0,
        eTrade = 1,
        en = 2,
        tw = 3,
        Russia = 4,
        Shopify = 5,
        Vidaxl = 6,
        Wish = 7,
        WishCN = 8,
    }
}

namespace JSON.GTA.API.Contract.Enum
{
    /// <summary>
    /// 店铺的来源
    /// </summary>
    public enum ShopSource : byte
    {
        /// <summary>
        /// ShopSource lives in the Enum namespace, which Member.cs imports. Purchase is 0, so it is
        /// the default for ShopInfo.ShopSource.
        /// </summary>
        [Display(Name = "购买")]
        Purchase = 0,
        [Display(Name = "免费试用")]
        FreeTrail = 1,
        [Display(Name = "企业")]
        Enterprises = 2,
        [Display(Name = "下载接口")]
        DownloadAPI = 3,
    }
}
