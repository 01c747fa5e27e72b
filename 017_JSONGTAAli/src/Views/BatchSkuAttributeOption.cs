/*
 * Builds the list of choices for a batch SKU attribute picker: two fixed entries, Custom and
 * Invalid, followed by one System entry for each product attribute. ToString supplies the display
 * text, taken from the attribute's Names for System entries and from the option type's display
 * name otherwise.
 */
using System.Collections.Generic;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Caching;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 批量设置的SKU属性 
    /// </summary>
    public class BatchSkuAttributeOption
    {
        /// <summary>
        /// 批量设置的SKU属性 
        /// </summary>
        public AliProductAttribute2 ProductAttribute { get; private set; }
        /// <summary>
        /// 是否是SKU属性
        /// </summary>
        public bool IsSku { get; private set; }
        /// <summary>
        /// 属性类型
        /// </summary>
        public BatchSkuAttributeOptionType OptionType { get; private set; }

        private BatchSkuAttributeOption(BatchSkuAttributeOptionType type)
        {
            this.OptionType = type;
        }

        private BatchSkuAttributeOption(AliProductAttribute2 productAttribute)
            : this(BatchSkuAttributeOptionType.System)
        {
            this.ProductAttribute = productAttribute;
            // IsSku is true only for attributes of type AliProductAttribute2ForSku; Custom and
            // Invalid entries keep false and a null ProductAttribute.
            this.IsSku = (this.ProductAttribute) is AliProductAttribute2ForSku;
        }

        public static List<BatchSkuAttributeOption> Create(AliProductAttribute2[] productAttributeList)
        {
            List<BatchSkuAttributeOption> list = new List<BatchSkuAttributeOption>();
            list.Add(new BatchSkuAttributeOption(BatchSkuAttributeOptionType.Custom));
            list.Add(new BatchSkuAttributeOption(BatchSkuAttributeOptionType.Invalid));

            // A null attribute array yields just the two fixed entries.
            if (productAttributeList != null)
            {
                foreach (var item in productAttributeList)
                {
                    list.Add(new BatchSkuAttributeOption(item));
                }
            }

            return list;
        }

        public override string ToString()
        {
            if (this.OptionType == BatchSkuAttributeOptionType.System)
            {
                return this.ProductAttribute.Names.ToString();
            }
            else
            {
                return DisplayHelper.GetDisplayName(this.OptionType);
            }
        }
    }
}
