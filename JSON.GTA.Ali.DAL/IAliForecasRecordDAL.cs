using System.Collections.Generic;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.DAL
{
    /// <summary>
    /// 订单预报记录（包裹改派到其它物流商后的预报结果），存在 AliForecasRecord.db
    /// </summary>
    public interface IAliForecasRecordDAL
    {
        /// <summary>
        /// 删除预报时间早于今天加 day 天（day 为负数）的记录
        /// </summary>
        void TimerDelete(int day);

        IEnumerable<AliForecasRecord> GetList();

        /// <summary>
        /// 新增记录，返回本地自增号
        /// </summary>
        int Save(AliForecasRecord record);

        /// <summary>
        /// 按包裹与店铺更新记录
        /// </summary>
        bool Update(AliForecasRecord record);

        bool Delete(AliForecasRecord record);

        bool Exist(string packetId, int shopId);

        /// <summary>
        /// 包裹的预报记录；没有时为 null
        /// </summary>
        AliForecasRecord GetByPackCode(string packetId, int shopId);
    }
}
