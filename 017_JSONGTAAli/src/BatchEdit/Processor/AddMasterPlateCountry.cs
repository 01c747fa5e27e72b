/*
 * Adds national-quote entries, one for each checked country the product does not yet quote, all at
 * the same quote price. A product without a configuration or quote list is returned untouched. An
 * empty quote list adopts the argument's quote type, while a non-empty list is left alone unless
 * its type already matches. After adding, the selected countries become every quoted country and
 * the product switches to the Old quote mode.
 */
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    /// <summary>
    /// 按国家区域定价的“仅按国家新增”（MasterPlateLists 模型；按规格属性的是 AddNewMasterPlateCountry）：
    /// 勾选的国家中商品还没有的，以同一调价值加入按国家的报价。已有报价的商品只在调价方式相同时新增；
    /// 没有报价的商品取参数的调价方式。
    /// </summary>
    class AddMasterPlateCountry : ProcessorBase<AliProduct, AddMasterPlateArgument>
    {
        public AddMasterPlateCountry()
        {
            this.Category = "按国家区域定价";
        }

        public override string Title
        {
            get { return "仅按国家新增"; }
        }

        public override string DataTemplateKey
        {
            get { return "AddMasterPlateCountry"; }
        }

        protected override AddMasterPlateArgument GetArgumentDefault()
        {
            return new AddMasterPlateArgument();
        }

        protected override AliProduct Process(AliProduct value, AddMasterPlateArgument argument)
        {
            var configuration = value?.NationalQuoteConfiguration;
            if (configuration == null || configuration.OldNationalQuotes == null)
            {
                return value;
            }
            if (!configuration.OldNationalQuotes.Any())
            {
                configuration.ConfigurationType = argument.SelectNationalQuoteType;
            }
            else if (configuration.ConfigurationType != argument.SelectNationalQuoteType)
            {
                return value;
            }
            // A checked entry is skipped when its CountryName is already among the quotes'
            // CountryCode values. Each new code joins this list, so a country checked twice is
            // added once. QuotePrice is formatted with "0.##", e.g. 3.456 becomes "3.46" and 12.5
            // stays "12.5".
            var countries = configuration.OldNationalQuotes.Select(q => q.CountryCode).ToList();
            foreach (var country in argument.CountryCodes.Where(c => c.CheckedCountry && !countries.Contains(c.CountryName)))
            {
                configuration.OldNationalQuotes.AddForThread(new NewNationalQuoteConfigurationItem(configuration)
                {
                    CountryCode = country.CountryName,
                    OldPrice = value.ProductPrice,
                    QuotePrice = argument.CountryPrice.ToString("0.##")
                });
                countries.Add(country.CountryName);
            }
            configuration.SelectedItems = countries.ToArray();
            value.SelectNationalQuoteType = NationalQuoteType.Old;
            return value;
        }
    }
}
