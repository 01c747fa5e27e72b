using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.Entity;
using Xunit;

namespace Ali.Tests
{
    /// <summary>
    /// The product editor's regional price templates (027 NationalQuoteConfiguration.AppliNational /
    /// AppliNational1 with a saved NewNationQuoteTemplate, as the editor's 应用模板 and the batch edit's
    /// template processors call them).
    /// </summary>
    public class ProductLogicTests
    {
        static ProductLogicTests()
        {
            // a SKU row reads its default stock from the local settings store (Data/Setting.db)
            System.Threading.Tasks.Task.Run(() => JSON.GTA.AppContext.ExecPath).Wait();
            if (!System.IO.File.Exists(JSON.GTA.Entity.DatabaseInfo.SettingDB.FullFilePath))
                new JSON.GTA.DAL.DB.Setting().CreateOrUpgrade();
        }

        private const long Color = 14;

        private static AliProduct ProductInRedAndBlue()
        {
            var product = new AliProduct { ProductPrice = 10, SelectNationalQuoteType = NationalQuoteType.Old };
            product.SkuPriceList = new[] { 10d, 12d }.Select((price, i) => new AliProductSkuPrice(new[] { new AliProductSkuProperty(Color, 100 + i) }) { SkuPrice = price }).ToList().AsReadOnly();
            return product;
        }

        private static NationQuoteAttrPropertyValue Value(long attrId, long? valueId, string name)
        {
            return new NationQuoteAttrPropertyValue { AttributeId = attrId, ValueId = valueId, ValueName = name };
        }

        [Fact]
        public void ASkuTemplatePricesEachSkuAndCountryByItsMatchingRowAndLeavesTheModeToTheCaller()
        {
            var product = ProductInRedAndBlue();
            var template = new NewNationQuoteTemplate
            {
                ConfigurationType = NationalQuoteConfigurationType.Relative,
                NewAttrs = new[]
                {
                    new NewNationQuoteAttrTemplate { Values = new[] { Value(NewNationQuoteTemplate.CountryAttrId, null, "RU"), Value(Color, 100, "red") }, Price = "5" },
                    new NewNationQuoteAttrTemplate { Values = new[] { Value(NewNationQuoteTemplate.CountryAttrId, null, "RU"), Value(Color, 101, "blue") }, Price = "7" },
                    new NewNationQuoteAttrTemplate { Values = new[] { Value(NewNationQuoteTemplate.CountryAttrId, null, "US"), Value(Color, 100, "red") }, Price = "" },
                }
            };

            NationalQuoteConfiguration.AppliNational1(template, product);

            var configuration = product.NationalQuoteConfiguration;
            Assert.Equal(new[] { "RU", "US" }, configuration.SelectCountry);
            Assert.Equal(NationalQuoteConfigurationType.Relative, configuration.ConfigurationType);
            var ru = configuration.NewNationalQuotes.Where(q => q.CountryCode == "RU").OrderBy(q => q.SkuProperty1.AttributeValueId).Select(q => q.QuotePrice);
            Assert.Equal(new[] { "5", "7" }, ru);
            // a row without a price sets nothing; country rows carry no SKU and match no SKU row
            Assert.All(configuration.NewNationalQuotes.Where(q => q.CountryCode == "US"), q => Assert.True(string.IsNullOrEmpty(q.QuotePrice)));
            Assert.All(configuration.OldNationalQuotes, q => Assert.True(string.IsNullOrEmpty(q.QuotePrice)));
            Assert.Equal(NationalQuoteType.Old, product.SelectNationalQuoteType);
        }

        [Fact]
        public void ACountryTemplateTakesTheCheckedOrPricedCountriesOnly()
        {
            var product = ProductInRedAndBlue();
            var countries = new NationQuoteAttrTemplate { AttributeId = NewNationQuoteTemplate.CountryAttrId, AttributeName = "国家" };
            countries.AttributeValues.AddRange(new[]
            {
                new NationQuoteAttrValueTeml { ValueName = "FR", Price = "3" },
                new NationQuoteAttrValueTeml { ValueName = "ES", IsChecked = true },
                new NationQuoteAttrValueTeml { ValueName = "DE" },
            });
            var template = new NewNationQuoteTemplate { ConfigurationType = NationalQuoteConfigurationType.Percentage, Attrs = new[] { countries } };

            NationalQuoteConfiguration.AppliNational(template, product);

            var configuration = product.NationalQuoteConfiguration;
            Assert.Equal(new[] { "FR", "ES" }, configuration.SelectCountry);
            Assert.Equal("3", configuration.OldNationalQuotes.Single(q => q.CountryCode == "FR").QuotePrice);
            // every SKU of a priced country takes the country's value
            Assert.Equal(new[] { "3", "3" }, configuration.NewNationalQuotes.Where(q => q.CountryCode == "FR").Select(q => q.QuotePrice));
            Assert.DoesNotContain(configuration.OldNationalQuotes, q => q.CountryCode == "DE");
        }
    }
}
