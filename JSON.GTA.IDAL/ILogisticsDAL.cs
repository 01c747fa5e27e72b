/*
 * Reads the locally stored logistics tracking numbers as a list.
 */
using System.Collections.Generic;
using JSON.GTA.Entity;

namespace JSON.GTA.IDAL
{
    /// <summary>
    /// 本地物流单号（Logistics.db）
    /// </summary>
    public interface ILogisticsDAL
    {
        List<LogisticsNumber> QueryNumberList();
    }
}
