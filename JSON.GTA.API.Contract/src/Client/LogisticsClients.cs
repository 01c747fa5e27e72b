/*
 * Service stubs for logistics data. LogisticsClient covers a member's logistics accounts, sender
 * addresses, channels, two sets of rules and forecast records. LogisticsAccountsClient handles
 * text settings stored by key and carrier accounts, and LogisticsFreightClient handles freight
 * templates. Every method builds an anonymous object from its parameters and passes it with an
 * operation name to Invoke<T>, returning the typed reply with no local checks. Several method
 * names differ from the operation string they send, so trace calls by that string. Among these
 * three, only LogisticsClient also has a constructor that takes a base URI.
 */
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using JSON.GTA.API.Contract.Entity;

namespace JSON.GTA.API.Contract.Client
{
    /// <summary>
    /// 会员的物流账号、发件地址、物流渠道与规则、预报记录
    /// </summary>
    public class LogisticsClient : ApiClientBase
    {
        public LogisticsClient(MemberInfo member)
            : base("Logistics", member)
        { }

        /// <summary>
        /// Same service name as the other constructor, with an explicit base URI passed through to
        /// ApiClientBase.
        /// </summary>
        public LogisticsClient(string baseUri, MemberInfo member)
            : base(baseUri, "Logistics", member)
        { }

        #region 物流账号与发件地址

        /// <summary>
        /// Accounts and addresses here are keyed by a long seqId, whereas DeleteAccount in
        /// LogisticsAccountsClient takes an int.
        /// </summary>
        public LogisticsClientAccount GetAccount(long seqId)
        {
            return Invoke<LogisticsClientAccount>("GetAccount", new { seqId });
        }

        public int InsertAccount(LogisticsClientAccount account)
        {
            return Invoke<int>("InsertAccount", new { account });
        }

        public bool UpdateAccount(LogisticsClientAccount account)
        {
            return Invoke<bool>("UpdateAccount", new { account });
        }

        public int InsertAddress(LogisticsAddress address)
        {
            return Invoke<int>("InsertAddress", new { address });
        }

        public bool UpdateAddress(LogisticsAddress address)
        {
            return Invoke<bool>("UpdateAddress", new { address });
        }

        /// <summary>
        /// Deletes by seqId with no existence check on this side.
        /// </summary>
        public bool DeleteAddress(long seqId)
        {
            return Invoke<bool>("DeleteAddress", new { seqId });
        }

        #endregion

        #region 物流渠道

        /// <summary>
        /// 平台线上发货的物流服务
        /// </summary>
        public List<LogisticsChannelInfo> GetAllLogisticsChannel()
        {
            // Uses the Invoke overload without an argument object.
            return Invoke<List<LogisticsChannelInfo>>("GetAllLogisticsChannel");
        }

        /// <summary>
        /// 线上发货的投保配置（各种保险可投保的国家、渠道与金额）
        /// </summary>
        public List<JSON.GTA.API.Contract.Entity.Filter.AliInsureData> GetInsureConfigurations()
        {
            // AliInsureData is written with its full namespace, so it resolves without a using for
            // the Filter namespace.
            return Invoke<List<JSON.GTA.API.Contract.Entity.Filter.AliInsureData>>("GetInsureConfigurations");
        }

        /// <summary>
        /// Sends the whole list in one call and gets back a single bool for all of it.
        /// </summary>
        public bool InsertOrUpdateChannel(List<LogisticsChannelInfo> channels)
        {
            return Invoke<bool>("InsertOrUpdateChannel", new { channels });
        }

        /// <summary>
        /// 会员设置的物流渠道
        /// </summary>
        public List<LogisticsManager> GetList()
        {
            // Calls GetList with no arguments and reads the reply as LogisticsManager items, a
            // different type from the LogisticsChannelInfo list returned above.
            return Invoke<List<LogisticsManager>>("GetList");
        }

        #endregion

        #region 物流规则

        /// <summary>
        /// These are the rules of type LogisticsRule, filtered by shopType; the methods ending in
        /// New below work on LogisticsChannelRule instead.
        /// </summary>
        public List<LogisticsRule> GetRules(ShopType shopType)
        {
            return Invoke<List<LogisticsRule>>("GetRules", new { shopType });
        }

        /// <summary>
        /// 添加规则，成功时返回 1
        /// </summary>
        public int InsertRule(LogisticsRule rule)
        {
            return Invoke<int>("InsertRule", new { rule });
        }

        public bool UpdateRule(LogisticsRule rule)
        {
            return Invoke<bool>("UpdateRule", new { rule });
        }

        public List<LogisticsChannelRule> GetAllRuleNew()
        {
            return Invoke<List<LogisticsChannelRule>>("GetAllRuleNew");
        }

        /// <summary>
        /// Looks up one LogisticsChannelRule by its int id, the same id that the delete, enable and
        /// share methods take.
        /// </summary>
        public LogisticsChannelRule GetRuleByIdNew(int id)
        {
            return Invoke<LogisticsChannelRule>("GetRuleByIdNew", new { id });
        }

        public int AddRuleNew(LogisticsChannelRule rule)
        {
            return Invoke<int>("AddRuleNew", new { rule });
        }

