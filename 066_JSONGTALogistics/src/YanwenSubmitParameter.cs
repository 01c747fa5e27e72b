/*
 * Declares no Yanwen-specific submit settings; only the inherited change notification exists.
 */
namespace JSON.GTA.Logistics
{
    public class YanwenSubmitParameter : SubmitParameterBase
    {
    }
}
