/*
 * Wraps a remote order web service so callers can create, pre-alert, modify and remove orders and
 * look up tracking numbers. Instances are cached per token in a static dictionary. Each instance
 * takes its identity from the first open account returned by Helper.GetAccounts and passes it as
 * the first argument of every service call. The order calls share one lazily created client that
 * is rebuilt when it faults. Tracking lookups instead open a separate tool-service client on each
 * call and dispose it afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using JSON.GTA.Logistics.FourPX.OrderOnlineToolService;
using JSON.GTA.Logistics.FourPX.OrderOnlineService;

namespace JSON.GTA.Logistics.FourPX
{
    public class OrderOnline
    {
        /// <summary>
        /// Cache keyed by token; entries are never removed, so each token keeps one instance for
        /// the life of the process.
        /// </summary>
        private static Dictionary<string,OrderOnline> instances = new Dictionary<string,OrderOnline>();

        private OrderOnlineServiceClient _client;
        private OrderOnlineServiceClient Client
        {
            get { return EnsureClient(); }
            set { _client = value; }
        }

        /// <summary>
        /// Stays empty when the account list is null or empty or no account is open, and the empty
        /// string is then sent on every call.
        /// </summary>
        private string Identity = string.Empty;
        public OrderOnline()
        {
            var settings = Helper.GetAccounts();
            if (settings != null && settings.Count > 0)
            {
                var openSetting = settings.FirstOrDefault(t => t.IsOpen);
                if (openSetting != null)
                    Identity = openSetting.Token;
            }
        }

        private OrderOnlineServiceClient EnsureClient()
        {
            // Only a missing or faulted client is replaced; a client in any other state is
            // returned as it is.
            if (_client == null || _client.State == CommunicationState.Faulted)
            {
                var binding = new BasicHttpBinding();
                var address = new EndpointAddress(Helper.GetUri("http://api.4px.com:8059/OrderOnline/ws/OrderOnlineService.dll"));
                return _client = new OrderOnlineServiceClient(binding, address);
            }
            return _client;
        }

        private static OrderOnlineToolServiceClient CreateOrderOnlineToolService()
        {
            var binding = new BasicHttpBinding();
            // Limits are raised to int.MaxValue so large tracking replies are not rejected by the
            // default 65536-byte message size.
            binding.MaxBufferPoolSize = 2147483647;
            binding.MaxBufferSize = int.MaxValue;
            binding.MaxReceivedMessageSize = 2147483647;
            var address = new EndpointAddress(Helper.GetUri("http://api.4px.com:8059/OrderOnlineTool/ws/OrderOnlineToolService.dll"));
            return new OrderOnlineToolServiceClient(binding, address);
        }

        public static OrderOnline EnsureInstance(string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                return null;
            }

            // The token is only the cache key; a new instance still reads its identity from the
            // account settings.
            if (!instances.ContainsKey(token))
            {
                var instance = new OrderOnline();
                instances.Add(token, instance);
                return instance;
            }
            return instances[token];
        }

        public createOrderResponse CreateOrder(createOrderRequest request)
        {
            // The single request goes in a one-element array and the first reply is returned; an
            // empty reply array throws IndexOutOfRangeException.
            return Client.createOrderService(Identity, new createOrderRequest[] { request })[0];
        }

        public createOrderResponse[] CreateOrders(createOrderRequest[] requests)
        {
            return Client.createOrderService(Identity, requests);
        }

        public preAlertOrderResponse[] PreAlertOrder(string[] referenceNumbers)
        {
            return Client.preAlertOrderService(Identity, referenceNumbers);
        }

        public createAndPreAlertOrderResponse[] CreateAndPreAlertOrderService(createAndPreAlertOrderRequest[] referenceNumbers)
        {
            return Client.createAndPreAlertOrderService(Identity, referenceNumbers);
        }

        public createAndPreAlertOrderResponseNew[] CreateAndPreAlertOrderServiceNew(createAndPreAlertOrderRequest[] referenceNumbers)
        {
            return Client.createAndPreAlertOrderServiceNew(Identity, referenceNumbers);
        }

        public modifyOrderResponse[] UpdateOrder(modifyOrderRequest[] requests)
        {
            return Client.modifyOrderService(Identity, requests);
        }

        public bool DelOrder(string orderNo)
        {
            var result = Client.removeOrderService(Identity, new string[] { orderNo });
            // Only the first acknowledgement is read, since exactly one order number is sent.
            return FromAck(result[0].ack);
        }

        public findTrackingNumberResponse[] FindTrackingNumber(string[] referenceNumbers)
        {
            findTrackingNumberResponse[] result;

            // Created for this call only and disposed when the using block ends.
            using (var client = CreateOrderOnlineToolService())
            {
                result = client.findTrackingNumberService(Identity, referenceNumbers);
            }

            return result;
        }

        private bool FromAck(string ackValue)
        {
            // The comparison ignores case, so "success" or "SUCCESS" also count; null or any other
            // value gives false.
            if (string.Compare(ackValue, "Success", true) == 0) return true;
            return false;
        }
    }
}
