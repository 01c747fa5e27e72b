/*
 * Holds one online shipping service option as read-only values set once in the constructor, and
 * formats it as "Name(Address)" for display.
 */
namespace JSON.GTA.Ali.Entity
{
    public class OnlineLogisticsService
    {
        public string LogisticsServiceId { get; private set; }

        public string LogisticsServiceName { get; private set; }

        public string TrialResult { get; private set; }

        public string LogisticsTimeliness { get; private set; }

        public string DeliveryAddress { get; private set; }

        /// <summary>
        /// A null timeliness stays null; any other value is stored after the character replacement.
        /// </summary>
        public OnlineLogisticsService(string logisticsServiceId, string logisticsServiceName, string trialResult, string logisticsTimeliness, string deliveryAddress)
        {
            this.LogisticsServiceId = logisticsServiceId;
            this.LogisticsServiceName = logisticsServiceName;
            this.TrialResult = trialResult;
            if (logisticsTimeliness != null)
            {
                this.LogisticsTimeliness = logisticsTimeliness.Replace("天", "天");
            }
            this.DeliveryAddress = deliveryAddress;
        }

        /// <summary>
        /// string.Format renders a null name or address as an empty string, so the result is never
        /// null.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}({1})", LogisticsServiceName, DeliveryAddress);
        }
    }
}
