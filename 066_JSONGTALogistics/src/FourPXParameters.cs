/*
 * Holds the 4PX option types: a code-and-names item used for declare units and insurance types,
 * enums for declare type and label settings, and the submit and print parameter classes. The
 * submit constructor seeds a single default unit, and the print constructor picks the default
 * label type and size. Display attributes carry a Chinese name and, on some enums, a Description
 * string.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 4PX的申报单位或保险类型：代码、中文名、英文名
    /// </summary>
    [DataContract]
    public class FourPxInsureItem
    {
        /// <summary>
        /// Values are set only here; the setters are private, so an item does not change after
        /// creation except through a serializer.
        /// </summary>
        public FourPxInsureItem(string insureCode, string cnName, string enName)
        {
            InsureCode = insureCode;
            CnName = cnName;
            EnName = enName;
        }

        [DataMember]
        public string InsureCode { get; private set; }

        [DataMember]
        public string CnName { get; private set; }

        [DataMember]
        public string EnName { get; private set; }
    }

    /// <summary>
    /// 4PX申报类型(mctCode)
    /// </summary>
    public enum FourPxDeclareType : byte
    {
        /// <summary>
        /// The explicit byte values are 1, 2, 3 and 5, with no member for 4.
        /// </summary>
        [Display(Name = "礼品")]
        Gift = 1,
        [Display(Name = "文件")]
        File = 2,
        [Display(Name = "商品货样")]
        Sample = 3,
        [Display(Name = "其它")]
        Other = 5
    }

    /// <summary>
    /// 4PX提交参数
    /// </summary>
    [DataContract]
    public class FourPXSubmitParameter : SubmitParameterBase
    {
        [DataMember]
        public string CompanyName { get; set; }

        [DataMember]
        public string Faxes { get; set; }

        /// <summary>
        /// 申报单位：商品的单位与代码、中文名或英文名相同时使用该代码
        /// </summary>
        [DataMember]
        public List<FourPxInsureItem> DeclareUints { get; set; }

        /// <summary>
        /// 商品单位不在DeclareUints中时使用的申报单位
        /// </summary>
        [DataMember]
        public FourPxInsureItem SelectDeclareUint { get; set; }

        /// <summary>
        /// 是否带电池
        /// </summary>
        [DataMember]
        public SFHLElectricityType SelectElectricityType { get; set; }

        [DataMember]
        public bool IsInsure { get; set; }

        /// <summary>
        /// No default insurance type is set, so it starts null while IsInsure starts false.
        /// </summary>
        [DataMember]
        public FourPxInsureItem SelectInsuranceType { get; set; }

        [DataMember]
        public decimal InsuranceMoney { get; set; }

        [DataMember]
        public FourPxDeclareType SelectDeclareType { get; set; }

        /// <summary>
        /// 是否退件
        /// </summary>
        [DataMember]
        public bool IsReturn { get; set; }

        public FourPXSubmitParameter()
        {
            // The same object is both the fallback unit and the only list entry, so
            // SelectDeclareUint and DeclareUints[0] are one reference: PCE, 件, piece.
            SelectDeclareUint = new FourPxInsureItem("PCE", "件", "piece");
            DeclareUints = new List<FourPxInsureItem> { SelectDeclareUint };
            SelectDeclareType = FourPxDeclareType.Gift;
        }
    }

    /// <summary>
    /// 4PX标签类型(labelType)
    /// </summary>
    public enum FourPxLabelType
    {
        /// <summary>
        /// Description repeats the number as text, from "1" for Label through "4" for label,
        /// picking and customs together.
        /// </summary>
        [Display(Name = "标签", Description = "1")]
        Label = 1,
        [Display(Name = "标签+配货", Description = "2")]
        LabelAndPeihuo = 2,
        [Display(Name = "标签+报关", Description = "3")]
        LabelAndCustoms = 3,
        [Display(Name = "标签+配货+报关", Description = "4")]
        LabelPeihuoAndCustoms = 4,
    }

    /// <summary>
    /// 4PX标签尺寸(labelSize)
    /// </summary>
    public enum FourPxLabelSize
    {
        a4,
        label_80x90,
    }

    /// <summary>
    /// 是否打印配货信息(isPrintPeihuo)
    /// </summary>
    public enum FourPxPrintPeihuo
    {
        /// <summary>
        /// Description holds the Y or N flag; N is the zero value, so a new print parameter starts
        /// with N.
        /// </summary>
        [Display(Name = "不打印配货信息", Description = "N")]
        N,
        [Display(Name = "打印配货信息", Description = "Y")]
        Y,
    }

    /// <summary>
    /// 4PX打印参数
    /// </summary>
    [DataContract]
    public class FourPxPrintParameter : PrintParameterBase
    {
        [DataMember]
        public FourPxLabelType LabelType { get; set; }

        [DataMember]
        public FourPxLabelSize LabelSize { get; set; }

        [DataMember]
        public FourPxPrintPeihuo PrintPeihuoInfo { get; set; }

        public FourPxPrintParameter()
        {
            // A new print parameter defaults to a label only, at the 80x90 size.
            LabelType = FourPxLabelType.Label;
            LabelSize = FourPxLabelSize.label_80x90;
        }
    }
}
