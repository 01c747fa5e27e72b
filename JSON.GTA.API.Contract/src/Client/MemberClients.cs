/*
 * Clients for member-level and shop-level services. Each is a thin wrapper that names an operation
 * and passes its arguments to Invoke<T> from ApiClientBase. MemberClient sits in the parent
 * namespace and reaches ApiClientBase through a using for the Client namespace. It groups marks,
 * logistics ways, message templates, passwords, word lists, child accounts, package codes and
 * module licences, and it implements IMemberClient with the same phone operations as LoginClient.
 * The other classes here wrap shops and payment requests, unbinding reasons, submission records,
 * notices, modules with QR payment, and China Post number pools. Only ChinaPostClient.GetAccounts
 * changes a reply locally; the rest return what Invoke gives.
 */
using System;
using JSON.GTA.Entity;
using System.Collections.Generic;
using JSON.GTA.API.Contract.Client;
using JSON.GTA.API.Contract.Entity;

namespace JSON.GTA.API.Contract
{
    /// <summary>
    /// 会员自身的数据：标签、物流方式、消息模板、子账号、密码、侵权词、模块授权
    /// </summary>
    public class MemberClient : ApiClientBase, IMemberClient
    {
        /// <summary>
        /// Overload with an explicit base URI; the other constructor leaves the address to
        /// ApiClientBase.
        /// </summary>
        public MemberClient(string baseUri, MemberInfo member)
            : base(baseUri, "Member", member)
        { }

        public MemberClient(MemberInfo member)
            : base("Member", member)
        { }

        /// <summary>
        /// Marks, logistics ways and message templates follow one pattern: get all of them,
        /// AddOrUpdate with an int reply, and delete by an int seqId.
        /// </summary>
        public List<MemberMark> GetAllMarks()
        {
            return Invoke<List<MemberMark>>("GetAllMarks");
        }

        /// <summary>
        /// 添加或修改标签，返回标签的线上 Id（失败时不大于 0）
        /// </summary>
        public int AddOrUpdateMark(MemberMark mark)
        {
            // For example, a reply of 0 or -1 means the mark was not saved, while 12 is the mark's
            // online Id, to keep for later updates or DeleteMark.
            return Invoke<int>("AddOrUpdateMark", new { mark });
        }

        public bool DeleteMark(int seqId)
        {
            return Invoke<bool>("DeleteMark", new { seqId });
        }

        public List<MemberAliLogisticsWay> GetAllLogisticsWays()
        {
            return Invoke<List<MemberAliLogisticsWay>>("GetAllLogisticsWays");
        }

        /// <summary>
        /// Returns the int from the service, in the same way as AddOrUpdateMark.
        /// </summary>
        public int AddOrUpdateLogisticsWay(MemberAliLogisticsWay way)
        {
            return Invoke<int>("AddOrUpdateLogisticsWay", new { way });
        }

        public bool DeleteLogisticsWay(int seqId)
        {
            return Invoke<bool>("DeleteLogisticsWay", new { seqId });
        }

        public MemberMsgTemplate[] GetAllMsgTemplates()
        {
            // Returns an array, unlike the lists returned by the mark and way getters.
            return Invoke<MemberMsgTemplate[]>("GetAllMsgTemplates");
        }

        public int AddOrUpdateMsgTemplate(MemberMsgTemplate template)
        {
            return Invoke<int>("AddOrUpdateMsgTemplate", new { template });
        }

        public bool DeleteMsgTemplate(int seqId)
        {
            return Invoke<bool>("DeleteMsgTemplate", new { seqId });
        }

        /// <summary>
        /// Sends only the new password; this method passes no old password.
        /// </summary>
        public bool ChangePassword(string newPassword)
        {
            return Invoke<bool>("ChangePassword", new { newPassword });
        }

        /// <summary>
        /// Same shape as ChangePassword but calls the secondary-password operation.
        /// </summary>
        public bool ChangeSecondaryPassword(string newPassword)
        {
            return Invoke<bool>("ChangeSecondaryPassword", new { newPassword });
        }

