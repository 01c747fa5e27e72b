/*
 * Builds a logistics data object on the database named by the caller's connection string.
 */
namespace JSON.GTA.Ali.DAL
{
    public partial class DALFactory
    {
        /// <summary>
        /// 本地物流方式，存于给定的公共库。
        /// </summary>
        public ILogisticsDAL CreateLogisticsDAL(string connectionString)
        {
            return new LogisticsDAL(connectionString);
        }
    }
}
