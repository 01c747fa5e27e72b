namespace JSON.GTA.Entity
{
    /// <summary>
    /// 提交线上物流的包裹类型（订单标记决定：268362 无忧快递类、268363 无忧标准定制）
    /// </summary>
    public enum OrderMarkType
    {
        Normal = 0,
        国际小包 = Normal,
        Wtkl = 1,
        Wtdz = 2,
    }
}
