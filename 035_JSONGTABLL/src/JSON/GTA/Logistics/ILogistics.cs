namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 第三方物流插件（由 ThirdPartLogisticsBLL 从 Logistics 目录以 MEF 载入，按名称查找）
    /// </summary>
    public interface ILogistics
    {
        string LogisticsName { get; }
    }
}
