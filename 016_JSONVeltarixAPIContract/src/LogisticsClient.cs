/*
 * Implements ILogistics as a thin remote client. Each call names a remote method and passes the
 * current user and a serialized argument to ContractHelper.ExecMethod against the stored service
 * address. The returned string is then turned back into the contract type with
 * ContractHelper.Deserialize. No state besides the address is kept, so one instance can serve any
 * user.
 */
namespace JSON.Veltarix.API.Contract
{
    public class LogisticsClient : ILogistics
    {
        /// <summary>
        /// Service address given once at construction and used by every call; it is not checked
        /// here.
        /// </summary>
        readonly string _serviceUri;

        public LogisticsClient(string serviceUri)
        {
            _serviceUri = serviceUri;
        }

        public ChannelBasic[] QueryChannels()
        {
            // Sent with neither a user nor a payload.
            return ContractHelper.Deserialize<ChannelBasic[]>(ContractHelper.ExecMethod(_serviceUri, "QueryChannels", null, null));
        }

        public ChannelDetails Verify(UserInfo user, OrderBasic orderBasic)
        {
            return ContractHelper.Deserialize<ChannelDetails>(ContractHelper.ExecMethod(_serviceUri, "Logistics.Verify", user, ContractHelper.Serialize(orderBasic)));
        }

        public ChannelDetails Optimality(UserInfo user, OrderOptimality orderOptimality)
        {
            return ContractHelper.Deserialize<ChannelDetails>(ContractHelper.ExecMethod(_serviceUri, "Logistics.Optimality", user, ContractHelper.Serialize(orderOptimality)));
        }

        public ChannelDetails[] QueryFreight(QueryFreightCondition condition)
        {
            // Delegates with a null user, so the freight query is sent without user information.
            return QueryFreight(null, condition);
        }

        public ChannelDetails[] QueryFreight(UserInfo user, QueryFreightCondition condition)
        {
            return ContractHelper.Deserialize<ChannelDetails[]>(ContractHelper.ExecMethod(_serviceUri, "Logistics.QueryFreight", user, ContractHelper.Serialize(condition)));
        }

        public OrderDetails Query(UserInfo user, string number)
        {
            return ContractHelper.Deserialize<OrderDetails>(ContractHelper.ExecMethod(_serviceUri, "Logistics.Query", user, number));
        }

        public TrackingNumberBasic Submit(UserInfo user, OrderDetails orderDetails)
        {
            return ContractHelper.Deserialize<TrackingNumberBasic>(ContractHelper.ExecMethod(_serviceUri, "Logistics.Submit", user, ContractHelper.Serialize(orderDetails)));
        }

        public string Print(UserInfo user, PrintInfo data)
        {
            // The reply string is returned as-is, without deserializing; per the interface it is
            // the relative address of the print page.
            return ContractHelper.ExecMethod(_serviceUri, "Logistics.Print", user, ContractHelper.Serialize(data));
        }

        public OrderItem[] QueryList(UserInfo user, QueryCondition condition)
        {
            return ContractHelper.Deserialize<OrderItem[]>(ContractHelper.ExecMethod(_serviceUri, "Logistics.QueryList", user, ContractHelper.Serialize(condition)));
        
        }

        public bool Delete(UserInfo user, string number)
        {
            return ContractHelper.Deserialize<bool>(ContractHelper.ExecMethod(_serviceUri, "Logistics.Delete", user, ContractHelper.Serialize(number)));
        }
    }
}
