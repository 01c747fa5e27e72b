/*
 * Applies a selected region quote template to the products of one category and marks them as using
 * the New quote type. The argument, built from the current shop, supplies the category id and the
 * template; products in other categories pass through unchanged.
 */
using System;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Entity;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    class AlterNewNationalProcessor : ProcessorBase<AliProduct, AlterProudctNationArgument>
    {
        private readonly OnlineShop _currentShop;
        public AlterNewNationalProcessor(OnlineShop currentShop)
        {
            // The shop is required because each default argument is built from it.
            if (currentShop == null)
            {
                throw new ArgumentNullException("currentShop");
            }
            this._currentShop = currentShop;
            Category = "按规格属性区域定价";
        }

        public override string DataTemplateKey
        {
            get { return "AlterNewNationalProcessor"; }
        }

        public override string Title
        {
            get { return "按产品分类修改"; }
        }

        protected override AlterProudctNationArgument GetArgumentDefault()
        {
            return new AlterProudctNationArgument(_currentShop);
        }

        protected override AliProduct Process(AliProduct value, AlterProudctNationArgument argument)
        {
            if (argument != null && argument.SelectedCategoryId == value.CategoryId)
            {
                value.SelectNationalQuoteType = NationalQuoteType.New;
                // Templates whose NewAttrs pass IsEmptyAndGreaterThanZero go through
                // AppliNational1 and all others through AppliNational; both calls receive the
                // template and the product to update.
                if (argument.SelectNationTemp.NewAttrs.IsEmptyAndGreaterThanZero())
                {
                    NationalQuoteConfiguration.AppliNational1(argument.SelectNationTemp, value);
                }
                else
                {
                    NationalQuoteConfiguration.AppliNational(argument.SelectNationTemp, value);
                }                
            }
            return value;
        }
    }
}