        /// <summary>
        /// 侵权关键词
        /// </summary>
        public List<string> AInfrinGementOfWordcquireData()
        {
            // Calls GetInfringementWords and returns the words as plain strings.
            return Invoke<List<string>>("GetInfringementWords");
        }

        public bool SaveGementOfWordcquireData(List<string> words)
        {
            // Pairs with the getter above through SaveInfringementWords, sending the caller's list
            // under the member name words.
            return Invoke<bool>("SaveInfringementWords", new { words });
        }

        /// <summary>
        /// 主账号的全部子账号
        /// </summary>
        public List<MemberInfo> GetChildMembers()
        {
            return Invoke<List<MemberInfo>>("GetChildMembers");
        }

        /// <summary>
        /// Returns a child as a MemberInfo, but unlike the login results it is not passed to
        /// ApiClient.SignIn.
        /// </summary>
        public MemberInfo FindChildMember(int id)
        {
            return Invoke<MemberInfo>("FindChildMember", new { id });
        }

        /// <summary>
        /// Returns the int reply from the service for the added child.
        /// </summary>
        public int AddChildMember(MemberInfo member)
        {
            return Invoke<int>("AddChildMember", new { member });
        }

        public bool UpdateChildMember(MemberInfo member)
        {
            return Invoke<bool>("UpdateChildMember", new { member });
        }

        /// <summary>
        /// Deletes a child by the same int id that FindChildMember takes.
        /// </summary>
        public bool DeleteChildMember(int id)
        {
            return Invoke<bool>("DeleteChildMember", new { id });
        }

        /// <summary>
        /// Sends the refresh token and returns the access-token string the service sends back.
        /// </summary>
        public string GetAccessTokenForSmt(string refreshToken)
        {
            return Invoke<string>("GetAccessTokenForSmt", new { refreshToken });
        }

        /// <summary>
        /// Query and Refresh take the same shopType and order ids and return the same
        /// PackageCodeResult array; only the operation name differs.
        /// </summary>
        public PackageCodeResult[] QueryPackageCode(ShopType shopType, string[] orderIds)
        {
            return Invoke<PackageCodeResult[]>("QueryPackageCode", new { shopType, orderIds });
        }

        public PackageCodeResult[] RefreshPackageCode(ShopType shopType, string[] orderIds)
        {
            return Invoke<PackageCodeResult[]>("RefreshPackageCode", new { shopType, orderIds });
        }

        public bool SaveGTASalesGrade(GTASalesGrade grade)
        {
            return Invoke<bool>("SaveGTASalesGrade", new { grade });
        }

        /// <summary>
        /// 查询模块授权，isCount 为真时计一次使用
        /// </summary>
        public ModuleLicense VerifyModule(Modules module, bool isCount)
        {
            return Invoke<ModuleLicense>("VerifyModule", new { module, isCount });
        }

        /// <summary>
        /// Same operation name and arguments as LoginClient.SendCheckCode, but sent through this
        /// client's Member service.
        /// </summary>
        public bool SendCheckCode(string phone, VerifyKind kind)
        {
            return Invoke<bool>("SendCheckCode", new { phone, kind });
        }

        /// <summary>
        /// Mirrors LoginClient.VerifyPhone, so code typed as IMemberClient can use either client.
        /// </summary>
        public bool VerifyPhone(string phone, string checkCode)
        {
            return Invoke<bool>("VerifyPhone", new { phone, checkCode });
        }
    }
}

namespace JSON.GTA.API.Contract.Client
{
    public class MsMemberClient : ApiClientBase
    {
        public MsMemberClient(MemberInfo member)
            : base("MsMember", member)
        { }

        public HwShopInfo SelectHwShopInfo(int memberId)
        {
            // The memberId is passed explicitly rather than taken from the member given to the
            // constructor.
            return Invoke<HwShopInfo>("SelectHwShopInfo", new { memberId });
        }
    }

    public class MsShopClient : ApiClientBase
    {
        public MsShopClient(MemberInfo member)
            : base("MsShop", member)
        { }

        public bool AddShop(MsShop shop)
        {
            // Returns only a bool; no id for the added shop comes back.
            return Invoke<bool>("AddShop", new { shop });
        }
    }

