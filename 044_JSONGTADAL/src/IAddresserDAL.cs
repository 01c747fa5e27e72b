/*
 * Contract for storing addressers: add one, delete by id, ensure one exists, and list them in a
 * bindable collection.
 */
namespace JSON.GTA.DAL
{
    using JSON.GTA.Entity;
    using System.Collections.ObjectModel;

    /// <summary>
    /// Extends the interface of the same name in JSON.GTA.IDAL, so implementers must also supply
    /// that interface's members.
    /// </summary>
    public interface IAddresserDAL : JSON.GTA.IDAL.IAddresserDAL
    {
        bool Add(Addresser addresser);

        bool Delete(int id);
        bool EnsureAddresser(Addresser addresser);
        ObservableCollection<Addresser> GetAddresserList();
    }
}
