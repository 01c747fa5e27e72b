/*
 * Keeps one process-wide cached list of sender addresses in step with the data layer. The list is
 * read once, when the single instance is first built. Delete and EnsureAddresser call the data
 * layer first and change the observable list only after it reports success, so the bound
 * collection mirrors what was stored. Lookups such as the shop default address read only the
 * cache.
 */
using JSON.GTA.DAL;
using JSON.GTA.Entity;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace JSON.GTA.BLL
{
    public class AddresserBLL
    {
        private IAddresserDAL addlDAL;
        private static AddresserBLL instance;
        /// <summary>
        /// 发货地址
        /// </summary>
        public ObservableCollection<Addresser> Addressers { get; private set; }
        /// <summary>
        /// Runs only on the first EnsureInstance call, and nothing in this class reloads the list
        /// afterwards.
        /// </summary>
        private AddresserBLL()
        {
            addlDAL = JSON.GTA.DAL.DALFactory.EnsureInstance().CreateAddresserDAL();
            Addressers = addlDAL.GetAddresserList();
        }
        public static AddresserBLL EnsureInstance()
        {
            // Lazy creation, so the first caller pays for the database read.
            if (instance == null)
            {
                instance = new AddresserBLL();
            }
            return instance;
        }
        /// <summary>
        /// 删除发货地址
        /// </summary>
        /// <param name="address"></param>
        public void Delete(Addresser address)
        {
            if (address != null)
            {
                // The cached list changes only when the data layer confirms the delete; a null
                // address does nothing.
                if (addlDAL.Delete(address.ID))
                {
                    Addressers.Remove(address);
                }
            }
        }

        public void EnsureAddresser(Addresser addresser)
        {
            if (addlDAL.EnsureAddresser(addresser))
            {
                // Replacing at the found index keeps an edited address in its place, so ID 7 at
                // index 2 stays at index 2; an unknown ID is appended at the end.
                var oldIndex = Addressers.IndexOf(item => item.ID == addresser.ID );
                if (oldIndex != -1)
                {
                    Addressers.RemoveAt(oldIndex);
                    Addressers.Insert(oldIndex, addresser);
                }
                else
                {
                    Addressers.Add(addresser);
                }
            }
            else
            {
                // A false result from the data layer becomes an exception, and the list is left
                // unchanged.
                throw new Exception("修改地址失败，请重试");
            }
        }

        public Addresser GetShopDefaultAddress(OnlineShop currentShop)
        {
            if (currentShop.DefaultFromAddress.HasValue)
            {
                // Gives null when the shop has no default ID or that ID is not in the cached list.
                var add = Addressers.FirstOrDefault(a => a.ID == currentShop.DefaultFromAddress.Value);
                if (add != null)
                {
                    return add;
                }
            }
            return null;
        }


    }
}
