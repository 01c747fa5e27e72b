using System.Collections.Generic;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 导入表格时一列所对应的字段：用于查找要更新的行（Search）或写入该行（SetValue）。
    /// </summary>
    /// <typeparam name="T">行的类型</typeparam>
    public abstract class FieldMappingInfo<T>
    {
        protected FieldMappingInfo(string name, string displayName)
        {
            this.Name = name;
            this.DisplayName = displayName;
        }

        /// <summary>
        /// 字段名
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// 显示名（表格的列标题）
        /// </summary>
        public string DisplayName { get; private set; }

        /// <summary>
        /// 表格中的值是否可用
        /// </summary>
        public abstract bool ValidateValue(string val);

        /// <summary>
        /// 按值找到对应的行，找不到时为 null
        /// </summary>
        public abstract T Search(IEnumerable<T> datas, string value);

        /// <summary>
        /// 把值写入行
        /// </summary>
        public abstract void SetValue(T data, string value);

        public override string ToString()
        {
            return this.DisplayName;
        }
    }
}
