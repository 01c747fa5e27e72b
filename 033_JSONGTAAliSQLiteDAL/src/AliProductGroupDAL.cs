/*
 * Reads and rewrites the shop's product group tree in the AliProductGroup table of the product
 * database. ReadAll loads every row at once and builds root groups (parent id 0) with their direct
 * children. SaveAll replaces the whole table in one transaction, and InsertGroups walks the tree
 * depth first, giving each sibling a 1-based Sort. The parent id 0 written for roots is the value
 * ReadAll filters on, and the Sort written on save is the order ReadAll reads back. CurrentShop
 * must be set before either call, since both take its connection string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.IDAL;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.SQLiteDAL
{
    /// <summary>
    /// 操作阿里巴巴平台产品分组数据库访问层。
    /// </summary>
    public class AliProductGroupDAL : IProductGroupDAL
    {
        #region IProductGroupDAL 成员

        /// <summary>
        /// Supplies the product connection string and has to be assigned before ReadAll or SaveAll
        /// is called.
        /// </summary>
        public ONLINE_SHOP CurrentShop
        {
            get;
            set;
        }

        public IList<AliProductGroup> ReadAll()
        {
            using (var conn = new SQLiteConnection(CurrentShop.ProductConnectionString))
            {
                conn.Open();
                try
                {
                    using (var cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = "select GroupId,GroupName,ParentGroupId from AliProductGroup order by ParentGroupId,Sort";
                        using (var dataSet = new SQLiteDataAdapter(cmd))
                        {
                            var list = new List<AliProductGroup>();
                            var dt = new DataTable();
                            // The whole table is filled into memory once, and the grouping below
                            // uses DataTable.Select filters instead of further queries.
                            dataSet.Fill(dt);

                            const string filter = "ParentGroupId = {0}";
                            // Only rows whose parent id is 0 become top-level entries. Only rows
                            // pointing at one of those roots are attached as children, so the
                            // result has two levels.
                            foreach (var rootRow in dt.Select(string.Format(filter, 0)))
                            {
                                var rootGroupId = (long)rootRow["GroupId"];
                                var rootGroupName = (string)rootRow["GroupName"];
                                var rootChildRows = dt.Select(string.Format(filter, rootGroupId));
                                // A root with no children gets null rather than an empty list.
                                var childList = rootChildRows.Length > 0 ? new List<AliProductGroup>(rootChildRows.Length) : null;
                                foreach (var row in rootChildRows)
                                    childList.Add(new AliProductGroup((long)row["GroupId"], (string)row["GroupName"], null));
                                list.Add(new AliProductGroup(rootGroupId, rootGroupName, childList));
                            }
                            // The result is returned as an array, so the IList the caller receives
                            // is fixed size.
                            return list.ToArray();
                        }
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        
        public bool SaveAll(IList<AliProductGroup> groups)
        {
            using (var conn = new SQLiteConnection(CurrentShop.ProductConnectionString))
            {
                conn.Open();
                using (var trans = conn.BeginTransaction())
                {
                    try
                    {
                        // Every existing row is removed first, so the table ends up holding
                        // exactly the tree passed in.
                        var sqlString = "DELETE FROM ALIPRODUCTGROUP";
                        using (var cmd = new SQLiteCommand(sqlString, conn, trans))
                        {
                            cmd.ExecuteNonQuery();
                        }
                        sqlString = "insert into AliProductGroup(GroupId,GroupName,ParentGroupId,Sort) values (@GroupId,@GroupName,@ParentGroupId,@Sort);";
                        // The recursive insert starts at parent id 0, the marker ReadAll uses for
                        // roots.
                        InsertGroups(groups, 0, trans, sqlString);
                        trans.Commit();
                        return true;
                    }
                    catch
                    {
                        // A failing insert also undoes the delete, which leaves the previous
                        // groups in place, and the exception reaches the caller. True is returned
                        // only after the commit.
                        trans.Rollback();
                        throw;
                    }
                    finally
                    {
                        conn.Close();
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Each group is inserted before its children, and index restarts at 1 for each sibling
        /// list. Example: roots A (children A1, A2) and B give A sort 1 parent 0, then A1 sort 1
        /// and A2 sort 2 with parent A.Id, then B sort 2 parent 0. A null list ends the recursion.
        /// </summary>
        private static void InsertGroups(IEnumerable<AliProductGroup> groups, long parentId, SQLiteTransaction transaction, string sqlString)
        {
            if (null != groups)
            {
                var index = 1;
                foreach (var group in groups)
                {
                    // Each row gets a fresh command bound to the caller's transaction and its
                    // connection, so every insert belongs to the same commit or rollback.
                    using (var cmd = new SQLiteCommand(sqlString, transaction.Connection, transaction))
                    {
                        cmd.Parameters.AddRange(GenInsertParameters(group, parentId, index));
                        cmd.ExecuteNonQuery();
                        index++;
                    }
                    InsertGroups(group.ChildGroups, group.Id, transaction, sqlString);
                }
            }
        }

        private static SQLiteParameter[] GenInsertParameters(AliProductGroup group, long parentId, int sort)
        {
            // The parameter names match the placeholders in the insert text passed down from
            // SaveAll.
            var parameters = new SQLiteParameter[]{
                new SQLiteParameter("@GroupId", DbType.Int64),
                new SQLiteParameter("@GroupName", DbType.String, 255),
                new SQLiteParameter("@ParentGroupId", DbType.Int64),
                new SQLiteParameter("@Sort", DbType.Int64)
            };
            parameters[0].Value = group.Id;
            parameters[1].Value = group.Name;
            parameters[2].Value = parentId;
            parameters[3].Value = sort;
            return parameters;
        }
    }
}
