using System.Collections.Generic;
using JSON.GTA.Entity;
using System;
using Newtonsoft.Json;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 交接清单内容
    /// </summary>
    public class CaiNiaoHandoverContent
    {
        /// <summary>
        /// 交接清单状态
        /// </summary>
        public CaiNiaoHandoverBigPackState Status { get; set; }
        /// <summary>
        /// 预估重量
        /// </summary>
        public string EstimateWeight { get; set; }
        /// <summary>
        /// 实际重量
        /// </summary>
        public string ActualWeight { get; set; }
        /// <summary>
        /// 重量单位
        /// </summary>
        public string WeightUnit { get; set; }
        /// <summary>
        /// 预估费用
        /// </summary>
        public string EstimateFee { get; set; }
        /// <summary>
        /// 实际费用
        /// </summary>
        public string ActualFee { get; set; }
        /// <summary>
        /// 费用币种
        /// </summary>
        public string FeeCurrency { get; set; }
        /// <summary>
        /// 费用单位
        /// </summary>
        public string FeeUnit { get; set; }
        /// <summary>
        /// 交接清单跟踪号
        /// </summary>
        public string TrackingNumber { get; set; }
        /// <summary>
        /// 交接清单编码
        /// </summary>
        public string OrderCode { get; set; }
        /// <summary>
        /// 单件信息
        /// </summary>
        public List<CaiNiaoHandoverSmallPack> SamllPacks { get; set; }
        /// <summary>
        /// 小包明细
        /// </summary>
        public List<CaiNiaoHandoverSlaveBigbag> SlaveBigbags{ get; set; }
    }

    /// <summary>
    /// 小包明细
    /// </summary>
    public class CaiNiaoHandoverSlaveBigbag
    {
        /// <summary>
        /// 小包编码
        /// </summary>
        public string order_code { get; set; }
        /// <summary>
        /// 小包生成时间
        /// </summary>
        public string gmt_create { get; set; }
        /// <summary>
        /// 操作备注信息
        /// </summary>
        public string op_remark { get; set; }
        /// <summary>
        /// 在大包中的小包标识ID
        /// </summary>
        public long order_content_id { get; set; }
        /// <summary>
        /// 小包最新轨迹
        /// </summary>
        public string status_name { get; set; }
        /// <summary>
        /// 小包物流单号
        /// </summary>
        public string tracking_number { get; set; }
        /// <summary>
        /// 小包状态
        /// </summary>
        public string status { get; set; }
    }

    /// <summary>
    /// 交接清单信息
    /// </summary>
    public class CaiNiaoHandoverData
    {
        /// <summary>
        /// 菜鸟交接清单Id
        /// </summary>
        public long HandoverOrderId { get; set; }
        /// <summary>
        /// 交接清单编码
        /// </summary>
        public string HandoverContentCode { get; set; }
        /// <summary>
        /// 交接清单ID
        /// </summary>
        public long HandoverContentId { get; set; }
    }


    /// <summary>
    /// 单件信息
    /// </summary>
    public class CaiNiaoHandoverSmallPack
    {
        /// <summary>
        /// 小包状态
        /// </summary>
        public CaiNiaoHandoverSmallPackState Status { get; set; }
        /// <summary>
        /// 异常编码,未投带原因码
        /// </summary>
        public string ExceptionCode { get; set; }
        /// <summary>
        /// 单件编码(YT简易号)
        /// </summary>
        public string OrderCode { get; set; }
    }

    /// <summary>
    /// 提交交接
    /// </summary>
    public class CaiNiaoHandoverSubmit
    {
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 实际重量
        /// </summary>
        public Double? Weight { get; set; }
        /// <summary>
        /// 菜鸟交接清单ID (清单号 id查菜鸟库)
        /// </summary>
        public long? HandoverOrderId { get; set; }
        /// <summary>
        /// 重量单位
        /// </summary>
        public string WeightUnit { get; set; }
        /// <summary>
        /// 交接类型,默认固定写死
        /// </summary>
        public CaiNiaoHandoverType type { get; set; }
        /// <summary>
        /// 物流单号码列表
        /// </summary>
        public string[] OrderCodeList { get; set; }
        /// <summary>
        /// 语言参数,默认中文
        /// </summary>
        public string Locale { get; set; }
        /// <summary>
        /// 退件地址
        /// </summary>
        public MsPackageOnlineLogistics.Address ReturnInfo { get; set; }
        /// <summary>
        /// 上门揽件地址
        /// </summary>
        public MsPackageOnlineLogistics.Address PickupInfo { get; set; }

    }
}
