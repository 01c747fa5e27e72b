namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 订单页自动加上的系统标签（程序标签表中的 SeqId，与 MSOrderBLL 自动打标时所用的相同）
    /// </summary>
    internal enum EnumMark
    {
        /// <summary>无地址门牌号</summary>
        AutoAddressMark = 95,
        /// <summary>邮编异常</summary>
        ZipAbnormal = 96,
        /// <summary>地址不规范（俄罗斯收货人姓名）</summary>
        YulouseAbnormalAddress = 97,
        /// <summary>可合并订单</summary>
        AutoMerge = 98,
        /// <summary>已收货</summary>
        Received = 167241,
    }

    /// <summary>
    /// 发货出库时用的系统标签（程序标签表中的 SeqId）：出库（同步物流到库存）成功或失败
    /// </summary>
    internal enum MarkEnum
    {
        /// <summary>同步物流成功</summary>
        AsyncWuliuSuccess = 99,
        /// <summary>同步物流失败</summary>
        AsyncWuliuFailed = 100,
    }
}
