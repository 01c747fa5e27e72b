/*
 * Claims a batch of unused China Post mail numbers from the server for one account. The numbers
 * are appended to a queue the caller owns, and the queue is created if the caller passed null.
 */
using System.Collections.Generic;
using JSON.GTA.API.Contract;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 中国邮政邮件号的领用
    /// </summary>
    public static class ChinaPostImportNumber
    {
        /// <summary>
        /// 从账户的号码池中领用 useCount 个未用的邮件号（记为 userName 使用）放入 numberList；领不到号码时返回 false
        /// </summary>
        public static bool UseNumber(ChinaPostAccount account, ChinaPostNumberType numberType, string userName, int useCount, ref Queue<string> numberList)
        {
            var numbers = ApiClient.GetChinaPostClient().UseNumber(account.AccountId, numberType, userName, useCount);
            // A null or empty reply leaves numberList as it was, so a null queue stays null.
            if (numbers == null || numbers.Length == 0)
            {
                return false;
            }
            if (numberList == null)
            {
                numberList = new Queue<string>();
            }
            // Numbers keep the server's order behind any already queued, so repeated calls build
            // up one queue.
            foreach (var number in numbers)
            {
                numberList.Enqueue(number);
            }
            return true;
        }
    }
}
