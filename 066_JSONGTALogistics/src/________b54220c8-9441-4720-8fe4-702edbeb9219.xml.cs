/*
 * Defines option enums for carrier order submission, covering warehouses, print formats, signature
 * and registration, goods and package kinds, insurance, return handling, batteries, currencies,
 * languages and payment. Most are marked DataContract with a bare EnumMember per member, so
 * DataContractSerializer writes the member name rather than the number. Display Name holds the
 * Chinese label, and where Display Description is set it carries a separate code or English text
 * that differs from the numeric value. Implicit numbering continues from the previous member, so
 * each starting value decides every later number.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 仓库
    /// </summary>
    [DataContract]
    public enum WarehousesType
    {
        /// <summary>
        /// Starting at 1 makes Guangzhou 2, Shenzhen 3 and so on up to Fuzhou 7;
        /// default(WarehousesType) is 0 and names no warehouse.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "上海仓")]
        [EnumMember]
        Shanghai = 1,

        [System.ComponentModel.DataAnnotations.Display(Name = "广州仓")]
        [EnumMember]
        Guangzhou ,

        [System.ComponentModel.DataAnnotations.Display(Name = "深圳仓")]
        [EnumMember]
        Shenzhen,

        [System.ComponentModel.DataAnnotations.Display(Name = "义乌仓")]
        [EnumMember]
        Yiwu,

        [System.ComponentModel.DataAnnotations.Display(Name = "北京仓")]
        [EnumMember]
        Beijing,

        [System.ComponentModel.DataAnnotations.Display(Name = "南京仓")]
        [EnumMember]
        Nanjin,

        [System.ComponentModel.DataAnnotations.Display(Name = "福州仓")]
        [EnumMember]
        Fuzhou,
    }

    /// <summary>
    /// 打印方式
    /// </summary>
    [DataContract]
    public enum PrintCodeEnum
    {
        /// <summary>
        /// Description holds a two-digit code separate from the value: A4 is 1 with "00", A4x4 is 2
        /// with "01", and A4x6 is 3 with "03", so the code text comes from Description rather than
        /// from formatting the number.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "打印A4", Description = "00")]
        [EnumMember]
        A4 = 1,

        [System.ComponentModel.DataAnnotations.Display(Name = "打印4x4标签", Description = "01")]
        [EnumMember]
        A4x4 = 2,

        [System.ComponentModel.DataAnnotations.Display(Name = "打印4x6标签", Description = "03")]
        [EnumMember]
        A4x6 = 3,
    }

    /// <summary>
    /// 电子签收
    /// </summary>
    [DataContract]
    public enum PodEnum
    {
        /// <summary>
        /// Description holds the text "true" or "false"; the numbers 1 and 2 are not booleans, and
        /// 0 is unnamed.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "使用电子签收", Description = "true")]
        [EnumMember]
        Y = 1,

        [System.ComponentModel.DataAnnotations.Display(Name = "不使用电子签收", Description = "false")]
        [EnumMember]
        N = 2,
    }

    /// <summary>
    /// 挂号服务
    /// </summary>
    [DataContract]
    public enum SignelType
    {
        /// <summary>
        /// Implicit numbering gives Noregist 0, Regist 1 and Signel 2, so an unset value means no
        /// registration.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "不挂号")]
        [EnumMember]
        Noregist ,

        [System.ComponentModel.DataAnnotations.Display(Name = "挂号")]
        [EnumMember]
        Regist,

        [System.ComponentModel.DataAnnotations.Display(Name = "签名")]
        [EnumMember]
        Signel,
    }

    [DataContract]
    public enum ProductTypeEnum
    {
        /// <summary>
        /// No is 0 and Interal is set to 2, which makes SaiCheng 3 and YongXing 4; the value 1 has
        /// no member.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "不选择")]
        [EnumMember]
        No,

        [System.ComponentModel.DataAnnotations.Display(Name = "国际包裹签收")]
        [EnumMember]
        Interal = 2,

        [System.ComponentModel.DataAnnotations.Display(Name = "赛程专线")]
        [EnumMember]
        SaiCheng,

        [System.ComponentModel.DataAnnotations.Display(Name = "永兴专线")]
        [EnumMember]
        YongXing,
    }

    [DataContract]
    public enum PickUpType
    {
        /// <summary>
        /// NoPickUp is 0 and therefore the default; PickUp is 1.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "自送")]
        [EnumMember]
        NoPickUp,

        [System.ComponentModel.DataAnnotations.Display(Name = "上门揽件")]
        [EnumMember]
        PickUp,
    }

    [DataContract]
    public enum PackType
    {
        /// <summary>
        /// Numbered 0 to 3, with None as the default.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "无")]
        [EnumMember]
        None,

        [System.ComponentModel.DataAnnotations.Display(Name = "信封")]
        [EnumMember]
        Letter,

        [System.ComponentModel.DataAnnotations.Display(Name = "文件")]
        [EnumMember]
        File,

        [System.ComponentModel.DataAnnotations.Display(Name = "包裹")]
        [EnumMember]
        Package,
    }

    [DataContract]
    public enum ProductType
    {
        /// <summary>
        /// Gift 1, File 2, Sample 3, Other 4, the same numbers as ZalroriaGoodsType, so a cast by
        /// value keeps the meaning.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "礼品")]
        [EnumMember]
        Gift = 1,

        [System.ComponentModel.DataAnnotations.Display(Name = "文件")]
        [EnumMember]
        File,

        [System.ComponentModel.DataAnnotations.Display(Name = "商品货样")]
        [EnumMember]
        Sample,

        [System.ComponentModel.DataAnnotations.Display(Name = "其它")]
        [EnumMember]
        Other,
    }

    [DataContract]
    public enum ZalroriaTransportType
    {
        [System.ComponentModel.DataAnnotations.Display(Name = "平邮")]
        [EnumMember]
        Pingyou,

        [System.ComponentModel.DataAnnotations.Display(Name = "挂号")]
        [EnumMember]
        Guahao,
    }

    [DataContract]
    public enum AlsatorInsureds
    {
        /// <summary>
        /// Y is 0, so an unset AlsatorInsureds means insured.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "投保")]
        [EnumMember]
        Y,

        [System.ComponentModel.DataAnnotations.Display(Name = "不投保")]
        [EnumMember]
        N,
    }

    [DataContract]
    public enum UntreadEnum
    {
        /// <summary>
        /// Abandoned is 1, Ensure 2 and Returned 3; Ensure's Description holds the English
        /// declaration text, which the Chinese Display Name does not give.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "丢弃")]
        [EnumMember]
        Abandoned=1,

        [System.ComponentModel.DataAnnotations.Display(Name = "保证支付退回的邮件",Description ="AND I ASSURE TO PAY FOR THE CHARGE OF RETURN")]
        [EnumMember]
        Ensure,

        [System.ComponentModel.DataAnnotations.Display(Name = "退回")]
        [EnumMember]
        Returned,
    }

    [DataContract]
    public enum ZalroriaSignType
    {
        /// <summary>
        /// Same 1 to 3 numbering as PrintCodeEnum, but with no Description codes.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "A4标签纸")]
        [EnumMember]
        A4 =1,
        [System.ComponentModel.DataAnnotations.Display(Name = "4x4标签纸")]
        [EnumMember]
        A4x4,
        [System.ComponentModel.DataAnnotations.Display(Name = "4x6标签纸")]
        [EnumMember]
        A4x6,
    }

    [DataContract]
    public enum ZalroriaGoodsType
    {
        [System.ComponentModel.DataAnnotations.Display(Name = "礼品")]
        [EnumMember]
        Gift = 1,
        [System.ComponentModel.DataAnnotations.Display(Name = "文件")]
        [EnumMember]
        File,
        [System.ComponentModel.DataAnnotations.Display(Name = "商品样货")]
        [EnumMember]
        Sample,
        [System.ComponentModel.DataAnnotations.Display(Name = "其它")]
        [EnumMember]
        Other,
    }

    [DataContract]
    public enum AlsatorCargoCodes
    {
        /// <summary>
        /// W is 0 and D is 1; the letter is the member name that a bare EnumMember writes.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "包裹")]
        [EnumMember]
        W,

        [System.ComponentModel.DataAnnotations.Display(Name = "文件")]
        [EnumMember]
        D,
    }

    [DataContract]
    public enum AlsatorGoodsCateGorys
    {
        [System.ComponentModel.DataAnnotations.Display(Name = "礼物")]
        [EnumMember]
        G,
        [System.ComponentModel.DataAnnotations.Display(Name = "文件")]
        [EnumMember]
        D,
        [System.ComponentModel.DataAnnotations.Display(Name = "商业样本")]
        [EnumMember]
        S,
        /// <summary>
        /// R still takes its place in the sequence, so G to O run 0 to 4 and O is 4.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "回货品")]
        R,
        [System.ComponentModel.DataAnnotations.Display(Name = "其他")]
        [EnumMember]
        O,
    }

    [DataContract]
    public enum UBIBatteryPickType
    {
        /// <summary>
        /// No is 0 and In 1, so Out continues at 2 and Only at 3; Description carries the English
        /// wording for each.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "无电池",Description = "No Battery")]
        [EnumMember]
        No =0,
        [System.ComponentModel.DataAnnotations.Display(Name = "电池在商品内", Description = "Inside Equipment")]
        [EnumMember]
        In =1 ,
        [System.ComponentModel.DataAnnotations.Display(Name = "电池在商品外", Description = "Packaged with Equipment")]
        [EnumMember]
        Out ,
        [System.ComponentModel.DataAnnotations.Display(Name = "只有电池", Description = "Battery Only")]
        [EnumMember]
        Only,
    }

    [DataContract]
    public enum UBIBatteryType
    {
        /// <summary>
        /// Numbered 0 to 2; Description gives the English battery chemistry text.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "无电池", Description = "No Battery")]
        [EnumMember]
        No,

        [System.ComponentModel.DataAnnotations.Display(Name = "锂电池", Description = "Lithium Ion Polymer")]
        [EnumMember]
        Lithium,

        [System.ComponentModel.DataAnnotations.Display(Name = "离合金电池", Description = "Lithium Ion Alloy")]
        [EnumMember]
        Mix,
    }

    /// <summary>
    /// Carries no attributes, so the values are the implicit positions 0 to 32 in alphabetical
    /// order, e.g. USD is 31; inserting a currency renumbers every later one, and ToString gives
    /// the three-letter code.
    /// </summary>
    public enum UBICurrenciesType
    {
        AUD,
        BGN,
        BRL,
        CAD,
        CHF,
        CNY,
        CZK,
        DKK,
        EUR,
        GBP,
        HKD,
        HRK,
        HUF,
        IDR,
        ILS,
        INR,
        JPY,
        KRW,
        LTL,
        MXN,
        MYR,
        NOK,
        NZD,
        PHP,
        PLN,
        RON,
        RUB,
        SEK,
        SGD,
        THB,
        TRY,
        USD,
        ZAR,
    }

    [DataContract]
    public enum WishPrintLanguage
    {
        /// <summary>
        /// English is 1 and China is 2; no member is 0.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "英语")]
        [EnumMember]
        English=1,

        [System.ComponentModel.DataAnnotations.Display(Name = "到达国语")]
        [EnumMember]
        China,
    }

    [DataContract]
    public enum WishPrintType
    {
        /// <summary>
        /// A4 is 1 and A10, the 10*10 label, is 2.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "A4")]
        [EnumMember]
        A4 =1,

        [System.ComponentModel.DataAnnotations.Display(Name = "10*10")]
        [EnumMember]
        A10,
    }

    /// <summary>
    /// A plain enum numbered 0 to 2 with the same labels and order as EmmisPayWay, so a cast by
    /// value maps monthPay to Monthly and waittingPay to ToPay.
    /// </summary>
    public enum NiumenNPayWays
    {
        [System.ComponentModel.DataAnnotations.Display(Name = "月结")]
        monthPay,

        [System.ComponentModel.DataAnnotations.Display(Name = "现付")]
        nowPay,

        [System.ComponentModel.DataAnnotations.Display(Name = "到付")]
        waittingPay,
    }

    /// <summary>
    /// Same labels and 0 to 2 order as EmmisLanguage, so a cast by value keeps the meaning.
    /// </summary>
    public enum NiumenNLanguages
    {
        [System.ComponentModel.DataAnnotations.Display(Name = "中国大陆")]
        chinaLand,

        [System.ComponentModel.DataAnnotations.Display(Name = "华语")]
        chinese,

        [System.ComponentModel.DataAnnotations.Display(Name = "其它地域")]
        other,
    }

    /// <summary>
    /// Same labels and 0 to 2 order as EmmisItemType, so file, package and bag match File, Parcels
    /// and Waterproof by value.
    /// </summary>
    public enum NiumenItemTypes
    {
        [System.ComponentModel.DataAnnotations.Display(Name = "文件")]
        file,

        [System.ComponentModel.DataAnnotations.Display(Name = "包裹")]
        package,

        [System.ComponentModel.DataAnnotations.Display(Name = "防水袋")]
        bag,
    }

    [DataContract]
    public enum SFCPayCashType
    {
        /// <summary>
        /// DataContract is set here, but neither member carries EnumMember; agree is 0 and disAgree
        /// is 1.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "同意")]
        agree =0,

        [System.ComponentModel.DataAnnotations.Display(Name = "不同意")]
        disAgree,
    }

    [DataContract]
    public enum SzyysPackTypeIds
    {
        /// <summary>
        /// Starts at 1, giving package 1, file 2 and bag 3; cast from EmmisItemType, Parcels 1
        /// lines up with package, but File 0 has no counterpart and Waterproof 2 becomes file.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "包裹")]
        [EnumMember]
        package =1,

        [System.ComponentModel.DataAnnotations.Display(Name = "文件")]
        [EnumMember]
        file,

        [System.ComponentModel.DataAnnotations.Display(Name = "防水袋")]
        [EnumMember]
        bag,
    }

    [DataContract]
    public enum SzyysPaymentTypeIds
    {
        /// <summary>
        /// cash is 1, month 2 and zhaohang 3; 0 is unnamed.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "现金")]
        [EnumMember]
        cash =1,

        [System.ComponentModel.DataAnnotations.Display(Name = "月结")]
        [EnumMember]
        month,

        [System.ComponentModel.DataAnnotations.Display(Name = "招行")]
        [EnumMember]
        zhaohang,
    }

    public enum YanwenLabelType
    {
        /// <summary>
        /// A4 is 1, so A5 is 2, A6 is 3 and A10x10 is 4.
        /// </summary>
        A4 = 1,
        A5,
        A6,
        A10x10,
    }
}
