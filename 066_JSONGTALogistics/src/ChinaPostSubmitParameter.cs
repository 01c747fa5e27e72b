using System.ComponentModel.DataAnnotations;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 中国邮政
    /// </summary>
    public class ChinaPostSubmitParameter : SubmitParameterBase
    {

    }
}
