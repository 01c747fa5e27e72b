/*
 * Batch-edits a product's SKU properties. Five processors handle adding, removing, deleting,
 * custom naming and images for the given shop. GetValue gathers the category, SKU prices and
 * properties, and the product's code, price and stock into a SkuPropertyInfo. SetValue writes back
 * only the SKU price and property lists, so the other values serve as read-only context for the
 * processors.
 */
using JSON.GTA.Ali.BatchEdit.Processor;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using JSON.GTA.BatchEditBase;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    class SkuProperty : SimpleModelBase<SkuPropertyInfo>
    {
        /// <summary>
        /// A callback handed to the image processor so it can ask for an image bank selection.
        /// </summary>
        private readonly Func<string> _selectImageBank;

        public override string Category { get; set; } = "属性";
        private readonly JSON.GTA.Entity.OnlineShop _currentShop;

        /// <summary>
        /// The shop is required and null throws ArgumentNullException. The image bank callback is
        /// stored as given.
        /// </summary>
        public SkuProperty(JSON.GTA.Entity.OnlineShop currentShop,Func<string> selectImageBank)
        {


            if(currentShop==null)
            {
                throw new ArgumentNullException("currentShop");
            }

            _currentShop = currentShop;
            _selectImageBank = selectImageBank;
        }

        public override string Title
        {
            get { return lang.SkuPropertyList; }
        }

        /// <summary>
        /// Builds two SkuPropertyProcessor instances that differ only in their "Add" and "Remove"
        /// argument; the shop-aware ones share the stored shop.
        /// </summary>
        protected override IProcessor[] GenProcessors()
        {
            return new IProcessor[] 
            {
                new SkuPropertyProcessor(_currentShop, "Add"),
                new SkuPropertyProcessor(_currentShop, "Remove"),
                new SkupropertyDeleteProcessor(),
                new SkupropertyCustomProcessor(_currentShop),
                new SkupropertyImageProcessor(_currentShop, _selectImageBank)
            };
        }

        protected override SkuPropertyInfo GetValue(AliProduct product)
        {
            return new SkuPropertyInfo(product.CategoryId, product.SkuPriceList, product.SkuPropertyList, product.SkuCode, product.ProductPrice, product.IpmSkuStock);
        }

        /// <summary>
        /// Only the two lists are copied back, and the method always reports a change. Category,
        /// code, price and stock on the product are never overwritten here.
        /// </summary>
        protected override bool SetValue(ref AliProduct product, SkuPropertyInfo value)
        {
            product.SkuPriceList = value.SkuPriceList;
            product.SkuPropertyList = value.SkuPropertyList;
            return true;
        }
    }

    /// <summary>
    /// The scalar members have private setters and stay fixed at construction, while both lists
    /// have public setters so processors can replace them.
    /// </summary>
    class SkuPropertyInfo
    {
        public Int64 CategoryId { get; private set; }
        AliProductSkuPrice ProductSkuPrice { get; set; }
        public String SkuCode { get; private set; }
        public Double ProductPrice { get; private set; }
        public Int64 IpmSkuStock { get; private set; }
        public ReadOnlyCollection<AliProductSkuPrice> SkuPriceList { get; set; }
        public ReadOnlyCollection<AliProductSkuProperty> SkuPropertyList { get; set; }

        public SkuPropertyInfo(Int64 categoryId, ReadOnlyCollection<AliProductSkuPrice> skuPriceList, ReadOnlyCollection<AliProductSkuProperty> skuPropertyList, String skuCode, Double productPrice, Int64 ipmSkuStock)
        {
            CategoryId = categoryId;
            SkuPropertyList = skuPropertyList;
            SkuPriceList = skuPriceList;
            SkuCode = skuCode;
            ProductPrice = productPrice;
            IpmSkuStock = ipmSkuStock;
        }
    }
}
