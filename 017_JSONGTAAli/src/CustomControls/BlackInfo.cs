/*
 * Two request shapes whose properties are set only through their constructors. BlackInfo pairs a
 * reason with a list of buyers, and BlacklistBuyer names one buyer and its platform.
 */
using System.Collections;

namespace JSON.GTA.Ali.CustomControls
{
    /// <summary>
    /// 加入黑名单的请求体（ErpMethods.AddBlackList）：原因与买家列表（BlacklistBuyer）
    /// </summary>
    public class BlackInfo
    {
        public BlackInfo(string reason, ArrayList buyerMessage)
        {
            Reason = reason;
            BuyerMessage = buyerMessage;
        }

        public string Reason { get; private set; }

        /// <summary>
        /// An untyped ArrayList: nothing here checks that its entries are BlacklistBuyer objects.
        /// </summary>
        public ArrayList BuyerMessage { get; private set; }
    }

    /// <summary>
    /// 黑名单中的一个买家：登录名与平台
    /// </summary>
    public class BlacklistBuyer
    {
        public BlacklistBuyer(string buyerLoginId, string platFormType)
        {
            BuyerLoginId = buyerLoginId;
            PlatFormType = platFormType;
        }

        public string BuyerLoginId { get; private set; }

        public string PlatFormType { get; private set; }
    }
}
