namespace JSON.GTA.Ali
{
    /// <summary>
    /// 订单页功能的使用记录（FunctionRecord 按枚举的类型名与值记）
    /// </summary>
    public enum Track_CODE
    {
        /// <summary>
        /// 收货单录入
        /// </summary>
        Order_Receipt_Record = 1,
    }
}
