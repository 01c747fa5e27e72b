namespace JSON.GTA.Entity.Warehouse
{
    /// <summary>
    /// 包裹可选的一条物流渠道（优选渠道列表的一项，随包裹以 JSON 保存）
    /// </summary>
    public class LogisticsChannels
    {
        public string PackageId { get; set; }
    }
}