        /// <summary>
        /// The operation sent is UpdateRuleNew, whatever the method name says.
        /// </summary>
        public bool UpdateLogistcsRuleNew(LogisticsChannelRule rule)
        {
            return Invoke<bool>("UpdateRuleNew", new { rule });
        }

        /// <summary>
        /// Despite the Set prefix, this invokes DeleteRuleNew and removes the rule by id.
        /// </summary>
        public bool SetDeleteLogisticsRule(int id)
        {
            return Invoke<bool>("DeleteRuleNew", new { id });
        }

        /// <summary>
        /// Sends id and isEnable together, so the same call both enables and disables a rule.
        /// </summary>
        public bool SetEnableRule(int id, bool isEnable)
        {
            return Invoke<bool>("SetEnableRule", new { id, isEnable });
        }

        /// <summary>
        /// 为所选的（至多 100 条）物流渠道规则生成分享码，其他会员可凭它导入
        /// </summary>
        public string CreateRuleSharePassword(int[] ids)
        {
            // The ids go out as an int array. The 100-rule limit is not checked here, so a longer
            // array reaches the service as is.
            return Invoke<string>("CreateRuleSharePassword", new { ids });
        }

        /// <summary>
        /// 凭分享码导入别人分享的物流渠道规则
        /// </summary>
        public bool ImportRulesBySharePassword(string code)
        {
            // Returns only a bool, so the caller does not learn which rules were imported.
            return Invoke<bool>("ImportRulesBySharePassword", new { code });
        }

        /// <summary>
        /// 按数组的顺序重排规则的优先级
        /// </summary>
        public bool UpdateLogistucsChannelRulePriority(LogisticsChannelRule[] rules)
        {
            // Calls UpdateRulePriority. Array order becomes priority order: passing rules [B, A]
            // ranks B above A.
            return Invoke<bool>("UpdateRulePriority", new { rules });
        }

        #endregion

        #region 预报记录

        /// <summary>
        /// The parameter order is pageSize then pageIndex, the reverse of the other paged calls in
        /// these clients, so positional arguments must follow this order.
        /// </summary>
        public ListResult<ForecasRecord> GetForecasRecords(DateTime startTime, int pageSize, int pageIndex)
        {
            return Invoke<ListResult<ForecasRecord>>("GetForecasRecords", new { startTime, pageSize, pageIndex });
        }

        /// <summary>
        /// Saves the whole list in one call with a single bool for all of it.
        /// </summary>
        public bool SaveForecasRecords(List<ForecasRecord> records)
        {
            return Invoke<bool>("SaveForecasRecords", new { records });
        }

        #endregion
    }

    /// <summary>
    /// 中邮等物流账号与物流设置（按设置键保存的文本）
    /// </summary>
    public class LogisticsAccountsClient : ApiClientBase
    {
        public LogisticsAccountsClient(MemberInfo member)
            : base("LogisticsAccounts", member)
        { }

        /// <summary>
        /// Settings are plain text under an int key; GetSetting with the same key reads the text
        /// back.
        /// </summary>
        public bool SaveSetting(int key, string content)
        {
            return Invoke<bool>("SaveSetting", new { key, content });
        }

        public string GetSetting(int key)
        {
            return Invoke<string>("GetSetting", new { key });
        }

        /// <summary>
        /// Batch form: the array goes to the SaveAccounts operation under the member name accounts.
        /// </summary>
        public bool SaveLogistiAccounts(LogisticsAccount[] accounts)
        {
            return Invoke<bool>("SaveAccounts", new { accounts });
        }

        /// <summary>
        /// Wraps the single account in a one-element array named accounts, so it reaches the same
        /// SaveAccounts operation as the batch method.
        /// </summary>
        public bool SaveLogistiAccount(LogisticsAccount account)
        {
            return Invoke<bool>("SaveAccounts", new { accounts = new[] { account } });
        }

        /// <summary>
        /// Accounts are filtered by the logistics company id.
        /// </summary>
        public LogisticsAccount[] GetAccounts(int logistCompanyId)
        {
            return Invoke<LogisticsAccount[]>("GetAccounts", new { logistCompanyId });
        }

        /// <summary>
        /// Takes an int seqId, unlike the long ids used by LogisticsClient.
        /// </summary>
        public bool DeleteAccount(int seqId)
        {
            return Invoke<bool>("DeleteAccount", new { seqId });
        }
    }

    /// <summary>
    /// 物流运费模板
    /// </summary>
    public class LogisticsFreightClient : ApiClientBase
    {
        public LogisticsFreightClient(MemberInfo member)
            : base("LogisticsFreight", member)
        { }

        public List<LogisticsFreightInfo> GetList1()
        {
            // The operation is GetList; the trailing 1 exists only in the method name.
            return Invoke<List<LogisticsFreightInfo>>("GetList");
        }

        /// <summary>
        /// 新增（SeqId 为 0）或修改一个运费模板；返回它的 SeqId
        /// </summary>
        public int Save(LogisticsFreightInfo freight)
        {
            return Invoke<int>("Save", new { freight });
        }

        public bool Delete(int seqId)
        {
            return Invoke<bool>("Delete", new { seqId });
        }
    }
}
