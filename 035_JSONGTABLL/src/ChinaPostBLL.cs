/*
 * Keeps the member's China Post accounts in one process-wide instance: GetAccounts always fetches
 * from the server, replaces the cache and returns a new list, so adding to or removing from it
 * leaves the cache alone. IsEmpty fetches only when nothing is cached, and SaveAccount updates an
 * existing cache in place after the server assigns the id.
 */
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.API.Contract;

namespace JSON.GTA.BLL
{
    /// <summary>
    /// 会员的中国邮政账户（服务器保存）；读过的账户列表留在内存中
    /// </summary>
    public class ChinaPostBLL
    {
        private static readonly ChinaPostBLL _instance = new ChinaPostBLL();
        private List<ChinaPostAccount> _accounts;

        private ChinaPostBLL()
        {
        }

        public static ChinaPostBLL EnsureInstance()
        {
            return _instance;
        }

        /// <summary>
        /// 会员还没有中国邮政账户（尚未读过时先读一次）
        /// </summary>
        public bool IsEmpty
        {
            get { return (_accounts ?? GetAccounts()).Count == 0; }
        }

        /// <summary>
        /// 从服务器重新读取账户
        /// </summary>
        public List<ChinaPostAccount> GetAccounts()
        {
            _accounts = ApiClient.GetChinaPostClient().GetAccounts();
            return _accounts.ToList();
        }

        /// <summary>
        /// 保存账户（新账户得到服务器给的 SeqId）
        /// </summary>
        public void SaveAccount(ChinaPostAccount account)
        {
            account.SeqId = ApiClient.GetChinaPostClient().SaveAccount(account);
            if (_accounts != null)
            {
                // Removing by SeqId before adding keeps one entry per id, so saving an existing
                // account replaces it instead of duplicating it.
                _accounts.RemoveAll(a => a.SeqId == account.SeqId);
                _accounts.Add(account);
            }
        }
    }
}
