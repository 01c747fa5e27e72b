/*
 * Profit basis with Chinese identifiers: cost profit = 0, sales profit = 1.
 */
namespace JSON.GTA.ControlLibrary
{
    public enum ProfitType
    {
        成本利润 = 0,
        销售利润 = 1,
    }
}
