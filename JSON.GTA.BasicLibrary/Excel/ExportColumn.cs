/*
 * Describes export columns in three layers. The ExportColumn attribute sits on members of a field
 * enum. CreateItems turns each tagged member into an ExportColumn object. ExcelColumn<T> pairs one
 * such column with the delegates that pull its values out of a data object. CreateItems copies the
 * type, title and platform flags and stores the member's number as Id, leaving the layout
 * properties from Tooltip to WrapText at their defaults. GetValues then yields one value for a
 * plain column, or one value per child item for a column built from a collection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace JSON.GTA.Excel
{
    /// <summary>
    /// 导出列的单元格类型
    /// </summary>
    public enum ExcelColumnType
    {
        /// <summary>
        /// Values are implicit from String = 0: Integer 1, Long 2, UInt 3, Decimal 4, Time 5, Image
        /// 6, Images 7. Inserting a member shifts every later one.
        /// </summary>
        String = 0,
        Integer,
        Long,
        UInt,
        Decimal,
        /// <summary>
        /// 日期时间
        /// </summary>
        Time,
        /// <summary>
        /// 一张图片的地址
        /// </summary>
        Image,
        /// <summary>
        /// 多张图片的地址
        /// </summary>
        Images,
    }

    /// <summary>
    /// 导出的工作表（其显示名为表名）
    /// </summary>
    public enum ExportDataSource
    {
        /// <summary>
        /// Display names repeat: Order and OrderInvoice both show 订单, and Default, First, Direct
        /// and DataSource all show 数据. The sheet name alone does not tell these sources apart; the
        /// member does.
        /// </summary>
        [Display(Name = "数据")]
        Default = 0,
        [Display(Name = "订单")]
        Order,
        [Display(Name = "订单")]
        OrderInvoice,
        [Display(Name = "包裹")]
        OrderPackage,
        [Display(Name = "包裹")]
        OrderPack,
        [Display(Name = "包裹")]
        OrderPackageInvoice,
        [Display(Name = "产品")]
        OrderProduct,
        [Display(Name = "订单产品")]
        OrderItem,
        [Display(Name = "产品")]
        Store,
        [Display(Name = "图片")]
        Image,
        [Display(Name = "物流")]
        物流,
        [Display(Name = "汇率")]
        汇率,
        [Display(Name = "采购单")]
        PurchaseJson,
        [Display(Name = "属性")]
        Property,
        [Display(Name = "包裹记录")]
        PackageRecord,
        [Display(Name = "明细")]
        Items,
        [Display(Name = "国家报价")]
        NationQuoteAttrTemplate,
        [Display(Name = "揽收人")]
        LanShouPeopleExcelColumn,
        [Display(Name = "追踪产品")]
        DefaultTrackProduct,
        [Display(Name = "数据")]
        First,
        [Display(Name = "数据")]
        Direct,
        [Display(Name = "数据")]
        DataSource,
        [Display(Name = "全部")]
        All,
    }

    /// <summary>
    /// 标在字段枚举的成员上：该字段作为导出列时的类型、标题、是否默认选中，以及哪些平台提供它
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ExportColumnAttribute : Attribute
    {
        /// <summary>
        /// Type can only be set through the constructor, so usage reads
        /// [ExportColumn(ExcelColumnType.Decimal, Title = ...)]. Title and the three flags are
        /// optional named arguments that default to null and false.
        /// </summary>
        public ExportColumnAttribute(ExcelColumnType type)
        {
            Type = type;
        }

        public ExcelColumnType Type { get; private set; }

        public string Title { get; set; }

        public bool IsSelected { get; set; }

        public bool IsAli { get; set; }

        public bool IsDH { get; set; }

        public bool IsEbay { get; set; }
    }

    /// <summary>
    /// 导出列所属的子行
    /// </summary>
    public enum ChildType
    {
        /// <summary>
        /// None is 0, so ExportColumn.ChildObj holds None until it is set.
        /// </summary>
        None,
        Sku,
        Specification
    }

    /// <summary>
    /// 导出的一列；Id 为字段枚举的值
    /// </summary>
    public class ExportColumn
    {
        /// <summary>
        /// Leaves Type at String (0) and every flag false.
        /// </summary>
        public ExportColumn()
        {
        }

        public ExportColumn(ExcelColumnType type)
        {
            Type = type;
        }

        /// <summary>
        /// CreateItems fills this with the enum member's numeric value, for example 1 for
        /// ExportOrderFields.OrderId. It is not the column's position in the array.
        /// </summary>
        public int Id { get; set; }

        public string Title { get; set; }

        public ExcelColumnType Type { get; set; }

        public bool IsSelected { get; set; }

        public bool IsAli { get; set; }

        public bool IsDH { get; set; }

        public bool IsEbay { get; set; }

        /// <summary>
        /// 这一列的值来自哪种子行（商品的 SKU 或规格属性）；None 为商品本身
        /// </summary>
        public ChildType ChildObj { get; set; }

        /// <summary>
        /// 导出模板（017 ProductsManage.SetTemplate 读的 xml）给这一列的提示、格式、列宽、行高、对齐与换行
        /// </summary>
        public string Tooltip { get; set; }

        public string Format { get; set; }

        /// <summary>
        /// Width and Height stay 0 unless something sets them after creation; CreateItems does not
        /// touch them.
        /// </summary>
        public int Width { get; set; }

        public int Height { get; set; }

        public NPOI.SS.UserModel.HorizontalAlignment Alignment { get; set; }

        public NPOI.SS.UserModel.VerticalAlignment VerticalAlignment { get; set; }

        public bool WrapText { get; set; }

        /// <summary>
        /// 按字段枚举成员上的 ExportColumn 标记建列；没有标记的成员不成列
        /// </summary>
        public static ExportColumn[] CreateItems<T>(T[] fields) where T : struct
        {
            var columns = new List<ExportColumn>();
            foreach (T field in fields)
            {
                // For a defined value ToString gives the member name. For an undefined value such
                // as (T)999 it gives "999", GetField returns null, and the value is skipped.
                var member = typeof(T).GetField(field.ToString());
                var attribute = member == null ? null : (ExportColumnAttribute)Attribute.GetCustomAttribute(member, typeof(ExportColumnAttribute));
                if (attribute == null)
                    continue;
                // Title falls back to the member name, so an attribute without a Title on a member
                // named SKU gives the header "SKU". Id comes from Convert.ToInt32, which throws on
                // values outside the int range.
                columns.Add(new ExportColumn(attribute.Type)
                {
                    Id = Convert.ToInt32(field),
                    Title = attribute.Title ?? field.ToString(),
                    IsSelected = attribute.IsSelected,
                    IsAli = attribute.IsAli,
                    IsDH = attribute.IsDH,
                    IsEbay = attribute.IsEbay,
                });
            }
            // Columns follow the order of the input array, and skipped members leave gaps in Id.
            // From Enum.GetValues, None (0) is skipped, so the first column has Id 1.
            return columns.ToArray();
        }

        public override string ToString()
        {
            return Title;
        }
    }

    /// <summary>
    /// 一列怎样从数据取值：直接取值，或先取一组子项（如订单的产品），每个子项占一行
    /// </summary>
    public class ExcelColumn<T>
    {
        /// <summary>
        /// A plain column: GetItems stays null, and that is how GetValues picks the single-value
        /// path.
        /// </summary>
        public ExcelColumn(ExportColumn column, Func<T, object> getValue)
        {
            Column = column;
            GetValue = getValue;
        }

        /// <summary>
        /// A child column: GetValue stays null, so getItems must not be null. With a null getItems,
        /// GetValues would take the single-value path and call the unset GetValue.
        /// </summary>
        public ExcelColumn(ExportColumn column, Func<T, System.Collections.IEnumerable> getItems, Func<object, object> getItemValue)
        {
            Column = column;
            GetItems = getItems;
            GetItemValue = getItemValue;
        }

        public ExportColumn Column { get; private set; }

        public Func<T, object> GetValue { get; private set; }

        public Func<T, System.Collections.IEnumerable> GetItems { get; private set; }

        public Func<object, object> GetItemValue { get; private set; }

        /// <summary>
        /// 数据这一行的值（子项列为各子项的值）
        /// </summary>
        public object[] GetValues(T data)
        {
            // The result is a one-element array, even when GetValue returns null.
            if (GetItems == null)
                return new[] { GetValue(data) };
            var items = GetItems(data);
            // A null collection gives an empty array rather than one null. Otherwise each item
            // passes through GetItemValue, so an order with three products yields three values.
            // GetItems runs again on every call.
            return items == null ? new object[0] : items.Cast<object>().Select(GetItemValue).ToArray();
        }
    }
}
