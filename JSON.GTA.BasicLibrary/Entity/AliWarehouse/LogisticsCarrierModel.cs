/*
 * Courier choice with a code and a name; ToString returns the name so lists display it.
 */
namespace JSON.GTA.Entity.AliWarehouse
{
    /// <summary>
    /// 物流商（快递公司）：名称与代码，修改发货时选择。
    /// </summary>
    public class LogisticsCarrierModel
    {
        public string CourierCode { get; set; }

        public string CourierName { get; set; }

        public override string ToString()
        {
            return CourierName;
        }
    }
}
