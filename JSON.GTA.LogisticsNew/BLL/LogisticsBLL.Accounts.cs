/*
 * Loads the logistics accounts of the companies named in the forecast settings from the program's
 * server. The list is fetched once and cached for every later read.
 */
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Entity;

namespace JSON.GTA.LogisticsNew.BLL
{
    public partial class LogisticsBLL
    {
        private List<LogisticsCompanyAccount> _accounts;

        /// <summary>
        /// 预报设置中各物流公司的账号（程序服务器保存的物流账号，第一次读取时取来）
        /// </summary>
        public List<LogisticsCompanyAccount> Accounts
        {
            get
            {
                if (_accounts == null)
                {
                    var client = ApiClient.GetLogisticsAccountsClient();
                    // Asks for each forecast company's accounts in turn, treating a null reply as
                    // none, and flattens them into one list. For example, two companies with 2 and
                    // 1 accounts give 3 entries.
                    _accounts = ForecastCompanys.Keys.SelectMany(company => (client.GetAccounts((int)company) ?? new LogisticsAccount[0])
                        .Select(a => new LogisticsCompanyAccount { SeqId = a.SeqId, Name = a.AccountName, LogisticsCompanyId = a.LogistCompanyId })).ToList();
                }
                return _accounts;
            }
        }

        /// <summary>
        /// 同 Accounts（账号名称的显示按它查）
        /// </summary>
        public List<LogisticsCompanyAccount> AllAccount
        {
            get { return Accounts; }
        }
    }
}
