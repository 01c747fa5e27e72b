/*
 * A plain settable holder for one carrier error: its code, its Chinese and English message and
 * action, and a custom message.
 */
namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 物流公司返回的错误
    /// </summary>
    public class ErrorInfo
    {
        public string Code { get; set; }

        public string CnMessage { get; set; }

        public string EnMessage { get; set; }

        public string CnAction { get; set; }

        public string EnAction { get; set; }

        public string DefineMessage { get; set; }
    }
}
