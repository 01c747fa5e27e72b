namespace JSON.GTA.Magento.IDAL
{
    /// <summary>
    /// 数据库（DALFactory.CreateDBDAL 创建的类型）
    /// </summary>
    public interface IDB
    {
    }
}
