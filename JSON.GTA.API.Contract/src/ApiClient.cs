/*
 * Holds the signed-in member in one static field shared by the whole process, and hands out
 * service clients. SignIn records the member after a login. Every getter except GetLoginClient and
 * GtaLoginClient passes the member current at that moment to the new client's constructor. A
 * client therefore keeps the member it was created with, so clients obtained before SignIn need to
 * be obtained again afterwards to act for the new member.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Client;


namespace JSON.GTA
{
    /// <summary>
    /// 程序自身服务的客户端入口。登录成功（GtaLoginClient.Login 等）后记下当前会员，
    /// 之后取得的客户端都以该会员的令牌调用服务。
    /// </summary>
    public static class ApiClient
    {
        /// <summary>
        /// Stays null until the first SignIn with a non-null member, and no method here resets it.
        /// </summary>
        private static MemberInfo _member;

        /// <summary>
        /// 当前登录的会员，未登录时为空
        /// </summary>
        public static MemberInfo GetMemberInfo()
        {
            return _member;
        }

        /// <summary>
        /// 登录前调用服务所用的会员（没有令牌）
        /// </summary>
        public static MemberInfo GetLoginMemberInfo()
        {
            // Returns a new instance on each call and never stores it in _member, so changes to it
            // affect only that caller.
            return new MemberInfo();
        }

        /// <summary>
        /// 记下登录成功的会员
        /// </summary>
        internal static MemberInfo SignIn(MemberInfo member)
        {
            // A null argument leaves the previous member in place. The argument is returned either
            // way, so the call can wrap a login result directly.
            if (member != null)
                _member = member;
            return member;
        }

        /// <summary>
        /// Takes the member explicitly rather than reading _member, so a login can run before
        /// anyone is signed in, for example with GetLoginMemberInfo().
        /// </summary>
        public static API.Contract.Client.GtaLoginClient GtaLoginClient(MemberInfo member) { return new API.Contract.Client.GtaLoginClient(member); }
        /// <summary>
        /// Constructed without any member.
        /// </summary>
        public static LoginClient GetLoginClient() { return new LoginClient(); }
        /// <summary>
        /// Reads _member at call time, so a client created before SignIn keeps the earlier value.
        /// </summary>
        public static MemberClient GetMemberClient() { return new MemberClient(_member); }
        public static MsMemberClient GetMsMemberClient() { return new MsMemberClient(_member); }
        public static ShopClient GetShopClient() { return new ShopClient(_member); }
        public static MsShopClient GetMsShopClient() { return new MsShopClient(_member); }
        public static UnbindingClient GetUnbindingClient() { return new UnbindingClient(_member); }
        public static CommonClient GetCommonClient() { return new CommonClient(_member); }
        public static GtaNoticeClient GetGtaNoticeClient() { return new GtaNoticeClient(_member); }
        public static ModuleClient GetModuleClient() { return new ModuleClient(_member); }
        public static ChinaPostClient GetChinaPostClient() { return new ChinaPostClient(_member); }
        public static OrderFilterClient GetOrderFilterClient() { return new OrderFilterClient(_member); }
        public static CombinationFilterClient GetCombinationFilterClient() { return new CombinationFilterClient(_member); }
        public static InventoryClient GetInventoryClient() { return new InventoryClient(_member); }
        public static LogisticsClient GetLogisticsClient() { return new LogisticsClient(_member); }
        public static LogisticsAccountsClient GetLogisticsAccountsClient() { return new LogisticsAccountsClient(_member); }
        public static LogisticsFreightClient GetLogisticsFreightClient() { return new LogisticsFreightClient(_member); }
        public static MarketingClient GetMarketingClient() { return new MarketingClient(_member); }
        public static ProductClient GetProductClient() { return new ProductClient(_member); }
        /// <summary>
        /// global:: is needed because, inside namespace JSON.GTA, a bare GTA.Collect would be
        /// looked up as JSON.GTA.Collect first.
        /// </summary>
        public static global::GTA.Collect.Model.SizeTempalte.SizeTemplateClient GetSizeTemplateClient() { return new global::GTA.Collect.Model.SizeTempalte.SizeTemplateClient(_member); }
        public static OrderClient GetOrderClient() { return new OrderClient(_member); }
        public static TradeClient GetTradeClient() { return new TradeClient(_member); }
        public static ProhibitedClient GetProhibitedClient() { return new ProhibitedClient(_member); }
        public static GtaTemplateInfoClient GetGtaTemplateInfoClient() { return new GtaTemplateInfoClient(_member); }
        public static SkuPairingClient GetSkuPairingClient() { return new SkuPairingClient(_member); }
        public static PmsProductClient GetPmsProductClient() { return new PmsProductClient(_member); }
        public static LanShouPeopleOperationClient GetLanShouPeopleOperationClient() { return new LanShouPeopleOperationClient(_member); }
        public static BatchEditTempClient GetBatchEditTempClient() { return new BatchEditTempClient(_member); }
        public static CollectionBoxClient GetCollectionBoxClient() { return new CollectionBoxClient(_member); }
        public static ProductOptimizationClient GetProductOptimizationClient() { return new ProductOptimizationClient(_member); }
        public static GTAErrorHelpClient GetGTAErrorHelpClient() { return new GTAErrorHelpClient(_member); }
        public static BlackListClient GetBlackListClient() { return new BlackListClient(_member); }
        public static BarcodePrintingClient GetBarcodePrintingClient() { return new BarcodePrintingClient(_member); }
    }
}
