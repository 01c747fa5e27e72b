/*
 * Exposes the buyer group collection from the DAL factory's group DAL as a static property.
 */
using JSON.GTA.Ali.Entity;
using System.Collections.ObjectModel;
using JSON.GTA.Ali.DAL;

namespace JSON.GTA.Ali.BLL
{
    public class GroupsBLL
    {
        public static ObservableCollection<AliBuyerGroup> Groups
        {
            get
            {
                return DALFactory.EnsureInstance.CreateBuyerGroupDAL.Datas;
            }
        }

    }
}
