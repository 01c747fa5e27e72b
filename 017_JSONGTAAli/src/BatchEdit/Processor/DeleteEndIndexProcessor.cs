/*
 * Drops the last main image of a product as a batch-edit step that needs no argument, hence the
 * null data template and the empty default argument.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Entity;
using System.Collections.Generic;
using System.Linq;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    /// <summary>
    /// 删除最后一张主图
    /// </summary>
    class DeleteEndIndexProcessor : ProcessorBase<AliProduct, string>
    {
        OnlineShop currentShop;

        public DeleteEndIndexProcessor(OnlineShop currentShop)
        {
            this.currentShop = currentShop;
        }
        public override string Title
        {
            get { return "删除最后一张主图"; }
        }

        public override string DataTemplateKey
        {
            get { return "NullDataTemplate"; }
        }

        protected override string GetArgumentDefault()
        {
            return string.Empty;
        }

        protected override Entity.AliProduct Process(Entity.AliProduct product, string argument)
        {
            string[] strings = product.Images?.Select(i => i.ImageUri).ToArray();
            // The image URIs are copied into a new list, the last one is removed and Images is
            // rebuilt from the rest, so five images become the first four. Otherwise the product
            // comes back unchanged.
            if (strings.IsEmptyAndGreaterThanZero())
            {
                var tempStrings = new List<string>();
                tempStrings.AddRange(strings);
                tempStrings.RemoveAt(tempStrings.Count - 1);
                product.Images = AliProductImage.Create(tempStrings);
            }
            return product;
        }
    }
}
