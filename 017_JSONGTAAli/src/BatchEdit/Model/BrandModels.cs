/*
 * Batch-edits a product's brand by rewriting the brand entry in its property list. SetValue
 * fetches the category's attributes through the shop-specific ProductCategory2BLL made in the
 * constructor. It then selects a value on the brand list-box attribute, reads that back as
 * property records and swaps them into PropertyList.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Entity;
using System.Collections.Generic;
using System.Linq;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    class BrandModels : SimpleModelBase<AliProductAttributeValue2>
    {
        private ProductCategory2BLL productCategory2;
        public BrandModels(OnlineShop currentShop)
        {
            productCategory2 = ProductCategory2BLL.CreateInstance(currentShop);
        }
        /// <summary>
        /// Groups this editor under the attribute category, and Title labels it as modifying the
        /// brand.
        /// </summary>
        public override string Category { get; set; } = "属性";
        public override string Title
        {
            get { return "修改品牌"; }
        }

        protected override IProcessor[] GenProcessors()
        {
            return new IProcessor[]
            {
                new Processor.PropertyListBrandProcessor(),
                new Processor.DefaultBrandFirstItemProcessor()
            };
        }

        protected override AliProductAttributeValue2 GetValue(AliProduct product)
        {
            return null;
        }

        /// <summary>
        /// Returns true when Brand differs from value.ToString(), even if the category has no brand
        /// attribute.
        /// </summary>
        protected override bool SetValue(ref AliProduct product, AliProductAttributeValue2 value)
        {
            //如果值为Null不做处理
            if (value != null)
            {
                bool isEqual = product.Brand == value?.ToString();
                var arrays = productCategory2.GetProductAttributes(product.CategoryId, false, true);
                if(arrays.FirstOrDefault(o=>o.DisplayName == "品牌")!=null)
                {
                    AliProductAttribute2ForListBox attribute = arrays.FirstOrDefault(o => o.DisplayName == "品牌") as AliProductAttribute2ForListBox;
                    IList<AliProductProperty> valueMapping = null;
                    // An Id of 0 picks a default by value count: 1 value takes index 0, 2 take
                    // index 1, and 3 or more take index 2 (5 values give Values[2]). With no
                    // values, Read runs without a selection.
                    if (value.Id != 0)
                    {
                        attribute.SelectedItem = value;
                        valueMapping = attribute.Read();
                    }
                    else
                    {
                        if(attribute.Values.Count==1)
                        {
                            attribute.SelectedItem= attribute.Values[0];
                        }else if(attribute.Values.Count == 2)
                        {
                            attribute.SelectedItem = attribute.Values[1];
                        }else if(attribute.Values.Count>2)
                        {
                            attribute.SelectedItem = attribute.Values[2];
                        }
                        valueMapping = attribute.Read();
                    }
                    var propertyList = product.PropertyList?.ToList() ?? new List<AliProductProperty>();
                    // Only the first property sharing the first mapped record's AttrId is removed
                    // before all mapped records are appended, so the brand is replaced rather than
                    // duplicated.
                    if (propertyList?.FirstOrDefault(o => o.AttrId == valueMapping[0].AttrId) != null)
                    {
                        propertyList.Remove(propertyList.FirstOrDefault(o => o.AttrId == valueMapping[0].AttrId));
                    }
                    propertyList.AddRange(valueMapping);
                    //添加修改品牌值
                    product.PropertyList = propertyList.AsReadOnly();
                }
                return !isEqual;
            }
            return false;
        }
    }
}
