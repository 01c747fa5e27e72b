/*
 * Adds selected SKU property values to, or removes them from, a product in the chosen category. A
 * property value is identified by the pair of AttrId and AttrValueId. On add, the full value set
 * is regrouped by attribute and a row is rebuilt for every combination. A new row copies price,
 * code and stock from the first old row whose values all appear in it, and otherwise takes the
 * highest old price.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using JSON.GTA.Ali.BatchEdit.Model;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    /// <summary>
    /// 添加或移除 SKU 属性值（SkuProperty 模型的前两项，"Add"/"Remove"）：只改所选类目的商品。
    /// 添加时所选属性值并入商品的 SKU 属性，SKU 行按全部属性值重新组合，原有行（或其属性值被新组合包含的行）
    /// 保留价格、编码与库存，新行取原有最高价；移除时去掉所选属性值及含有它们的 SKU 行。
    /// </summary>
    class SkuPropertyProcessor : ProcessorBase<SkuPropertyInfo, ProductSkuPropertyAttributeArgument>
    {
        private readonly OnlineShop _currentShop;
        /// <summary>
        /// Exactly "Remove" selects removal; any other handle, including null, means add.
        /// </summary>
        private readonly string _handle;

        public SkuPropertyProcessor(OnlineShop currentShop, string handle)
        {
            if (currentShop == null) throw new ArgumentNullException("currentShop");
            _currentShop = currentShop;
            _handle = handle;
        }

        private bool IsRemove
        {
            get { return _handle == "Remove"; }
        }

        public override string DataTemplateKey
        {
            get { return "SkuPropertyProcessor"; }
        }

        public override string Title
        {
            get { return IsRemove ? "移除SKU属性值" : "添加SKU属性值"; }
        }

        protected override ProductSkuPropertyAttributeArgument GetArgumentDefault()
        {
            return new ProductSkuPropertyAttributeArgument(_currentShop);
        }

        protected override SkuPropertyInfo Process(SkuPropertyInfo value, ProductSkuPropertyAttributeArgument argument)
        {
            // Products in other categories, or runs with no argument or attribute list, pass
            // through unchanged.
            if (argument == null || argument.AttributeList == null || value.CategoryId != argument.SelectedCategoryId)
            {
                return value;
            }
            // Every selected value of every attribute that has a selection becomes one property,
            // so two attributes with 2 and 1 selected values give 3 entries.
            var selected = argument.AttributeList.Where(a => a.SelectedCount > 0)
                .SelectMany(a => a.SelectedItems.Select(v => new AliProductSkuProperty(a, v))).ToList();
            if (selected.Count == 0)
            {
                return value;
            }
            // Null lists are treated as empty so the steps below need no null checks.
            var oldProps = value.SkuPropertyList == null ? new List<AliProductSkuProperty>() : value.SkuPropertyList.ToList();
            var oldPrices = value.SkuPriceList == null ? new List<AliProductSkuPrice>() : value.SkuPriceList.ToList();

            if (IsRemove)
            {
                Func<AliProductSkuProperty, bool> isSelected = p => selected.Any(s => s.AttrId == p.AttrId && s.AttrValueId == p.AttrValueId);
                var props = oldProps.Where(p => !isSelected(p)).ToList();
                // A row goes if any of its properties is selected; rows whose property list is
                // null are kept.
                var prices = oldPrices.Where(r => r.SkuPropertyList == null || !r.SkuPropertyList.Any(isSelected)).ToList();
                // An emptied list is stored as null rather than as an empty collection.
                value.SkuPropertyList = props.Count > 0 ? new ReadOnlyCollection<AliProductSkuProperty>(props) : null;
                value.SkuPriceList = prices.Count > 0 ? new ReadOnlyCollection<AliProductSkuPrice>(prices) : null;
                return value;
            }

            var allProps = oldProps.ToList();
            allProps.AddRange(selected.Where(s => !oldProps.Any(p => p.AttrId == s.AttrId && p.AttrValueId == s.AttrValueId)));
            // When every selected value is already present, the product is returned unchanged
            // instead of having its rows rebuilt.
            if (allProps.Count == oldProps.Count)
            {
                return value;
            }
            // 按属性分组，组内保持原顺序；每个组合取每组一个值
            var groups = allProps.GroupBy(p => p.AttrId).Select(g => g.ToList()).ToList();
            // The cartesian product starts from one empty combination, and each attribute group
            // multiplies it. Colours {red, blue} and sizes {S, M} give 1, then 2, then 4
            // combinations.
            var combinations = new List<List<AliProductSkuProperty>> { new List<AliProductSkuProperty>() };
            foreach (var group in groups)
            {
                combinations = combinations.SelectMany(c => group.Select(p => c.Concat(new[] { p }).ToList())).ToList();
            }
            // With no existing rows, new rows fall back to the product price.
            double newPrice = oldPrices.Count > 0 ? oldPrices.Max(r => r.SkuPrice) : value.ProductPrice;
            var rows = new List<AliProductSkuPrice>();
            foreach (var combination in combinations)
            {
                var row = new AliProductSkuPrice(combination);
                // 原有行的属性值都在新组合中时沿用原有行
                var old = oldPrices.FirstOrDefault(r => r.SkuPropertyList != null && r.SkuPropertyList.All(p => combination.Any(c => c.AttrId == p.AttrId && c.AttrValueId == p.AttrValueId)));
                if (old != null)
                {
                    row.SkuPrice = old.SkuPrice;
                    row.SkuCode = old.SkuCode;
                    row.IpmSkuStock = old.IpmSkuStock;
                }
                else
                {
                    row.SkuPrice = newPrice;
                }
                rows.Add(row);
            }
            value.SkuPropertyList = new ReadOnlyCollection<AliProductSkuProperty>(allProps);
            value.SkuPriceList = new ReadOnlyCollection<AliProductSkuPrice>(rows);
            return value;
        }
    }
}
