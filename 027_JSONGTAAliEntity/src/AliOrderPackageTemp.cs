using System;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 订单信息
    /// </summary>
    [Serializable]
    public class AliOrderPackageTemp
    {
        /// <summary>
        /// 订单包信息
        /// </summary>
        public long PackageId { get; set; }
        /// <summary>
        /// 物流单列表信息
        /// </summary>
        public string PackageCode { get; set; }
        /// <summary>
        /// [物流服务名称],pre_1物流服务名称
        /// </summary>
        public string LogisticsDisplayName { get; set; }
        /// <summary>
        /// 物流简要信息
        /// </summary>
        public string LoigsitcsServerName { get; set; }
        /// <summary>
        /// 卖家发货时间，参考OpenAPI，格式为"yyyyMMddHHmmss000+0800"
        /// </summary>
        public DateTime? GoodssendTime { get; set; }
        /// <summary>
        /// Carrier tracking number for this package. It is a string, so leading zeros and letters
        /// are kept as given.
        /// </summary>
        public string TrackingNumber { get; set; }
        /// <summary>
        /// 物流官网
        /// </summary>
        public string TrackingWebSite { get; set; }
        /// <summary>
        /// ****物流签收状态 默认为空 ReceiveStatus是物流包签收状态 接口无法获取
        /// </summary>
        public string ReceiveStatus { get; set; }
        /// <summary>
        /// 留言备注
        /// </summary>
        public string Memo { get; set; }
        /// <summary>
        /// 物流公司服务商
        /// </summary>
        public string ThirdpartyLogistics { get; set; }
        /// <summary>
        /// 出单错误信息
        /// </summary>
        public string ErrorMessage { get; set; }
        /// <summary>
        /// 出单成功订单列表  成功订单存储 JSON格式
        /// </summary>
        public string SubmitSuccessOrders { get; set; }
        /// <summary>
        /// 是否出单
        /// </summary>
        public Boolean Issubmit { get; set; }
        /// <summary>
        /// 打印次数
        /// </summary>
        public int DeliveryCount { get; set; }
        /// <summary>
        /// 包裹重量
        /// </summary>
        public Double? Weight { get; set; }
        /// <summary>
        /// 包裹运费
        /// </summary>
        public Double? Freight { get; set; }
        /// <summary>
        /// 申报价值
        /// </summary>
        public double DeclareValue { get; set; }
        /// <summary>
        /// 邮储账号ID
        /// </summary>
        public string PostAccountId { get; set; }
        /// <summary>
        /// 发件公司
        /// </summary>
        public string PostAccountName { get; set; }
        /// <summary>
        /// 发件地址
        /// </summary>
        public string PostAccountAddress { get; set; }
        /// <summary>
        /// 退件邮局
        /// </summary>
        public string ReturnPostOffice { get; set; }
        /// <summary>
        /// 包裹签收时间
        /// </summary>
        public DateTime? GmtReceived { get; set; }
        /// <summary>
        /// 错误信息
        /// </summary>
        public string DRPError { get; set; }
        /// <summary>
        /// 物流公司
        /// </summary>
        public int LogisticsCompany { get; set; }
        /// <summary>
        /// 物流渠道
        /// </summary>
        public string LogisticsChannel { get; set; }
        /// <summary>
        /// 物流渠道ID
        /// </summary>
        public string PreferredChannel { get; set; }
        /// <summary>
        /// 预估运费
        /// </summary>
        public double EstimateFreight { get; set; }
        /// <summary>
        /// 国内物流单号
        /// </summary>
        public string DomesticTrackingNo { get; set; }
        /// <summary>
        /// 国内物流公司Id
        /// </summary>
        public long DomesticLogisticsCompanyId { get; set; }
        /// <summary>
        /// 国内物流公司
        /// </summary>
        public string DomesticLogisticsCompany { get; set; }
        /// <summary>
        /// 申请退款为0 取消退款为1
        /// </summary>
        public int IsRefund { get; set; }
        /// <summary>
        /// 第三方揽件
        /// </summary>
        public Boolean IsPickup { get; set; }
        /// <summary>
        /// 是否含电商 默认为False
        /// </summary>
        public Boolean IsContainsBattery { get; set; }
        /// <summary>
        /// 是否含磁性
        /// </summary>
        public Boolean IsAneroidMarkup { get; set; }
        /// <summary>
        /// 是否易碎
        /// </summary>
        public Boolean IsBreakable { get; set; }
        /// <summary>
        /// 是否含特殊商品 该属性不能修改  不调用接口 只能设置ToolTip 为True IsContainsBattery or IsAneroidMarkup or 产品类别 为22
        /// </summary>
        public bool ContainsSpecialGoods { get; set; }
        /// <summary>
        /// 是否纯电池  请看接口API
        /// </summary>
        public bool IsOnlyBattery { get; set; }
        /// <summary>
        /// 发件人地址ID
        /// </summary>
        public long SenderAddress { get; set; }
        /// <summary>
        /// 揽件地址ID
        /// </summary>
        public long PickUpAddress { get; set; }
        /// <summary>
        /// 退件地址ID
        /// </summary>
        public long RefundAddress { get; set; }
        /// <summary>
        /// 物流客户
        /// </summary>
        public long LogisticsClientAccountId { get; set; }
        /// <summary>
        /// 商品信息
        /// </summary>
        public AliOrderPackageProductTemp[] PacketOrderProduct { get; set; }
    }
}
