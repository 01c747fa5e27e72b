/*
 * Holds the 华宇 submit options: one enum for the mail contents type, whose single member Gift has
 * the value 0.
 */
using System.Runtime.Serialization;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 邮件内件类型
    /// </summary>
    public enum HYExpressMail_cargo_types
    {
        Gift,
    }

    /// <summary>
    /// 华宇提交参数
    /// </summary>
    [DataContract]
    public class HYExpressSubmitParameter : SubmitParameterBase
    {
        [DataMember]
        public HYExpressMail_cargo_types SelectMail_cargo_types { get; set; }
    }
}
