namespace JSON.GTA.IDAL
{
    /// <summary>
    /// 本地配置（LocalConfiguration）
    /// </summary>
    public interface ILocalConfigurationDAL
    {
    }
}
