/*
 * Keeps one in-memory list of buyer groups per shop, read from the AliBuyerGroup table of the
 * order database. Inserts, updates and deletes are written through to both the table and that
 * list. CreateInstance looks the shop up in a static dictionary and builds a new instance only on
 * first use. The constructor fills Datas once, so later changes reach Datas only through Save and
 * Delete. Datas always ends with the shared Ungrouped entry, which is not a table row.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.IDAL;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.SQLiteDAL
{
    /// <summary>
    /// 表示买家分组数据访问层接口
    /// </summary>
    public class BuyerGroupDAL : IBuyerGroupDAL
    {
        /// <summary>
        /// Holds the cached instances, keyed by the shop object; entries are never removed.
        /// </summary>
        private static readonly Dictionary<ONLINE_SHOP, IBuyerGroupDAL> _instances = new Dictionary<ONLINE_SHOP, IBuyerGroupDAL>();

        /// <summary>
        /// The constructor is private, so instances come only from CreateInstance. Because it reads
        /// the table, a database failure surfaces from CreateInstance.
        /// </summary>
        private BuyerGroupDAL(ONLINE_SHOP currentShop)
        {
            if (currentShop == null)
                throw new ArgumentNullException("CurrentShop");

            this.CurrentShop = currentShop;
            // Wrapped in an ObservableCollection so that later additions and removals through Save
            // and Delete raise change notifications.
            this.Datas = new ObservableCollection<AliBuyerGroup>(ReadAll());
        }

        public ONLINE_SHOP CurrentShop
        {
            get;
            private set;
        }

        public ObservableCollection<AliBuyerGroup> Datas
        {
            get;
            private set;
        }

        private IList<AliBuyerGroup> ReadAll()
        {
            using (var conn = new SQLiteConnection(this.CurrentShop.OrderConnectionString))
            {
                conn.Open();
                try
                {
                    using (var cmd = new SQLiteCommand("select GroupId,GroupName,GroupDesc from AliBuyerGroup", conn))
                    {
                        using (var reader = cmd.ExecuteReader())
                        {
                            var list = new List<AliBuyerGroup>();
                            while (reader.Read())
                            {
                                var item = new AliBuyerGroup();
                                item.GroupId = reader.GetInt64(0);
                                item.GroupName = reader.GetString(1);
                                // GroupDesc is nullable in the table; a NULL leaves the item's
                                // description unset.
                                if (!reader.IsDBNull(2))
                                    item.GroupDesc = reader.GetString(2);
                                list.Add(item);
                            }
                            // Ungrouped is appended after the table rows, so it is the last entry
                            // of the initial list.
                            list.Add(AliBuyerGroup.Ungrouped);
                            return list;
                        }
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        #region IBuyerGroupDAL 成员

        /// <summary>
        /// A group with a positive id is written over its row, and any other id means a new row
        /// whose generated id is copied back into the object. The object's name and description
        /// change only after the statement succeeds, and then the object is placed into Datas.
        /// </summary>
        public void Save(AliBuyerGroup group, string groupName, string groupDesc)
        {
            if (group == null)
                throw new ArgumentNullException("group");
            if (string.IsNullOrWhiteSpace(groupName))
                throw new ArgumentNullException("groupName");

            using (var conn = new SQLiteConnection(this.CurrentShop.OrderConnectionString))
            {
                conn.Open();
                try
                {
                    using (var cmd = conn.CreateCommand())
                    {
                        cmd.Parameters.Add(new SQLiteParameter("@GroupName", DbType.String, 64) { Value = groupName });
                        var gdParam = new SQLiteParameter("@GroupDesc", DbType.String, 500);
                        // A blank or whitespace description is stored as NULL, while the object
                        // keeps the string as passed.
                        if (string.IsNullOrWhiteSpace(groupDesc))
                            gdParam.Value = DBNull.Value;
                        else
                            gdParam.Value = groupDesc;
                        cmd.Parameters.Add(gdParam);

                        if (group.GroupId > 0L)
                        {
                            cmd.Parameters.Add(new SQLiteParameter("@GroupId", group.GroupId));
                            // replace into inserts a row with this id if none exists and otherwise
                            // overwrites it, so an id the table does not yet hold is accepted.
                            cmd.CommandText = "replace into AliBuyerGroup(GroupId,GroupName,GroupDesc) values (@GroupId,@GroupName,@GroupDesc);";
                            cmd.ExecuteNonQuery();
                        }
                        else
                        {
                            // Both statements run in one command. ExecuteScalar returns the first
                            // value of the select, which is the rowid just assigned on this
                            // connection.
                            cmd.CommandText = "insert into AliBuyerGroup(GroupName,GroupDesc) values (@GroupName,@GroupDesc); select last_insert_rowid() from AliBuyerGroup;";
                            var newId = (long)cmd.ExecuteScalar();
                            group.GroupId = newId;
                        }
                        group.GroupName = groupName;
                        group.GroupDesc = groupDesc;

                        this.Datas.InsertOrReplaceForThread(group);
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Groups with an id of 0 or below are ignored without error. Deletion is refused while any
        /// row in ALI_BUYER_PERSONINFO still points at the group. The check and the delete run on
        /// one connection without a transaction.
        /// </summary>
        public void Delete(AliBuyerGroup group)
        {
            if (group.GroupId > 0L)
            {
                using (var conn = new SQLiteConnection(this.CurrentShop.OrderConnectionString))
                {
                    conn.Open();
                    try
                    {
                        using (var queryCmd = new SQLiteCommand("select count(1) from ALI_BUYER_PERSONINFO where GroupId = " + group.GroupId, conn))
                        {
                            // The thrown message comes from the RSDAL resources, and nothing has
                            // been deleted at this point.
                            if ((long)queryCmd.ExecuteScalar() > 0L)
                                throw new Exception(RSDAL.ThereAreCurrentlyGroupedData_DeleteDataAfterRemove);
                        }

                        using (var deleteCmd = new SQLiteCommand("delete from AliBuyerGroup where GroupId=" + group.GroupId, conn))
                        {
                            deleteCmd.ExecuteNonQuery();
                            // Datas is updated only after the delete statement has run without an
                            // exception.
                            this.Datas.RemoveForThread(item => item.GroupId == group.GroupId);
                        }
                    }
                    finally
                    {
                        conn.Close();
                    }
                }
            }
        }
        #endregion

        #region ICreatable 成员

        /// <summary>
        /// Lookup and creation run inside the callback given to Send on the application's shared
        /// synchronization context, with the shop passed in as c. This is the only place the static
        /// dictionary is read or written. Repeated calls for the same shop return the same
        /// instance.
        /// </summary>
        public static IBuyerGroupDAL CreateInstance(ONLINE_SHOP currentShop)
        {
            return AppContext.asyncOperation.SynchronizationContext.Send(c =>
            {
                IBuyerGroupDAL instance;
                if (!_instances.TryGetValue(c, out instance))
                {
                    instance = new BuyerGroupDAL(c);
                    _instances[c] = instance;
                }
                return instance;
            }, currentShop);
        }
        #endregion
    }
}
