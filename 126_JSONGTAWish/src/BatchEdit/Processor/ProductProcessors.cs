/*
 * Batch-edit processors for product fields other than images. Brand and the enabled flag are
 * overwritten with the argument. The child-SKU processor fills a SKU pattern for each unpublished
 * variant of a product.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Wish.Entity;

namespace JSON.GTA.Wish.BatchEdit.Processor
{
    /// <summary>修改品牌：以参数取代品牌</summary>
    internal class ModifyBrandProcessor : ProcessorBase<string, string>
    {
        public override string Title { get { return "修改品牌"; } }

        public override string DataTemplateKey { get { return "TextArgumentTemplate"; } }

        protected override string GetArgumentDefault()
        {
            return string.Empty;
        }

        protected override string Process(string value, string argument)
        {
            // Nothing here checks the argument, so only the base's own check decides whether an
            // empty brand is accepted.
            return argument;
        }
    }

    /// <summary>启用或禁用产品</summary>
    internal class ProductEnabledProcessor : ProcessorBase<bool, bool>
    {
        public override string Title { get { return "启用/禁用"; } }

        public override string DataTemplateKey { get { return "TextArgumentTemplate"; } }

        protected override bool GetArgumentDefault()
        {
            // A newly added operation starts out set to enable products.
            return true;
        }

        protected override bool Process(bool value, bool argument)
        {
            return argument;
        }
    }

    /// <summary>
    /// 生成子SKU：参数为SKU格式，其中[产品主SKU]、[颜色]、[尺寸]换成产品的主SKU和变体的颜色、尺寸。
    /// 已发布的变体（有VariantsID）不改，与变体SKU的其它操作相同。
    /// </summary>
    internal class ChildSkuModelProcessor : ProcessorBase<WishProduct, string>
    {
        public override string Title { get { return "按格式生成子SKU"; } }

        public override string DataTemplateKey { get { return "TextArgumentTemplate"; } }

        protected override string GetArgumentDefault()
        {
            return string.Empty;
        }

        protected override string VerifyArgument(string argument)
        {
            return string.IsNullOrWhiteSpace(argument) ? "参数不能为空" : string.Empty;
        }

        protected override WishProduct Process(WishProduct value, string argument)
        {
            // A product whose variant list is null comes back unchanged.
            if (value.Variants != null)
            {
                foreach (var variant in value.Variants)
                {
                    if (string.IsNullOrWhiteSpace(variant.VariantsID))
                    {
                        // Example: the pattern "[产品主SKU]-[颜色]-[尺寸]" with parent SKU P1, color Red
                        // and size M gives "P1-Red-M". A null color gives "P1--M". The
                        // placeholders must match exactly.
                        variant.SKU = argument.Replace("[产品主SKU]", value.ParentSku ?? string.Empty)
                            .Replace("[颜色]", variant.Color ?? string.Empty)
                            .Replace("[尺寸]", variant.Size ?? string.Empty);
                    }
                }
            }
            // The same product instance is returned, with its variants changed in place.
            return value;
        }
    }
}
