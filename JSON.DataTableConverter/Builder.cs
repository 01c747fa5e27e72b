/*
 * Turns typed object collections into a DataSet. Each BuilderItem<T> carries its element type and
 * its objects. Create makes one DataTable per item through CreateTable, and only afterwards wires
 * the DataRelations, since a relation may name a parent table that comes from a later item. Table
 * names come from GetTableName, and columns come from the instance fields and properties marked
 * with DataColumnAttribute. Rows are filled by reading those same members by reflection in column
 * order, with nullable types unwrapped and enums stored as strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace JSON.DataTableConverter
{
    /// <summary>
    /// The objects of one table.
    /// </summary>
    public interface IBuilderItem
    {
        Type ItemType { get; }

        IEnumerable Items { get; }
    }

    /// <summary>
    /// Wraps a typed sequence so that Builder can read its element type even when the sequence is
    /// empty.
    /// </summary>
    public class BuilderItem<T> : IBuilderItem
    {
        /// <summary>
        /// Enumerated when CreateTable fills the rows, so a lazy query runs at that point.
        /// </summary>
        private readonly IEnumerable<T> _items;

        public BuilderItem(IEnumerable<T> items)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }
            _items = items;
        }

        /// <summary>
        /// This is typeof(T), not the runtime type of the elements, so members that only a derived
        /// type declares never become columns.
        /// </summary>
        public Type ItemType
        {
            get { return typeof(T); }
        }

        public IEnumerable Items
        {
            get { return _items; }
        }
    }

    /// <summary>
    /// Builds a DataSet with one table per item: a column for each [DataColumn] member, in the
    /// order the class declares them, a row for each object, then the [DataRelation]s between the
    /// tables.
    /// </summary>
    public static class Builder
    {
        /// <summary>
        /// Covers public and non-public instance members, so private fields with
        /// DataColumnAttribute also become columns, while static members are ignored.
        /// </summary>
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static DataSet Create(params IBuilderItem[] items)
        {
            var dataSet = new DataSet();
            // All tables are added before any relation is made, because a relation may point at a
            // parent table whose item comes later in the list. Tables.Add throws if two items map
            // to the same table name.
            foreach (var item in items)
            {
                dataSet.Tables.Add(CreateTable(item));
            }
            foreach (var item in items)
            {
                var child = dataSet.Tables[GetTableName(item.ItemType)];
                foreach (DataRelationAttribute r in item.ItemType.GetCustomAttributes(typeof(DataRelationAttribute), true))
                {
                    // ParentTable must equal the parent's GetTableName result, which is its
                    // attribute TableName or else its class name.
                    var parent = dataSet.Tables[r.ParentTable];
                    if (parent == null)
                    {
                        throw new InvalidOperationException(string.Format("Relation {0}: no table {1}.", r.RelationName, r.ParentTable));
                    }
                    // createConstraints is false, so the relation adds no unique or foreign-key
                    // constraint, and child rows whose value has no parent are still accepted.
                    dataSet.Relations.Add(r.RelationName, parent.Columns[r.ParentColumn], child.Columns[r.ChildColumn], false);
                }
            }
            return dataSet;
        }

        private static string GetTableName(Type type)
        {
            var attribute = (DataTableAttribute)type.GetCustomAttributes(typeof(DataTableAttribute), true).FirstOrDefault();
            // Example: a class Order marked [DataTable] with TableName "Orders" gives "Orders".
            // The same class without the attribute, or with a null or empty TableName, gives
            // "Order".
            return attribute != null && !string.IsNullOrEmpty(attribute.TableName) ? attribute.TableName : type.Name;
        }

        private static DataTable CreateTable(IBuilderItem item)
        {
            var table = new DataTable(GetTableName(item.ItemType));
            // MetadataToken keeps metadata order within each kind. Field tokens come from a lower
            // metadata table than property tokens, so every field sorts ahead of every property.
            var members = item.ItemType.GetMembers(Members)
                .Where(m => m is PropertyInfo || m is FieldInfo)
                .Select(m => new { Member = m, Column = (DataColumnAttribute)m.GetCustomAttributes(typeof(DataColumnAttribute), true).FirstOrDefault() })
                .Where(m => m.Column != null)
                .OrderBy(m => m.Member.MetadataToken)
                .ToList();
            var keys = new List<DataColumn>();
            foreach (var m in members)
            {
                var type = m.Member is PropertyInfo ? ((PropertyInfo)m.Member).PropertyType : ((FieldInfo)m.Member).FieldType;
                // DataColumn cannot hold Nullable<T>, so int? becomes an int column and null
                // values are written as DBNull below. An enum column is typed string.
                type = Nullable.GetUnderlyingType(type) ?? type;
                var column = table.Columns.Add(m.Column.ColumnName ?? m.Member.Name, type.IsEnum ? typeof(string) : type);
                if (m.Column.IsPrimaryKey)
                {
                    keys.Add(column);
                }
            }
            if (keys.Count > 0)
            {
                // The key is set before any row is added, so Rows.Add rejects a duplicate or null
                // key. Several keyed members form a composite key.
                table.PrimaryKey = keys.ToArray();
            }
            foreach (var data in item.Items)
            {
                var row = table.NewRow();
                for (int i = 0; i < members.Count; i++)
                {
                    var member = members[i].Member;
                    var value = member is PropertyInfo ? ((PropertyInfo)member).GetValue(data, null) : ((FieldInfo)member).GetValue(data);
                    // Indexing by i works because the columns were added in the same order as
                    // members. An enum is stored as its ToString() text to match the string
                    // column.
                    row[i] = value == null ? DBNull.Value : value is Enum ? value.ToString() : value;
                }
                table.Rows.Add(row);
            }
            return table;
        }
    }
}
