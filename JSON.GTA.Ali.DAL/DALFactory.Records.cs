/*
 * Builds the forecast-record data object, always bound to DatabaseInfo's AliForecasRecordDB
 * connection string.
 */
namespace JSON.GTA.Ali.DAL
{
    public partial class DALFactory
    {
        /// <summary>
        /// 订单预报记录（AliForecasRecord.db）
        /// </summary>
        public IAliForecasRecordDAL CreateForecasRecordDAL()
        {
            return new AliForecasRecordDAL(JSON.GTA.Entity.DatabaseInfo.AliForecasRecordDB.ConnectionString);
        }
    }
}
