/*
 * Keeps each shop's buyer groups in that shop's order database and mirrors them in an observable
 * list. CreateInstance caches one object per ShopId, and its constructor loads the table once into
 * Datas. Save and Delete write to the database under the database lock before they touch Datas, so
 * the list changes only after a successful write. The Ungrouped entry is appended to the list
 * rather than read from the table.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.DAL
{
    /// <summary>
    /// 买家分组，存于店铺订单库的 AliBuyerGroup 表（033 的 order.txt）。
    /// </summary>
    public interface IBuyerGroupDAL
    {
        /// <summary>店铺的分组，末尾是“未分组”</summary>
        ObservableCollection<AliBuyerGroup> Datas { get; }

        /// <summary>GroupId 大于 0 时替换，否则新增并写回新的 GroupId</summary>
        void Save(AliBuyerGroup group, string groupName, string groupDesc);

        /// <summary>还有买家在组里时拒绝删除</summary>
        void Delete(AliBuyerGroup group);
    }

    public class BuyerGroupDAL : IBuyerGroupDAL
    {
        /// <summary>
        /// Keyed by ShopId and never cleared, so a later call with another OnlineShop object for
        /// the same ShopId gets the first instance, its _shop and its list.
        /// </summary>
        private static readonly Dictionary<int, IBuyerGroupDAL> _instances = new Dictionary<int, IBuyerGroupDAL>();

        private readonly OnlineShop _shop;

        private BuyerGroupDAL(OnlineShop shop)
        {
            _shop = shop;
            // Loaded only here, so after this only Save and Delete change Datas.
            Datas = new ObservableCollection<AliBuyerGroup>(ReadAll());
        }

        /// <summary>每个店铺一个实例</summary>
        public static IBuyerGroupDAL CreateInstance(OnlineShop shop)
        {
            if (shop == null)
                throw new ArgumentNullException("shop");
            lock (_instances)
            {
                IBuyerGroupDAL instance;
                if (!_instances.TryGetValue(shop.ShopId, out instance))
                {
                    instance = new BuyerGroupDAL(shop);
                    _instances[shop.ShopId] = instance;
                }
                return instance;
            }
        }

        public ObservableCollection<AliBuyerGroup> Datas { get; private set; }

        private SQLiteConnection Open()
        {
            return Db.Open(_shop.OrderConnectionString, Db.OrderScript);
        }

        private IList<AliBuyerGroup> ReadAll()
        {
            var list = new List<AliBuyerGroup>();
            using (var connection = Open())
            using (var command = new SQLiteCommand("select GroupId, GroupName, GroupDesc, CountryCodes, IsAutoGroup from AliBuyerGroup", connection))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // CountryCodes holds codes joined by commas, so "US,RU" becomes ["US","RU"].
                    // Null or empty text becomes an empty list, and a NULL IsAutoGroup reads as
                    // false.
                    string codes = reader["CountryCodes"] as string;
                    list.Add(new AliBuyerGroup
                    {
                        GroupId = Convert.ToInt64(reader["GroupId"]),
                        GroupName = reader["GroupName"] as string,
                        GroupDesc = reader["GroupDesc"] as string,
                        ContainCountryCodes = string.IsNullOrEmpty(codes) ? new List<string>() : codes.Split(',').ToList(),
                        IsAutoGroup = !(reader["IsAutoGroup"] is DBNull) && Convert.ToBoolean(reader["IsAutoGroup"])
                    });
                }
            }
            list.Add(AliBuyerGroup.Ungrouped);
            return list;
        }

        public void Save(AliBuyerGroup group, string groupName, string groupDesc)
        {
            if (group == null)
                throw new ArgumentNullException("group");
            // Both checks run before the lock and the write, so a rejected call leaves the
            // database and the list untouched.
            if (string.IsNullOrWhiteSpace(groupName))
                throw new ArgumentNullException("groupName");
            lock (Db.GetLock(_shop.OrderConnectionString))
            using (var connection = Open())
            using (var command = connection.CreateCommand())
            {
                command.Parameters.AddWithValue("@GroupName", groupName);
                // A blank description is stored as NULL, but the object still receives groupDesc
                // as passed.
                command.Parameters.AddWithValue("@GroupDesc", string.IsNullOrWhiteSpace(groupDesc) ? null : groupDesc);
                // Written in the comma form that ReadAll splits. A null list is stored as NULL and
                // an empty list as empty text, and both read back as an empty list.
                command.Parameters.AddWithValue("@CountryCodes", group.ContainCountryCodes == null ? null : string.Join(",", group.ContainCountryCodes));
                command.Parameters.AddWithValue("@IsAutoGroup", group.IsAutoGroup);
                if (group.GroupId > 0L)
                {
                    command.Parameters.AddWithValue("@GroupId", group.GroupId);
                    // REPLACE removes any row that conflicts on a unique key and then inserts this
                    // one with all five values.
                    command.CommandText = "replace into AliBuyerGroup (GroupId, GroupName, GroupDesc, CountryCodes, IsAutoGroup) values (@GroupId, @GroupName, @GroupDesc, @CountryCodes, @IsAutoGroup)";
                    command.ExecuteNonQuery();
                }
                else
                {
                    // The insert and last_insert_rowid run as one batch on the same connection, so
                    // the scalar is the id just assigned, and it is written back into
                    // group.GroupId.
                    command.CommandText = "insert into AliBuyerGroup (GroupName, GroupDesc, CountryCodes, IsAutoGroup) values (@GroupName, @GroupDesc, @CountryCodes, @IsAutoGroup); select last_insert_rowid();";
                    group.GroupId = Convert.ToInt64(command.ExecuteScalar());
                }
            }
            // Reached only after the database write succeeded, so an exception above leaves the
            // object's name and description and Datas unchanged.
            group.GroupName = groupName;
            group.GroupDesc = groupDesc;
            // The comparer matches list entries by GroupId.
            Datas.InsertOrReplaceForThread(group, (a, b) => a.GroupId == b.GroupId);
        }

        public void Delete(AliBuyerGroup group)
        {
            // Null groups and unsaved ones (GroupId zero or less) are ignored without an error.
            if (group == null || group.GroupId <= 0L)
                return;
            lock (Db.GetLock(_shop.OrderConnectionString))
            using (var connection = Open())
            {
                // The buyer count and the delete share one connection and this database's lock, so
                // no other writer that takes the same lock runs between them.
                using (var query = new SQLiteCommand("select count(1) from ALI_BUYER_PERSONINFO where GroupId = @GroupId", connection))
                {
                    query.Parameters.AddWithValue("@GroupId", group.GroupId);
                    if (Convert.ToInt64(query.ExecuteScalar()) > 0L)
                        throw new Exception("当前分组下还有买家，请先移出后再删除");
                }
                using (var delete = new SQLiteCommand("delete from AliBuyerGroup where GroupId = @GroupId", connection))
                {
                    delete.Parameters.AddWithValue("@GroupId", group.GroupId);
                    delete.ExecuteNonQuery();
                }
            }
            // The entry is looked up by GroupId because the argument may be a different object
            // from the one held in Datas.
            var existing = Datas.FirstOrDefault(g => g.GroupId == group.GroupId);
            if (existing != null)
                Datas.RemoveForThread(existing);
        }
    }
}
