/*
 * Holds the stock quantity argument for the multi-condition stock edit. It reuses the price
 * argument's numeric slot, so the quantity is only an int view of SkuPriceVal, and any price
 * change is re-announced as a quantity change. Validation checks the category, the quantity and
 * the attribute selection in that order, and joins every non-blank message into Error. Checks for
 * any other column go to the class's inherited public indexer.
 */
using System;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    /// <summary>
    /// 多条件修改库存数量的参数（SkupropertyQuantityProcessor）：类目、SKU 属性值的选择、修改方式与保存
    /// 同价格参数 ProductSkupropertyPriceAttributeArgument，数值为库存数量（SkuQuantityVal）。
    /// </summary>
    class ProductSkupropertyQuantityAttributeArgument : ProductSkupropertyPriceAttributeArgument, IDataErrorInfo
    {
        public ProductSkupropertyQuantityAttributeArgument(OnlineShop currentShop)
            : base(currentShop)
        {
            // Bindings on SkuQuantityVal would otherwise never refresh, because the setter below
            // only writes SkuPriceVal.
            PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "SkuPriceVal") OnPropertyChanged("SkuQuantityVal");
            };
        }

        /// <summary>
        /// 库存数量（与价格参数共用同一数值，保存时也写在同一字段）
        /// </summary>
        public int? SkuQuantityVal
        {
            // Null stays null, and any other value goes through Convert.ToInt32, so reads always
            // return a whole number.
            get { return SkuPriceVal.HasValue ? (int?)Convert.ToInt32(SkuPriceVal.Value) : null; }
            set { SkuPriceVal = value; }
        }

        string IDataErrorInfo.Error
        {
            get
            {
                var self = (IDataErrorInfo)this;
                // The order of these three names sets the order of the lines in the joined Error
                // text.
                string[] errs = { self["SelectedCategoryId"], self["SkuQuantityVal"], self["AttributeList"] };
                return string.Join(Environment.NewLine, errs.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        string IDataErrorInfo.this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "SkuQuantityVal":
                        // 库存可改为 0（替换为 0 即售罄），负数不可
                        return SkuQuantityVal == null || SkuQuantityVal < 0 ? "请填写期望修改后的库存数量" : string.Empty;
                    case "AttributeList":
                        // Only an attribute list that is non-empty and has no entry with
                        // SelectedCount above 0 fails; a null or empty list falls through to the
                        // inherited check.
                        if (AttributeList != null && AttributeList.Count > 0 && AttributeList.FirstOrDefault(t => t.SelectedCount > 0) == null)
                        {
                            return "请选择需改变库存的属性";
                        }
                        // Inside the class, this[...] resolves to the public indexer, not this
                        // explicit interface one, so the call does not recurse.
                        return this[columnName];
                    default:
                        return this[columnName];
                }
            }
        }

        public override string ToString()
        {
            if (SkuQuantityVal != null)
            {
                // With a quantity of 5, the text is the prefix, then SelectNumberEdit's display
                // name, a space and "5". Without a quantity it is empty.
                return "所选属性库存" + SelectNumberEdit.GetDisplayName() + " " + SkuQuantityVal.ToString();
            }
            return string.Empty;
        }
    }
}
