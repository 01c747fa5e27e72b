/*
 * Inserts the chosen product-information modules into a detail description as dynamic blocks,
 * either before or after the existing content. The two processors differ only in argument type,
 * title and the isFront flag they pass, and they share one data template key. Both override the
 * list-level Convert to call AddProductDetailModule.Add, and their Process passes the whole locale
 * pair to the inherited Convert overload.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    /// <summary>
    /// 在详描（PC 描述）前面添加产品信息模块：勾选的模块（至多 3 个）作为动态模块插在最前，已有的同一模块不重复添加
    /// </summary>
    internal class FrontAddProductDetailModuleProcessor : DetailMultilingual<ProductDetailModuleInfoProcess>
    {
        public override string Title
        {
            get { return lang.FrontAddProductDetailModuleProcessorTitle; }
        }

        public override string DataTemplateKey
        {
            get { return "AddProductDetailModuleProcessor"; }
        }

        protected override ProductDetailModuleInfoProcess GetArgumentDefault()
        {
            return new ProductDetailModuleInfoProcess();
        }

        protected override List<ProductDetailNew> Convert(List<ProductDetailNew> value, ProductDetailModuleInfoProcess argument)
        {
            return AddProductDetailModule.Add(value, argument.SelectedItems, true);
        }

        protected override KeyValuePair<ReadOnlyCollection<DeTailLocale>, string> Process(KeyValuePair<ReadOnlyCollection<DeTailLocale>, string> value, ProductDetailModuleInfoProcess argument)
        {
            // Resolves to the inherited Convert overload that takes the locale pair, not the list
            // overload defined above.
            return Convert(value, argument);
        }
    }

    /// <summary>
    /// 在详描（PC 描述）后面添加产品信息模块
    /// </summary>
    internal class BehindAddProductDetailModuleProcessor : DetailMultilingual<ProductDetailModuleInfoBehind>
    {
        public override string Title
        {
            get { return lang.BehindAddProductDetailModuleProcessorTitle; }
        }

        public override string DataTemplateKey
        {
            get { return "AddProductDetailModuleProcessor"; }
        }

        protected override ProductDetailModuleInfoBehind GetArgumentDefault()
        {
            return new ProductDetailModuleInfoBehind();
        }

        protected override List<ProductDetailNew> Convert(List<ProductDetailNew> value, ProductDetailModuleInfoBehind argument)
        {
            return AddProductDetailModule.Add(value, argument.SelectedItems, false);
        }

        protected override KeyValuePair<ReadOnlyCollection<DeTailLocale>, string> Process(KeyValuePair<ReadOnlyCollection<DeTailLocale>, string> value, ProductDetailModuleInfoBehind argument)
        {
            return Convert(value, argument);
        }
    }

    static class AddProductDetailModule
    {
        /// <summary>
        /// Returns a new list and leaves the input list untouched; a null list or null selection is
        /// treated as empty. Every selected item must be a ProductDetailModuleInfo, or Cast throws
        /// InvalidCastException when the query runs. A module is skipped when a dynamic block with
        /// its ModuleId is already present. For example, existing [text, module 7] with selection
        /// {7, 9} and isFront true gives [module 9, text, module 7].
        /// </summary>
        public static List<ProductDetailNew> Add(List<ProductDetailNew> value, IEnumerable selectedItems, bool isFront)
        {
            var result = value == null ? new List<ProductDetailNew>() : value.ToList();
            var modules = (selectedItems == null ? new ProductDetailModuleInfo[0] : selectedItems.Cast<ProductDetailModuleInfo>())
                .Where(m => !result.OfType<ProductDetailNewForDynamic>().Any(d => d.ModuleId == m.Id))
                .Select(m => (ProductDetailNew)new ProductDetailNewForDynamic { ModuleId = m.Id, ModuleName = m.Name, MarketingType = m.Type })
                .ToList();
            if (isFront)
                result.InsertRange(0, modules);
            else
                result.AddRange(modules);
            return result;
        }
    }
}
