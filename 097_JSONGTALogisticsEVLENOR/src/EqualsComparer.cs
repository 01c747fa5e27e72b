namespace JSON.GTA.Logistics.EVLENOR
{
    /// <summary>
    /// 判断两项是否相同
    /// </summary>
    public delegate bool EqualsComparer<T>(T x, T y);
}
