/*
 * Batch-edits a product's group IDs as a SortReadOnlyCollection<long>, with four processors:
 * replace, remove, replace one chosen group, and clear unknown groups. The selected products are
 * handed to the two processors that need to know which groups those products already hold.
 */
using JSON.GTA.Ali.BatchEdit.Processor;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using JSON.GTA.ComponentModel;
using JSON.GTA.Entity;
using System.Collections.Generic;
using System.Linq;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    /// <summary>
    /// 产品分组：替换、移除、替换指定分组、清除无效（未知）分组
    /// </summary>
    class ProductGroup : SimpleModelBase<SortReadOnlyCollection<long>>
    {
        private readonly OnlineShop _currentShop;
        private readonly AliProductItem[] _products;

        public ProductGroup(OnlineShop currentShop, AliProductItem[] products)
        {
            this._currentShop = currentShop;
            this._products = products;
        }

        public override string Category { get; set; } = "基本信息";

        public override string Title
        {
            get { return lang.Group; }
        }

        protected override IProcessor[] GenProcessors()
        {
            return new IProcessor[]
            {
                new GroupReplaceProcessor(_currentShop),
                new GroupRemoveProcessor(_currentShop),
                new GroupAppointReplaceProcessor(_currentShop, _products),
                new ClearInvalidGroupProcessor(_currentShop, _products),
            };
        }

        protected override SortReadOnlyCollection<long> GetValue(AliProduct product)
        {
            // A product with no group list yields null rather than an empty collection, which
            // GroupAppointReplaceProcessor passes through unchanged.
            return product.GroupIds == null ? null : new SortReadOnlyCollection<long>(product.GroupIds.ToList());
        }

        protected override bool SetValue(ref AliProduct product, SortReadOnlyCollection<long> value)
        {
            var old = product.GroupIds ?? new List<long>();
            var groups = value == null ? new List<long>() : value.ToList();
            product.GroupIds = groups;
            // Null on either side counts as empty, so clearing a product that had no groups
            // reports no change. The lists are compared element by element in order.
            return !old.SequenceEqual(groups);
        }
    }
}
