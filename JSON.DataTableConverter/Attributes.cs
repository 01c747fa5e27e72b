using System;

namespace JSON.DataTableConverter
{
    /// <summary>
    /// The table a class's objects become; without it the class name is used.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class DataTableAttribute : Attribute
    {
        public DataTableAttribute()
        {
        }

        public DataTableAttribute(string tableName)
        {
            TableName = tableName;
        }

        public string TableName { get; private set; }
    }

    /// <summary>
    /// A property or field that becomes a column; isPrimaryKey makes it (part of) the table's key.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class DataColumnAttribute : Attribute
    {
        /// <summary>
        /// The column takes the member's name.
        /// </summary>
        public DataColumnAttribute()
            : this(null, false)
        {
        }

        public DataColumnAttribute(string columnName)
            : this(columnName, false)
        {
        }

        public DataColumnAttribute(string columnName, bool isPrimaryKey)
        {
            ColumnName = columnName;
            IsPrimaryKey = isPrimaryKey;
        }

        public string ColumnName { get; private set; }

        public bool IsPrimaryKey { get; private set; }
    }

    /// <summary>
    /// Put on the child table's class: its childColumn refers to parentColumn of parentTable.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = true)]
    public class DataRelationAttribute : Attribute
    {
        public DataRelationAttribute(string relationName, string parentTable, string parentColumn, string childColumn)
        {
            RelationName = relationName;
            ParentTable = parentTable;
            ParentColumn = parentColumn;
            ChildColumn = childColumn;
        }

        public string RelationName { get; private set; }
        public string ParentTable { get; private set; }
        public string ParentColumn { get; private set; }
        public string ChildColumn { get; private set; }
    }
}
