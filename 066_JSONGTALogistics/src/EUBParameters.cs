/*
 * Holds the options chosen for submitting and printing e邮宝 shipments, as data-contract classes
 * derived from the shared submit and print bases. The constructors set the defaults a new instance
 * starts with.
 */
using System;
using System.Runtime.Serialization;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// e邮宝提交参数
    /// </summary>
    [DataContract]
    public class EUBSubmitParameter : SubmitParameterBase
    {
        /// <summary>
        /// 揽件方式
        /// </summary>
        [DataMember]
        public PickUpType SelectPickupType { get; set; }

        /// <summary>
        /// 揽件开始时间
        /// </summary>
        [DataMember]
        public DateTime StartTime { get; set; }

        /// <summary>
        /// 揽件结束时间
        /// </summary>
        [DataMember]
        public DateTime EndTime { get; set; }

        /// <summary>
        /// 电子签收
        /// </summary>
        [DataMember]
        public PodEnum SelectSignInType { get; set; }

        /// <summary>
        /// 打印格式
        /// </summary>
        [DataMember]
        public PrintCodeEnum SelectPrintType { get; set; }

        /// <summary>
        /// 产品类型
        /// </summary>
        [DataMember]
        public ProductTypeEnum SelectProductType { get; set; }

        /// <summary>
        /// 退件方式
        /// </summary>
        [DataMember]
        public UntreadEnum SelectReturnType { get; set; }

        /// <summary>
        /// DataContractSerializer does not run constructors, so an instance it deserializes gets
        /// these defaults only if the data carries them.
        /// </summary>
        public EUBSubmitParameter()
        {
            // The pickup window defaults to 09:00 to 18:00 local time on the day the object is
            // created, since Today is local midnight.
            StartTime = DateTime.Today.AddHours(9);
            EndTime = DateTime.Today.AddHours(18);
            // SelectPickupType and SelectProductType get no default here and start at their enum's
            // zero value.
            SelectSignInType = PodEnum.N;
            SelectPrintType = PrintCodeEnum.A4x4;
            SelectReturnType = UntreadEnum.Returned;
        }
    }

    /// <summary>
    /// e邮宝打印参数
    /// </summary>
    [DataContract]
    public class EUBPrintParameter : PrintParameterBase
    {
        /// <summary>
        /// 打印格式
        /// </summary>
        [DataMember]
        public PrintCodeEnum PrintCode { get; set; }

        public EUBPrintParameter()
        {
            PrintCode = PrintCodeEnum.A4x4;
        }
    }
}