    /// <summary>
    /// 会员的店铺
    /// </summary>
    public class ShopClient : ApiClientBase
    {
        public ShopClient(MemberInfo member)
            : base("Shop", member)
        { }

        /// <summary>
        /// 店铺是否已购买
        /// </summary>
        public bool GetPurchase(string shopIdentity)
        {
            // Keyed by the shop identity string, not the numeric shopId used elsewhere in this
            // class.
            return Invoke<bool>("GetPurchase", new { shopIdentity });
        }

        public int AddWishShop(ShopType shopType, string merchantId, string shopName, string refreshToken, string currency)
        {
            // The shop type is a parameter rather than fixed, and the int reply from the service
            // is returned unchanged.
            return Invoke<int>("AddWishShop", new { shopType, merchantId, shopName, refreshToken, currency });
        }

        public bool DeleteShop(int shopId, ShopType shopType)
        {
            // Needs both shopId and shopType to pick the shop.
            return Invoke<bool>("DeleteShop", new { shopId, shopType });
        }

        public bool DeleteShopRecord(int shopId, string shopIdentity, string reason, string contact)
        {
            // Sends the reason and a contact along with the shop being removed.
            return Invoke<bool>("DeleteShopRecord", new { shopId, shopIdentity, reason, contact });
        }

        public bool UpdateNickname(int shopId, string nickname)
        {
            return Invoke<bool>("UpdateNickname", new { shopId, nickname });
        }

        /// <summary>
        /// Calls the same UpdateNickname operation as the method above and adds displayName to the
        /// argument object.
        /// </summary>
        public bool UpdateNickname2(int shopId, string nickname, string displayName)
        {
            return Invoke<bool>("UpdateNickname", new { shopId, nickname, displayName });
        }

        /// <summary>
        /// Note the argument order: currency comes first, then shopIdentity.
        /// </summary>
        public bool UpdateCurrency(string currency, string shopIdentity)
        {
            return Invoke<bool>("UpdateCurrency", new { currency, shopIdentity });
        }

        /// <summary>
        /// Payment requests come as a full list, or one at a time by seqId; insert, update and
        /// delete each pass a whole RequestPayment.
        /// </summary>
        public List<RequestPayment> QueryRequestPayment()
        {
            return Invoke<List<RequestPayment>>("QueryRequestPayment");
        }

        public RequestPayment QueryRequestPaymentBySeqId(int seqId)
        {
            return Invoke<RequestPayment>("QueryRequestPaymentBySeqId", new { seqId });
        }

        public bool InsertRequestPayment(RequestPayment payment)
        {
            return Invoke<bool>("InsertRequestPayment", new { payment });
        }

        public bool UpdateRequestPayment(RequestPayment payment)
        {
            return Invoke<bool>("UpdateRequestPayment", new { payment });
        }

        public bool DeleteRequestPayment(RequestPayment payment)
        {
            // Delete takes the whole object rather than an id.
            return Invoke<bool>("DeleteRequestPayment", new { payment });
        }
    }

    /// <summary>
    /// 解绑店铺的原因
    /// </summary>
    public class UnbindingClient : ApiClientBase
    {
        public UnbindingClient(MemberInfo member)
            : base("Unbinding", member)
        { }

        public Dictionary<int, string> GetReasons()
        {
            // Reasons come back keyed by int; Save records the chosen one through an
            // UnbindingReasonInfo.
            return Invoke<Dictionary<int, string>>("GetReasons");
        }

        public bool Save(UnbindingReasonInfo info)
        {
            return Invoke<bool>("Save", new { info });
        }
    }

    /// <summary>
    /// 发货与物流提交的记录
    /// </summary>
    public class CommonClient : ApiClientBase
    {
        public CommonClient(MemberInfo member)
            : base("Common", member)
        { }

        public bool RecordSubmitDeliveryItems(SubmitDeliveryItem[] items)
        {
            // Records a batch of submitted delivery items in one call.
            return Invoke<bool>("RecordSubmitDeliveryItems", new { items });
        }

