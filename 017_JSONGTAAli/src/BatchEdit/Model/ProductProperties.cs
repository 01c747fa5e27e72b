/*
 * Batch-edits a product's property list using processors that alter or empty properties for a
 * given shop. GetValue wraps the property list and category id in a PropertiesInfo, the processors
 * work on that object, and SetValue copies back only the property list. PropertiesInfo carries the
 * category id as fixed context beside the editable list.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using control = JSON.GTA.ControlLibrary;
using System.Windows.Controls;
using System.Windows.Media;
using JSON.GTA.Ali.BatchEdit.Processor;
using JSON.GTA.Ali.Entity;
using Newtonsoft.Json.Linq;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Caching;
using JSON.GTA.BatchEditBase;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    class ProductProperties : SimpleModelBase<PropertiesInfo>
    {
        public override string Category { get; set; } = "属性";
        private readonly JSON.GTA.Entity.OnlineShop _currentShop;

        /// <summary>
        /// A shop is required; null throws ArgumentNullException. The stored shop is handed to both
        /// processors built in GenProcessors.
        /// </summary>
        public ProductProperties(JSON.GTA.Entity.OnlineShop currentShop)
        {

            if(currentShop==null)
            {
                throw new ArgumentNullException("currentShop");
            }

            _currentShop = currentShop;

        }

        #region Title 

        public override string Title
        {
            get { return lang.ProductProperties; }
        }

        #endregion

        #region GenProcessors

        protected override IProcessor[] GenProcessors()
        {
            return new IProcessor[] 
            {
                new AlterProductPropertiesProcessor(_currentShop),
                new EmptyProductPropertiesProcessor(_currentShop)
            };
        }

        #endregion

        #region Get/Set Value

        /// <summary>
        /// The category id travels with the properties, but SetValue never writes it back to the
        /// product.
        /// </summary>
        protected override PropertiesInfo GetValue(AliProduct product)
        {
            return new PropertiesInfo(product.PropertyList, product.CategoryId);
        }

        /// <summary>
        /// Only the property list is written back, and the method always reports a change.
        /// </summary>
        protected override bool SetValue(ref AliProduct product, PropertiesInfo value)
        {
            product.PropertyList = value.ProductProperties;
            return true;
        }

        #endregion
    }

    /// <summary>
    /// CategoryId is fixed at construction, while ProductProperties has a public setter so the list
    /// can be swapped for a new one.
    /// </summary>
    class PropertiesInfo
    {
        public Int64 CategoryId { get; private set; }
        public ReadOnlyCollection<AliProductProperty> ProductProperties { get; set; }

        public PropertiesInfo(ReadOnlyCollection<AliProductProperty> productProperties, Int64? categoryId)
        {
            // A product with no category gets 0, so a null CategoryId is stored as 0 rather than
            // left unset.
            if (categoryId.HasValue)
            {
                CategoryId = categoryId.Value;
            }
            else
            {
                CategoryId = 0;
            }
            ProductProperties = productProperties;
        }
    }
}
