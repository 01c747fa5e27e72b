namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 顺丰重量：与顺丰相同的接口
    /// </summary>
    public class SFExpressWeightLogisticsBLL : SFexpressLogisticsBLL
    {
    }
}