        public bool RecordSubmitLogisticsItems(int shopId, string company, string[] numbers)
        {
            // One call covers all tracking numbers for a single shop and company pair.
            return Invoke<bool>("RecordSubmitLogisticsItems", new { shopId, company, numbers });
        }
    }

    /// <summary>
    /// 公告
    /// </summary>
    public class GtaNoticeClient : ApiClientBase
    {
        public GtaNoticeClient(MemberInfo member)
            : base("GtaNotice", member)
        { }

        /// <summary>
        /// 最新的 size 条公告
        /// </summary>
        public GtaNotice[] GetList(int size, GtaNoticeType noticeType)
        {
            return Invoke<GtaNotice[]>("GetList", new { size, noticeType });
        }

        public GtaNotice Get(int id)
        {
            // Fetches a single notice by its int id.
            return Invoke<GtaNotice>("Get", new { id });
        }
    }

    /// <summary>
    /// 模块与付款
    /// </summary>
    public class ModuleClient : ApiClientBase
    {
        public ModuleClient(MemberInfo member)
            : base("Module", member)
        { }

        public ModuleInfo[] Query()
        {
            // Lists the modules. A module's Guid id feeds GetPackages, and a package id from there
            // feeds CreateQrCode.
            return Invoke<ModuleInfo[]>("Query");
        }

        /// <summary>
        /// 模块的套餐
        /// </summary>
        public ModulePackage[] GetPackages(Guid moduleId)
        {
            return Invoke<ModulePackage[]>("GetPackages", new { moduleId });
        }

        /// <summary>
        /// 付款二维码（Base64 的图片）
        /// </summary>
        public string CreateQrCode(int packageId, int quantity, PaymentMethod method)
        {
            // The returned string must be Base64-decoded before it can be shown as an image.
            return Invoke<string>("CreateQrCode", new { packageId, quantity, method });
        }
    }

    /// <summary>
    /// 中国邮政大客户账号的邮件号池
    /// </summary>
    public class ChinaPostClient : ApiClientBase
    {
        public ChinaPostClient(MemberInfo member)
            : base("ChinaPost", member)
        { }

        /// <summary>
        /// 会员的中国邮政账户
        /// </summary>
        public List<ChinaPostAccount> GetAccounts()
        {
            // A null reply becomes an empty list, so callers can iterate without a null check; a
            // member with no accounts gets a list with Count 0.
            return Invoke<List<ChinaPostAccount>>("GetAccounts") ?? new List<ChinaPostAccount>();
        }

        /// <summary>
        /// 保存账户（SeqId 为 0 时新增），返回账户的 SeqId
        /// </summary>
        public int SaveAccount(ChinaPostAccount account)
        {
            return Invoke<int>("SaveAccount", new { account });
        }

        /// <summary>
        /// 领用 count 个未用的邮件号（记为 userName 使用）；没有可用的号码时返回空数组
        /// </summary>
        public string[] UseNumber(string accountId, ChinaPostNumberType numberType, string userName, int count)
        {
            // accountId is a string here, unlike the int SeqId that SaveAccount returns.
            return Invoke<string[]>("UseNumber", new { accountId, numberType, userName, count });
        }

        public ListResult<ChinaPostNumber> QueryNumbers(string accountId, ChinaPostNumberType numberType, bool isUsed, string trackNumber, int pageIndex, int pageSize)
        {
            // The paging arguments come last, in pageIndex then pageSize order; trackNumber
            // narrows the search.
            return Invoke<ListResult<ChinaPostNumber>>("QueryNumbers", new { accountId, numberType, isUsed, trackNumber, pageIndex, pageSize });
        }

        public bool DeleteNumbers(string accountId, string[] numbers)
        {
            // Removes only the listed numbers from one account's pool.
            return Invoke<bool>("DeleteNumbers", new { accountId, numbers });
        }

        public bool DeleteAllNumbers(string accountId, ChinaPostNumberType numberType, bool isUsed)
        {
            // Clears every number of one type and used state in the account, with no list of
            // numbers needed.
            return Invoke<bool>("DeleteAllNumbers", new { accountId, numberType, isUsed });
        }
    }
}
