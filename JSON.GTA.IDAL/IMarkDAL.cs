/*
 * Loads the stored marks as an array.
 */
using JSON.GTA.Entity;

namespace JSON.GTA.IDAL
{
    /// <summary>
    /// 标记
    /// </summary>
    public interface IMarkDAL
    {
        Mark[] LoadItems();
    }
}
