/*
 * Reuses every carrier call of the base class unchanged and only supplies its own print-parameter
 * type.
 */
namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 顺丰(SFHL)：与顺丰相同的接口，打印参数为标签尺寸和标签类型
    /// </summary>
    public class SFHLExpressLogisticsBLL : SFexpressLogisticsBLL
    {
        public override PrintParameterBase CreatePrintParameters()
        {
            return new SFHLExpressPrintParameter();
        }
    }
}
