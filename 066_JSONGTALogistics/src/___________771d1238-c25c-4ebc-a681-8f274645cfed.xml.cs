/*
 * Defines carrier option enums for package kind, forecast status, units, currencies, label
 * printing and waybill numbering. None of them carries DataContract or EnumMember, so serializers
 * see the plain member names or numbers, and each Display Name holds the Chinese label shown to
 * users. Every value is set explicitly, so reordering members does not change stored numbers.
 * default(T) is the member valued 0, so an unset SystemStatusEnum means NotSubmit and an unset
 * NeedReturnTrackingNo means Y, while PayMethod and SFHLLabelType have no member at 0.
 */
using System.Xml.Serialization;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 包裹类型
    /// </summary>
    public enum PackageTypeEnum
    {
        /// <summary>
        /// 物品
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "物品")]
        P = 0,

        /// <summary>
        /// 文件
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "文件")]
        F = 1
    }

    /// <summary>
    /// 系统状态
    /// </summary>
    public enum SystemStatusEnum
    {
        /// <summary>
        /// 提交预报
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "提交预报")]
        Submit = 1,

        /// <summary>
        /// 不提交
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "不提交")]
        NotSubmit = 0
    }

    /// <summary>
    /// 是否需要
    /// </summary>
    public enum NeedReturnTrackingNo
    {
        /// <summary>
        /// 需要
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "需要")]
        Y = 0,

        /// <summary>
        /// 不需要
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "不需要")]
        N = 1
    }
    
    /// <summary>
    /// 付款方式
    /// </summary>
    public enum PayMethod
    {
        /// <summary>
        /// 寄方付
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "寄方付")]
        Send = 1,
    }

    /// <summary>
    /// 商品单位
    /// </summary>
    public enum SFUnitCode
    {
        /// <summary>
        /// Units run 0 to 7 with the same names and order as SFHLUnitCode, so a cast through int
        /// maps MTR to MTR and BOX to BOX; the two lists stay aligned only if both are changed
        /// together.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "米")]
        MTR =0,

        [System.ComponentModel.DataAnnotations.Display(Name = "打")]
        DZN =1,

        [System.ComponentModel.DataAnnotations.Display(Name = "公斤")]
        KG =2,

        [System.ComponentModel.DataAnnotations.Display(Name = "件")]
        PCE =3,

        [System.ComponentModel.DataAnnotations.Display(Name = "套")]
        SET =4,

        [System.ComponentModel.DataAnnotations.Display(Name = "双")]
        PR =5,

        [System.ComponentModel.DataAnnotations.Display(Name = "单个")]
        EA =6,

        [System.ComponentModel.DataAnnotations.Display(Name = "箱")]
        BOX =7,
    }

    /// <summary>
    /// 计费货币
    /// </summary>
    public enum SFCurrencyCode
    {
        /// <summary>
        /// Currencies are numbered 0 to 14 with no gaps; CNY is 0 and therefore the default, and
        /// ToString gives the code name, e.g. 2 gives USD.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "人民币")]
        CNY =0,

        [System.ComponentModel.DataAnnotations.Display(Name = "港币")]
        HKD =1,

        [System.ComponentModel.DataAnnotations.Display(Name = "美元")]
        USD =2,

        [System.ComponentModel.DataAnnotations.Display(Name = "新台币")]
        NTD =3,

        [System.ComponentModel.DataAnnotations.Display(Name = "卢布")]
        RUB =4,

        [System.ComponentModel.DataAnnotations.Display(Name = "欧元")]
        EUR =5,

        [System.ComponentModel.DataAnnotations.Display(Name = "澳门元")]
        MOP =6,
        
        [System.ComponentModel.DataAnnotations.Display(Name = "新元")]
        SGD =7,

        [System.ComponentModel.DataAnnotations.Display(Name = "日元")]
        JPY =8,

        [System.ComponentModel.DataAnnotations.Display(Name = "韩元")]
        KRW =9,

        [System.ComponentModel.DataAnnotations.Display(Name = "马币")]
        MYR =10,

        [System.ComponentModel.DataAnnotations.Display(Name = "越南盾")]
        VND =11,

        [System.ComponentModel.DataAnnotations.Display(Name = "泰铢")]
        THB =12,

        [System.ComponentModel.DataAnnotations.Display(Name = "澳大利亚元")]
        AUD =13,

        /// <summary>
        /// MNT is the highest value, 14; casting an int above that produces an unnamed
        /// SFCurrencyCode without error, and Enum.IsDefined returns false for it.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "图格里克")]
        MNT =14,
    }

    /// <summary>
    /// 是否使用电子运单
    /// </summary>
    public enum SFHLElectricityType
    {
        /// <summary>
        /// 否
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "否")]
        N =0,

        /// <summary>
        /// 是
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "是")]
        Y = 1
    }

    /// <summary>
    /// 面单打印方式
    /// </summary>
    public enum SFHLLabelSize
    {
        /// <summary>
        /// A4纸打印
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "a4")]
        a4 = 0,

        /// <summary>
        /// 快递纸打印
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "label")]
        label =1
    }

    /// <summary>
    /// 打印类型
    /// </summary>
    public enum SFHLLabelType
    {
        /// <summary>
        /// Print types start at 1, so default(SFHLLabelType) is 0 and matches none of them; per the
        /// labels, Normal prints no packing list and the Special values add the short and/or full
        /// packing list.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "标准打印没有配货单")]
        Normal =1,

        [System.ComponentModel.DataAnnotations.Display(Name = "包含简版、整版配货单")]
        Special1 =2,

        [System.ComponentModel.DataAnnotations.Display(Name = "简版配货单有配货名称*数量信息")]
        Special2 =3,

        [System.ComponentModel.DataAnnotations.Display(Name = "整版配货单")]
        Special3 =4,
    }

    /// <summary>
    /// 要求返回
    /// </summary>
    public enum SFHLReturnType
    {
        /// <summary>
        /// 否
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "否")]
        N =0,

        /// <summary>
        /// 是
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "是")]
        Y =1
    }

    /// <summary>
    /// 商品单位
    /// </summary>
    public enum SFHLUnitCode
    {
        /// <summary>
        /// Same names and values as SFUnitCode, but as a separate type a conversion between them
        /// needs an explicit cast.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "米")]
        MTR = 0,

        [System.ComponentModel.DataAnnotations.Display(Name = "打")]
        DZN = 1,

        [System.ComponentModel.DataAnnotations.Display(Name = "公斤")]
        KG = 2,

        [System.ComponentModel.DataAnnotations.Display(Name = "件")]
        PCE = 3,

        [System.ComponentModel.DataAnnotations.Display(Name = "套")]
        SET = 4,

        [System.ComponentModel.DataAnnotations.Display(Name = "双")]
        PR = 5,

        [System.ComponentModel.DataAnnotations.Display(Name = "单个")]
        EA = 6,

        [System.ComponentModel.DataAnnotations.Display(Name = "箱")]
        BOX = 7,
    }

    /// <summary>
    /// 运单号类型
    /// </summary>
    public enum SFNumberType
    {
        /// <summary>
        /// SFexpress is 0 and the default, filling the waybill number from the carrier's own
        /// number; Agency is 1 and fills it from the agent's number, as the labels state.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "以顺丰单号填充运单号")]
        SFexpress = 0,

        [System.ComponentModel.DataAnnotations.Display(Name = "以代理单号填充运单号")]
        Agency = 1,
    }
}
