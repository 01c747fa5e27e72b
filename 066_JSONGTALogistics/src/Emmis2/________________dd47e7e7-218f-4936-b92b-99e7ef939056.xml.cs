/*
 * Defines four byte-backed enums whose contract text under DataContractSerializer comes from each
 * member's EnumMember Value string, while each Display Name holds the Chinese label shown to
 * users. For most members that string equals the numeric value, so casting to byte and serializing
 * give the same number.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace JSON.GTA.Logistics.Emmis2
{
    [DataContract]
    public enum EmmisISPType : byte
    {
        [System.ComponentModel.DataAnnotations.Display(Name = "EUB")]
        [EnumMember(Value = "0")]
        EUB = 0,

        [System.ComponentModel.DataAnnotations.Display(Name = "澳邮")]
        [EnumMember(Value = "1")]
        AustraliaPost = 1,

        /// <summary>
        /// Normal is 255 in memory but is written and read as "2" by the data contract, so
        /// (byte)EmmisISPType.Normal yields 255 while the serialized text is "2"; numeric
        /// comparisons have to use 255.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "普通")]
        [EnumMember(Value = "2")]
        Normal = 255
    }

    [DataContract]
    public enum EmmisItemType : byte
    {
        [System.ComponentModel.DataAnnotations.Display(Name = "文件")]
        [EnumMember(Value = "0")]
        File = 0,

        [System.ComponentModel.DataAnnotations.Display(Name = "包裹")]
        [EnumMember(Value = "1")]
        Parcels = 1,

        [System.ComponentModel.DataAnnotations.Display(Name = "防水袋")]
        [EnumMember(Value = "2")]
        Waterproof = 2
    }

    [DataContract]
    public enum EmmisLanguage : byte
    {
        [System.ComponentModel.DataAnnotations.Display(Name = "中国大陆")]
        [EnumMember(Value = "0")]
        ChinaMainland = 0,

        [System.ComponentModel.DataAnnotations.Display(Name = "华语")]
        [EnumMember(Value = "1")]
        Mandarin = 1,

        [System.ComponentModel.DataAnnotations.Display(Name = "其它地域")]
        [EnumMember(Value = "2")]
        OtherRegions = 2,
    }

    [DataContract]
    public enum EmmisPayWay : byte
    {
        [System.ComponentModel.DataAnnotations.Display(Name = "月结")]
        [EnumMember(Value = "0")]
        Monthly = 0,

        [System.ComponentModel.DataAnnotations.Display(Name = "现付")]
        [EnumMember(Value = "1")]
        Pay = 1,

        [System.ComponentModel.DataAnnotations.Display(Name = "到付")]
        [EnumMember(Value = "2")]
        ToPay = 2,
    }
}
