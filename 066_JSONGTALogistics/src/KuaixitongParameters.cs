using System.Runtime.Serialization;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 快线通提交参数：设置全部来自SubmitParameterBase
    /// </summary>
    [DataContract]
    public class KuaixitongParameters : SubmitParameterBase
    {
    }
}
