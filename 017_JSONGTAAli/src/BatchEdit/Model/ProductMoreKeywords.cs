/*
 * Declares two keyword entries for the text batch-edit list that never touch a product. In both
 * classes GetValue returns null and SetValue returns false, so each entry contributes only a
 * category label and a localized title.
 */
using JSON.GTA.Ali.BatchEdit.Processor;
using JSON.GTA.Ali.Entity;
using Newtonsoft.Json.Linq;
using control = JSON.GTA.ControlLibrary;
using System.Windows.Controls;
using System.ComponentModel;
using JSON.GTA.Ali.DAL;
using JSON.GTA.BatchEditBase;
namespace JSON.GTA.Ali.BatchEdit.Model
{
    /// <summary>
    /// 产品关键字
    /// </summary>

    class ProductMoreKeywords1 : TextModelBase
    {
        public override string Category { get; set; } = "更多功能";

        #region Title

        public override string Title
        {
            get { return lang.ProductMoreKeywords1; }
        }

        #endregion

        /// <summary>
        /// Reads nothing from the product and always yields null.
        /// </summary>
        protected override string GetValue(AliProduct product)
        {
            return null;
        }

        /// <summary>
        /// Returning false reports no change, and the product is left as it was whatever value
        /// arrives.
        /// </summary>
        protected override bool SetValue(ref AliProduct product, string value)
        {
            return false;
        }
    }

    class ProductMoreKeywords2 : TextModelBase
    {
        public override string Category { get; set; } = "更多功能";

        #region Title

        public override string Title
        {
            get { return lang.ProductMoreKeywords2; }
        }

        #endregion

        /// <summary>
        /// Same as the first entry: nothing is read from the product.
        /// </summary>
        protected override string GetValue(AliProduct product)
        {
            return null;
        }

        /// <summary>
        /// Always reports no change and leaves the product untouched.
        /// </summary>
        protected override bool SetValue(ref AliProduct product, string value)
        {
            return false;
        }
    }
}
