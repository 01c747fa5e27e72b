/*
 * Contracts for moving products between shop platforms. Because of InheritedExport, MEF discovers
 * every class implementing IProductSavePlugin, and ShopCrossPlatformAttribute on that class gives
 * the source and target platform it handles. IProductConverter maps one platform's product entity
 * to another's. FieldInfo<T> maps one or more table columns onto a field of T when a packet is
 * imported.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using JSON.GTA.Entity;

namespace JSON.GTA.Plugins
{
    /// <summary>
    /// 跨平台保存商品的插件（店铺互动）；插件目录（Plugins\ShopInteraction）里实现它的类由
    /// ShopInteractionPluginHelper 通过 MEF 装配
    /// </summary>
    [InheritedExport]
    public interface IProductSavePlugin
    {
        /// <summary>
        /// 把来源平台的一个商品转换后保存到目标店铺
        /// </summary>
        ICrossPlatform SaveOne(ONLINE_SHOP fromShop, ONLINE_SHOP toShop, ICrossPlatform product, bool downloadImages = true);

        /// <summary>
        /// 宿主记下的来源平台（ShopCrossPlatformAttribute.FromShopType）
        /// </summary>
        object Tag { get; set; }
    }

    /// <summary>
    /// 商品从一个平台的实体转换为另一个平台的实体
    /// </summary>
    public interface IProductConverter
    {
        ICrossPlatform ConvertFrom(ICrossPlatform sourceProduct);
    }

    /// <summary>
    /// 保存插件支持的来源平台和目标平台（ShopType 的值）
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public class ShopCrossPlatformAttribute : Attribute
    {
        /// <summary>
        /// Both values are fixed at construction. The attribute is not inherited and may appear
        /// once, so a derived plugin class must declare its own pair.
        /// </summary>
        public ShopCrossPlatformAttribute(int fromShopType, int toShopType)
        {
            FromShopType = fromShopType;
            ToShopType = toShopType;
        }

        public int FromShopType { get; private set; }

        public int ToShopType { get; private set; }
    }

    /// <summary>
    /// 来源平台与保存插件相同的店铺
    /// </summary>
    public class ShopCollection : Collection<ONLINE_SHOP>
    {
    }
}

namespace JSON.GTA.Plugins.CrossPlatform
{
    /// <summary>
    /// 转换器把转换结果与本店铺的数据（类目、属性）对应
    /// </summary>
    public interface IDataCorrespond
    {
    }

    /// <summary>
    /// 数据包（表格）中的一个字段与其所在列的对应
    /// </summary>
    public interface IFieldInfo
    {
        /// <summary>
        /// 字段所在的列名，空为不导入
        /// </summary>
        string ColumnName { get; set; }
    }

    /// <summary>
    /// 表格的一列（或多列）解析到 T 的一个字段
    /// </summary>
    public abstract class FieldInfo<T> : IFieldInfo
    {
        /// <summary>
        /// Protected, so only subclasses construct it; title, column mode and shop are fixed here,
        /// while the column names stay settable for mapping.
        /// </summary>
        protected FieldInfo(string title, bool isMultiColumn, ONLINE_SHOP currentShop)
        {
            Title = title;
            IsMultiColumn = isMultiColumn;
            CurrentShop = currentShop;
        }

        public string Title { get; private set; }

        /// <summary>
        /// 字段的值来自 MultiColumnNames 的多列
        /// </summary>
        public bool IsMultiColumn { get; private set; }

        public ONLINE_SHOP CurrentShop { get; private set; }

        public string ColumnName { get; set; }

        public string[] MultiColumnNames { get; set; }

        /// <summary>
        /// 把列的值写到 t 的字段上
        /// </summary>
        public abstract void ParseValue(ref T t, params string[] value);

        /// <summary>
        /// Returns Title, so a control that lists these objects shows the field's title.
        /// </summary>
        public override string ToString()
        {
            return Title;
        }
    }
}
