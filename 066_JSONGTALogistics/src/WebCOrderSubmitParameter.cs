/*
 * Adds no submit settings of its own; only the inherited change notification is available.
 */
namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 华远集运提交参数
    /// </summary>
    public class WebCOrderSubmitParameter : SubmitParameterBase
    {


        public WebCOrderSubmitParameter()
        {
        
        }

    }
}
