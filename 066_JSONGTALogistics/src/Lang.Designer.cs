namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 本程序集的文字资源（Lang.resx）
    /// </summary>
    public class Lang
    {
        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.Logistics.Lang", typeof(Lang).Assembly);
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// 正在提交物流，请稍后...
        /// </summary>
        public static string SubmittingLogistics
        {
            get { return ResourceManager.GetString("SubmittingLogistics", Culture); }
        }

        /// <summary>
        /// 线上发货
        /// </summary>
        public static string CreateOnlineTrack
        {
            get { return ResourceManager.GetString("CreateOnlineTrack", Culture); }
        }

        /// <summary>
        /// 城市不能超过60个字符
        /// </summary>
        public static string CityLength
        {
            get { return ResourceManager.GetString("CityLength", Culture); }
        }

        /// <summary>
        /// 城市不能为空
        /// </summary>
        public static string CityRequried
        {
            get { return ResourceManager.GetString("CityRequried", Culture); }
        }

        /// <summary>
        /// 收件人公司名称不能超过60个字符
        /// </summary>
        public static string ConsigneeCompanyNameLength
        {
            get { return ResourceManager.GetString("ConsigneeCompanyNameLength", Culture); }
        }

        /// <summary>
        /// 收件人邮箱不能超过50个字符
        /// </summary>
        public static string ConsigneeEmailLength
        {
            get { return ResourceManager.GetString("ConsigneeEmailLength", Culture); }
        }

        /// <summary>
        /// 收件人传真不能超过30个字符
        /// </summary>
        public static string ConsigneeFaxLength
        {
            get { return ResourceManager.GetString("ConsigneeFaxLength", Culture); }
        }

        /// <summary>
        /// 收件人姓名不能超过60个字符
        /// </summary>
        public static string ConsigneeNameLength
        {
            get { return ResourceManager.GetString("ConsigneeNameLength", Culture); }
        }

        /// <summary>
        /// 收件人姓名不能为空
        /// </summary>
        public static string ConsigneeNameRequired
        {
            get { return ResourceManager.GetString("ConsigneeNameRequired", Culture); }
        }

        /// <summary>
        /// 收件人邮编不能超过10个字符
        /// </summary>
        public static string ConsigneePostCodeLength
        {
            get { return ResourceManager.GetString("ConsigneePostCodeLength", Culture); }
        }

        /// <summary>
        /// 收件人电话不能超过30个字符
        /// </summary>
        public static string ConsigneeTelephoneLength
        {
            get { return ResourceManager.GetString("ConsigneeTelephoneLength", Culture); }
        }

        /// <summary>
        /// 配货备注不能超过256个字符
        /// </summary>
        public static string DeclareNoteLength
        {
            get { return ResourceManager.GetString("DeclareNoteLength", Culture); }
        }

        /// <summary>
        /// 申报件数必须在1到999之间
        /// </summary>
        public static string DeclarePiecesMaxMin
        {
            get { return ResourceManager.GetString("DeclarePiecesMaxMin", Culture); }
        }

        /// <summary>
        /// 目的国家代码必须是2个字符
        /// </summary>
        public static string DestinationCountryCodeLength
        {
            get { return ResourceManager.GetString("DestinationCountryCodeLength", Culture); }
        }

        /// <summary>
        /// 目的国家不能为空
        /// </summary>
        public static string DestinationCountryCodeRequired
        {
            get { return ResourceManager.GetString("DestinationCountryCodeRequired", Culture); }
        }

        /// <summary>
        /// 选择了保险类型时，保险金额必须大于0
        /// </summary>
        public static string InsurValueRules
        {
            get { return ResourceManager.GetString("InsurValueRules", Culture); }
        }

        /// <summary>
        /// 申报单位代码不能超过3个字符
        /// </summary>
        public static string InvoiceDeclareUnitCodeLength
        {
            get { return ResourceManager.GetString("InvoiceDeclareUnitCodeLength", Culture); }
        }

        /// <summary>
        /// 英文申报品名不能超过200个字符
        /// </summary>
        public static string InvoiceEnNameLength
        {
            get { return ResourceManager.GetString("InvoiceEnNameLength", Culture); }
        }

        /// <summary>
        /// 无法连接到物流服务，请稍后重试
        /// </summary>
        public static string NotFoundService
        {
            get { return ResourceManager.GetString("NotFoundService", Culture); }
        }

        /// <summary>
        /// 订单号不能超过20个字符
        /// </summary>
        public static string OrderNoLength
        {
            get { return ResourceManager.GetString("OrderNoLength", Culture); }
        }

        /// <summary>
        /// 订单号不能为空
        /// </summary>
        public static string OrderNoRequired
        {
            get { return ResourceManager.GetString("OrderNoRequired", Culture); }
        }

        /// <summary>
        /// 订单备注不能超过256个字符
        /// </summary>
        public static string OrderNoteLength
        {
            get { return ResourceManager.GetString("OrderNoteLength", Culture); }
        }

        /// <summary>
        /// 运输方式代码必须是2个字符
        /// </summary>
        public static string ProductCodeLength
        {
            get { return ResourceManager.GetString("ProductCodeLength", Culture); }
        }

        /// <summary>
        /// 运输方式不能为空
        /// </summary>
        public static string ProductCodeRequired
        {
            get { return ResourceManager.GetString("ProductCodeRequired", Culture); }
        }

        /// <summary>
        /// 发件人地址不能超过180个字符
        /// </summary>
        public static string ShipperAddressLength
        {
            get { return ResourceManager.GetString("ShipperAddressLength", Culture); }
        }

        /// <summary>
        /// 发件人公司名称不能超过60个字符
        /// </summary>
        public static string ShipperCompanyNameLength
        {
            get { return ResourceManager.GetString("ShipperCompanyNameLength", Culture); }
        }

        /// <summary>
        /// 发件人传真不能超过30个字符
        /// </summary>
        public static string ShipperFaxLength
        {
            get { return ResourceManager.GetString("ShipperFaxLength", Culture); }
        }

        /// <summary>
        /// 发件人姓名不能超过60个字符
        /// </summary>
        public static string ShipperNameLength
        {
            get { return ResourceManager.GetString("ShipperNameLength", Culture); }
        }

        /// <summary>
        /// 发件人邮编不能超过10个字符
        /// </summary>
        public static string ShipperPostCodeLength
        {
            get { return ResourceManager.GetString("ShipperPostCodeLength", Culture); }
        }

        /// <summary>
        /// 发件人电话不能超过30个字符
        /// </summary>
        public static string ShipperTelephoneLength
        {
            get { return ResourceManager.GetString("ShipperTelephoneLength", Culture); }
        }

        /// <summary>
        /// 州/省不能为空
        /// </summary>
        public static string StateOrProvinceRequired
        {
            get { return ResourceManager.GetString("StateOrProvinceRequired", Culture); }
        }

        /// <summary>
        /// 街道地址不能为空
        /// </summary>
        public static string StreetRequired
        {
            get { return ResourceManager.GetString("StreetRequired", Culture); }
        }

        /// <summary>
        /// 未知错误
        /// </summary>
        public static string UnknownExceptionMessage
        {
            get { return ResourceManager.GetString("UnknownExceptionMessage", Culture); }
        }

        /// <summary>
        /// 所有订单提交失败
        /// </summary>
        public static string AllSubmitFail
        {
            get { return ResourceManager.GetString("AllSubmitFail", Culture); }
        }

        /// <summary>
        /// 所有订单已提交，是否关闭窗口？
        /// </summary>
        public static string AllSubmittedIsCloseWindow
        {
            get { return ResourceManager.GetString("AllSubmittedIsCloseWindow", Culture); }
        }

        /// <summary>
        /// 客户帐号不能为空
        /// </summary>
        public static string ClientAccountNotNull
        {
            get { return ResourceManager.GetString("ClientAccountNotNull", Culture); }
        }

        /// <summary>
        /// 客户ID必须大于0
        /// </summary>
        public static string ClientIdMustGreaterThanZero
        {
            get { return ResourceManager.GetString("ClientIdMustGreaterThanZero", Culture); }
        }

        /// <summary>
        /// 是否打开当前文档？
        /// </summary>
        public static string IsOpenFileName
        {
            get { return ResourceManager.GetString("IsOpenFileName", Culture); }
        }

        /// <summary>
        /// 请先选择要操作的项。
        /// </summary>
        public static string NoSelectOption
        {
            get { return ResourceManager.GetString("NoSelectOption", Culture); }
        }

        /// <summary>
        /// 客户ID不能为空
        /// </summary>
        public static string ClientIdNotNull
        {
            get { return ResourceManager.GetString("ClientIdNotNull", Culture); }
        }

        /// <summary>
        /// 提交订单到{0}
        /// </summary>
        public static string CreateOrderTitleFormat
        {
            get { return ResourceManager.GetString("CreateOrderTitleFormat", Culture); }
        }

        /// <summary>
        /// 用户名或密码错误
        /// </summary>
        public static string InvalidUser
        {
            get { return ResourceManager.GetString("InvalidUser", Culture); }
        }

        /// <summary>
        /// 是否移除已提交的订单？
        /// </summary>
        public static string IsRemoveSubmitted
        {
            get { return ResourceManager.GetString("IsRemoveSubmitted", Culture); }
        }

        /// <summary>
        /// 正在获取物流方式……
        /// </summary>
        public static string LoadingShippingWays
        {
            get { return ResourceManager.GetString("LoadingShippingWays", Culture); }
        }

        /// <summary>
        /// 电话和手机至少填写一个
        /// </summary>
        public static string MustCompleteATelOrMobile
        {
            get { return ResourceManager.GetString("MustCompleteATelOrMobile", Culture); }
        }

        /// <summary>
        /// 没有可以提交的订单
        /// </summary>
        public static string NotCanSubmitOrder
        {
            get { return ResourceManager.GetString("NotCanSubmitOrder", Culture); }
        }

        /// <summary>
        /// 正在提交订单……
        /// </summary>
        public static string SubmittingOrder
        {
            get { return ResourceManager.GetString("SubmittingOrder", Culture); }
        }

        /// <summary>
        /// 接口返回未知错误
        /// </summary>
        public static string ApiUnknownExceptionMessage
        {
            get { return ResourceManager.GetString("ApiUnknownExceptionMessage", Culture); }
        }
    }
}
