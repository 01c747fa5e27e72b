/*
 * Contract for marks: load, save and delete them, link a local id to an online id, and fetch those
 * id links as a dictionary.
 */
namespace JSON.GTA.DAL
{
    using JSON.GTA.Entity;
    using System.Collections.Generic;

    public interface IMarkDAL : JSON.GTA.IDAL.IMarkDAL
    {
        Mark[] LoadItems();
        bool Save(Mark item);
        bool Delete(Mark item);
        bool UpdateMark(int LocalId, int OnlineId);
        Dictionary<int, int> GetAllMarkRelate();
    }
}
