/*
 * Estimate kinds with Chinese identifiers: fixed freight = 0, freight template = 1.
 */
namespace JSON.GTA.ControlLibrary
{
    public enum EstimateType
    {
        固定运费 = 0,
        运费模板 = 1,
    }
}
