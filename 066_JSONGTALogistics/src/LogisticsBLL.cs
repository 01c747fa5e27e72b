/*
 * Defines the shared base for per-carrier order handling. Each subclass supplies its own channels,
 * account fields, account check, parameter objects and its submit, query and print calls. The base
 * class adds four things: saving accounts and sender addresses through
 * ApiClient.GetLogisticsClient(), a set of capability flags with defaults, a ValidateProperty
 * helper in three forms that throws FormatException, and the CreateInstance factory. Callers get
 * an instance from CreateInstance, because the private Company setter can only be set there.
 * Account and LogisticsRule are public settable properties, and nothing shown here fills them, so
 * the caller assigns them.
 */
using System;
using System.ComponentModel.DataAnnotations;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 各个物流公司的订单处理的基类
    /// </summary>
    public abstract class LogisticsBLL
    {
        /// <summary>
        /// 物流公司
        /// </summary>
        public LogisticsCompany Company { get; private set; }

        /// <summary>
        /// 客户帐号
        /// </summary>
        public LogisticsClientAccount Account { get; set; }

        /// <summary>
        /// 物流规则
        /// </summary>
        public LogisticsRule LogisticsRule { get; set; }

        /// <summary>
        /// 获取物流渠道列表
        /// </summary>
        /// <returns></returns>
        public abstract LogisticsChannel[] GetChannels();

        /// <summary>
        /// 获取账户填写字段列表
        /// </summary>
        public abstract LogisticsClientAccountFields ClientAccountFields { get; }

        /// <summary>
        /// 验证帐号
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        protected abstract bool VeyifyAccount(LogisticsClientAccount account);

        /// <summary>
        /// 创建打印参数
        /// </summary>
        /// <returns></returns>
        public abstract PrintParameterBase CreatePrintParameters();

        /// <summary>
        /// 创建递交参数
        /// </summary>
        /// <returns></returns>
        public abstract SubmitParameterBase CreateSubmitParameters();

        /// <summary>
        /// 根据JSON字符串创建递交参数
        /// </summary>
        /// <param name="jsonStr"></param>
        /// <returns></returns>
        public abstract SubmitParameterBase CreateSubmitParameters(string jsonStr);

        /// <summary>
        /// 验证并保存账户信息
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public bool VerifyAndSaveAccount(LogisticsClientAccount account)
        {
            // VeyifyAccount is the subclass hook. Only when it returns true does any call reach
            // the logistics client; when it returns false, nothing is written and the method
            // returns false.
            if (this.VeyifyAccount(account))
            {
                // A positive SeqId is treated as a record that already exists and is updated. A
                // SeqId of zero or below means a new record, so an account with SeqId 0 goes to
                // InsertAccount.
                if (account.SeqId > 0)
                {   
                    // The update result is the client's boolean and is passed back unchanged.
                    return ApiClient.GetLogisticsClient().UpdateAccount(account);
                }
                else
                {
                    // InsertAccount returns a number, and only a value greater than zero counts as
                    // success. For example, a return of 0 yields false and a return of 15 yields
                    // true.
                    return ApiClient.GetLogisticsClient().InsertAccount(account) > 0;
                }
            }

            // Reached only when the subclass check rejects the account.
            return false;
        }

        /// <summary>
        /// 验证并保存寄件人
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public bool VerifyAndSaveAddress(LogisticsAddress address)
        {
            // No subclass hook runs before saving an address. The only branch is on SeqId, with
            // the same rule as accounts: a positive value updates and anything else inserts.
            if (address.SeqId > 0)
            {
                return ApiClient.GetLogisticsClient().UpdateAddress(address);
            }
            else
            {
                // As with accounts, the insert counts as saved only when the returned number is
                // above zero.
                return ApiClient.GetLogisticsClient().InsertAddress(address) > 0;
            }
            
        }

        /// <summary>
        /// 删除发件人
        /// </summary>
        /// <param name="seqId"></param>
        /// <returns></returns>
        public bool DeleteAddress(long seqId)
        {
           // The id goes straight to the client, and its boolean is the result. No local check is
           // made on seqId.
           return ApiClient.GetLogisticsClient().DeleteAddress(seqId);
        }

        /// <summary>
        /// 该物流类型是否需要提供帐号
        /// </summary>
        public virtual bool HasAccount { get { return true; } }

        /// <summary>
        /// 该物流类型是否支持发件人设置
        /// </summary>
        public virtual bool HasSender { get { return true; } }

        /// <summary>
        /// 是否需要包裹取件
        /// </summary>
        public virtual bool HasPackup { get { return false; } }

        /// <summary>
        /// 是否可打印EUB
        /// </summary>
        public virtual bool IsEUB { get { return false; } }

        /// <summary>
        /// 递交API数据
        /// </summary>
        /// <param name="logisticsOrder"></param>
        /// <returns></returns>
        public abstract LogisticsSubmitReslut Sumbit(LogisticsOrder logisticsOrder);

        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public abstract LogisticsSubmitReslut Query(LogisitcsQueryCondition condition);

        /// <summary>
        /// 执行打印操作
        /// </summary>
        /// <param name="printParameters"></param>
        /// <returns></returns>
        public abstract bool Print(PrintParameterBase printParameters, params LogisitcsQueryCondition[] conditions);

        /// <summary>
        /// 校验以确保可以发送
        /// </summary>
        /// <param name="order"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public virtual bool Verify(LogisticsOrder order, out string errorMessage)
        {
            // By default every order is accepted with an empty message. Overrides can reject an
            // order by returning false and filling errorMessage before sending.
            errorMessage = string.Empty;

            return true;
        }

        /// <summary>
        /// 创建物流公司实例
        /// </summary>
        /// <param name="company"></param>
        /// <returns></returns>
        public static LogisticsBLL CreateInstance(LogisticsCompany company)
        {
            // Stays null unless a case below assigns it. Each call builds a new object, so
            // instances are not shared between callers.
            LogisticsBLL bll = null;

            // Each enum member maps to exactly one concrete class. Some class names do not match
            // the member, for example SmartParcel to UBILogisticsBLL, ePacket to EUBLogisticsBLL,
            // Kuaidi to BdtLogisticsBLL and GtaExpress to SoldaLioBLL. A new carrier needs its own
            // case here.
            switch (company)
            {
                case LogisticsCompany.SmtOnlineDelivery:
                    bll = new SmtOnlineDeliveryLogisticsBLL();
                    break;
                case LogisticsCompany.ChinaPostInformation:
                    bll = new ChinaPostLogisticsBLL();
                    break;
                case LogisticsCompany.Yanwen:
                    bll = new YanwenLogisticsBLL();
                    break;
                case LogisticsCompany.Btd:
                    bll = new BtdLogisticsBLL();
                    break;
                case LogisticsCompany.YiWuLianJie:
                    bll = new YiWuLianJieLogisticsBLL();
                    break;
                case LogisticsCompany.Dwz56:
                    bll = new Dwz56LogisticsBLL();
                    break;
                case LogisticsCompany.Andywl:
                    bll = new AndywlLogisticsBLL();
                    break;
                case LogisticsCompany.Toll:
                    bll = new TollLogisticsBLL();
                    break;
                case LogisticsCompany.AISENG:
                    bll = new AISENGLogisticsBLL();
                    break;
                case LogisticsCompany.Al8856:
                    bll = new Al8856LogisticsBLL();
                    break;
                case LogisticsCompany.Amexpress:
                    bll = new AmexpressLogisticsBLL();
                    break;
                case LogisticsCompany.Ennde:
                    bll = new EnndeLogisticsBLL();
                    break;
                case LogisticsCompany.Fenlanor:
                    bll = new FenlanorLogisticsBLL();
                    break;
                case LogisticsCompany.Globalimporter:
                    bll = new GlobalimporterLogisticsBLL();
                    break;
                case LogisticsCompany.HangDe:
                    bll = new HangDeLogisticsBLL();
                    break;
                case LogisticsCompany.Mxe56:
                    bll = new Mxe56LogisticsBLL();//华磊
                    break;
                case LogisticsCompany.Whtexpress:
                    bll = new WhtexpressLogisticsBLL();
                    break;
                case LogisticsCompany.WYT:
                    bll = new WYTLogisticsBLL();
                    break;
                case LogisticsCompany.YLD:
                    bll = new YLDLogisticsBLL();
                    break;
                case LogisticsCompany.Cnexps:
                    bll = new CnexpsLogisticsBLL();
                    break;
                case LogisticsCompany.ADA:
                    bll = new ADALogisticsBLL();
                    break;
                case LogisticsCompany.HengJie:
                    bll = new HengJieLogisticsBLL();
                    break;
                case LogisticsCompany.hjf1220hz:
                    bll = new Hjf1220hzLogisticsBLL();
                    break;
                case LogisticsCompany.Nysagawa:
                    bll = new NysagawaLogisticsBLL();
                    break;
                case LogisticsCompany.Ohqly:
                    bll = new OhqlyLogisticsBLL();
                    break;
                case LogisticsCompany.Opssz:
                    bll = new OpsszLogisticsBLL();
                    break;
                case LogisticsCompany.Ssill:
                    bll = new SsillLogisticsBLL();
                    break;
                 case LogisticsCompany.ylexp:
                    bll = new YlexpLogisticsBLL();
                    break;
                case LogisticsCompany.LorvaTia:
                    bll = new LorvaTiaLogisticsBLL();
                    break;
                case LogisticsCompany.HHExp:
                    bll = new HHExpLogisticsBLL();
                    break;
                case LogisticsCompany.FourPX:
                    bll = new FourPXLogisticsBLL();
                    break;
                case LogisticsCompany.Ralvivan:
                    bll = new RalvivanLogisticsBLL();
                    break;
                case LogisticsCompany.EtsExpress:
                    bll = new EtsExpressLogisticsBLL();
                    break;
                case LogisticsCompany.TeaExpress:
                    bll = new TeaExpressLogisticsBLL();
                    break;
                case LogisticsCompany.SFexpress:
                    bll = new SFexpressLogisticsBLL();
                    break;
                case LogisticsCompany.SFExpressWeight:
                    bll = new SFExpressWeightLogisticsBLL();
                    break;
                case LogisticsCompany.SFHLExpress:
                    bll = new SFHLExpressLogisticsBLL();
                    break;
                case LogisticsCompany.Alsator:
                    bll = new AlsatorLogisticsBLL();
                    break;
                case LogisticsCompany.Flytexpress:
                    bll = new FlytexLogisticsBLL();
                    break;
                case LogisticsCompany.Zalroria:
                    bll = new ZalroriaLogisticsBLL();
                    break;
                case LogisticsCompany.SmartParcel:
                    bll = new UBILogisticsBLL();
                    break;
                case LogisticsCompany.Expresssns:
                    bll = new ExpresssnsLogisticsBLL();
                    break;
                case LogisticsCompany.Qy6:
                    bll = new Qy6LogisticsBLL();
                    break;
                case LogisticsCompany.ePacket:
                    bll = new EUBLogisticsBLL();
                    break;
                case LogisticsCompany.WishMail:
                    bll = new WishMailBLL();
                    break;
                case LogisticsCompany.kfExpress:
                    bll = new KfExpressLogisticsBLL();
                    break;
                case LogisticsCompany.Valtenex:
                    bll = new ValtenexLogisticsBLL();
                    break;
                case LogisticsCompany.ywbb:
                    bll = new YwbbLogisticsBLL();
                    break;
                case LogisticsCompany.Obreza:
                    bll = new ObrezaLogisticsBLL();
                    break;
                case LogisticsCompany.Etg56:
                    bll = new Etg56LogisticsBLL();
                    break;
                case LogisticsCompany.Kuaidi:
                    bll = new BdtLogisticsBLL();
                    break;
                case LogisticsCompany.ChuKou1:
                    bll = new ChuKou1LogisticsBLL();
                    break;
                case LogisticsCompany.JH852ex:
                    bll = new JH852exLogisticsBLL();
                    break;
                case LogisticsCompany.HYExpress:
                    bll = new HYExpressLogisticsBLL();
                    break;
                case LogisticsCompany.GardeVia:
                    bll = new GardeViaLogisticsBLL();
                    break;
                case LogisticsCompany.JWEqt:
                    bll = new JWEQTLogisticsBLL();
                    break;
                case LogisticsCompany.ZHOUDAO:
                    bll = new ZHOUDAOLogisticsBLL();
                    break;
                case LogisticsCompany.GtaExpress:
                    bll = new SoldaLioBLL();
                    break;

                // Any company value without a case, including values cast from out-of-range
                // integers, ends here and leads to the exception below.
                default:
                    bll = null;
                    break;
            }

            // The factory never returns null. Unsupported companies raise a plain Exception whose
            // message carries the display name from DisplayHelper.GetDisplayName.
            if (bll == null)
            {
                throw new Exception(string.Format("未实现该物流公司({0})的接口", DisplayHelper.GetDisplayName(company)));
            }

            // Company has a private setter, so this assignment is how a created instance learns
            // which carrier it serves. An object built with new elsewhere keeps the enum's default
            // value.
            bll.Company = company;
            return bll;
        }

        /// <summary>
        /// 属性验证
        /// </summary>
        /// <param name="propertyValue"></param>
        /// <param name="displayName"></param>
        /// <param name="length"></param>
        /// <param name="isNullable"></param>
        protected void ValidateProperty(string propertyValue,string displayName,int length,bool isNullable)
        {
            // Null, empty and whitespace-only strings all count as missing. When isNullable is
            // true, a missing value passes and the length check is skipped.
            if (string.IsNullOrWhiteSpace(propertyValue))
            {
                if (!isNullable)
                {
                    // For a required field, the message states that the display name must not be
                    // empty.
                    throw new FormatException(string.Format("{0}不能为空！", displayName));
                }
            }
            else
            {
                // The limit is compared with the string's character count. For example, with
                // length 10 a 10-character value passes and an 11-character value throws.
                if (propertyValue.Length > length)
                {
                    // The message reports the display name and the numeric limit.
                    throw new FormatException(string.Format("{0}长度不能超过{1}个字节！", displayName, length));
                }
            }
        }

        /// <summary>
        /// 属性验证
        /// </summary>
        /// <param name="propertyValue"></param>
        /// <param name="displayName"></param>
        /// <param name="value"></param>
        protected void ValidateProperty(double propertyValue, string displayName, double value)
        {
            // The check is strict, so a value equal to the bound fails. With a bound of 0, a
            // weight of 0 throws and 0.01 passes. By double comparison rules, NaN <= value is
            // false, so NaN does not throw.
            if (propertyValue <= value)
            {
                // value.ToString() formats the bound with the current culture, which the message
                // then shows.
                throw new FormatException(string.Format("{0}必须大于{1}！", displayName, value.ToString()));
            }
        }

        /// <summary>
        /// 属性验证
        /// </summary>
        /// <param name="propertyValue"></param>
        /// <param name="displayName"></param>
        protected void ValidateProperty(string propertyValue,string displayName)
        {   
            // This overload only checks that a value is present, with no length limit. It is
            // equivalent to the first overload with isNullable false and an unlimited length.
            if (string.IsNullOrWhiteSpace(propertyValue))
            {
                throw new FormatException(string.Format("{0}不能为空！", displayName));
            }
        }
    }
}
