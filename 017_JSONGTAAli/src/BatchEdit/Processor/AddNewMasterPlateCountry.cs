/*
 * Adds per-country quotes to a product's national quote configuration for each country ticked in
 * the argument, pricing each at the argument's CountryPrice. Process handles two cases. In the
 * first, the product already has quotes of the same configuration type, and only countries not yet
 * selected are added. In the second, its quote list exists but is empty: every ticked country is
 * added and the type is taken from the argument. Products without a SKU price list get items
 * appended directly. Products with one go through NationalQuoteConfiguration.SetNational and then
 * have their prices overwritten. A product matching neither case is returned unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    class AddNewMasterPlateCountry : ProcessorBase<AliProduct, AddNewMasterPlateArgument>
    {
        public AddNewMasterPlateCountry() : base()
        {
            this.Category = "按规格属性区域定价";
        }
        public override string Title
        {
            get { return "仅按国家新增"; }
        }

        public override string DataTemplateKey
        {
            get { return "AddNewMasterPlateCountry"; }
        }

        /// <summary>
        /// Each call yields a fresh argument whose country list reflects the currently supported
        /// countries.
        /// </summary>
        protected override AddNewMasterPlateArgument GetArgumentDefault()
        {
            return new AddNewMasterPlateArgument();
        }

        protected override AliProduct Process(AliProduct value, AddNewMasterPlateArgument argument)
        {
            // Case one needs a non-empty quote list whose type equals the chosen one. A product
            // whose quotes are of another type fails this and the empty-list test, so it passes
            // through untouched.
            if (value?.NationalQuoteConfiguration?.NewNationalQuotes != null && value.NationalQuoteConfiguration.NewNationalQuotes.Any() && value.NationalQuoteConfiguration.ConfigurationType == argument.SelectNationalQuoteType)
            {
                if (!value.HasSkuPriceList)
                {
                    // Starts from the countries already selected so SelectedItems keeps them. For
                    // example, selected {US} and ticked {US, DE} adds only DE and ends with {US,
                    // DE}.
                    List<string> countryNames = new List<string>();
                    countryNames.AddRange(value.NationalQuoteConfiguration.SelectCountry);
                    var list = argument.CountryCodes.FindAll(x => x.CheckedCountry);
                    foreach (var p in list)
                    {
                        // Exact, case-sensitive match against SelectCountry. A ticked country that
                        // is already present is skipped and its existing quote keeps its price.
                        if (!value.NationalQuoteConfiguration.SelectCountry.Where(o => o == p.CountryName).Any())
                        {

                            // QuotePrice uses the 0.## format: 10 becomes "10", 12.5 becomes
                            // "12.5" and 3.14159 becomes "3.14". OldPrice records the product's
                            // current price.
                            value.NationalQuoteConfiguration.NewNationalQuotes.AddForThread(new NewNationalQuoteConfigurationItem(value.NationalQuoteConfiguration) { CountryCode = p.CountryName, OldPrice = value.ProductPrice, QuotePrice = argument.CountryPrice.ToString("0.##") });
                            countryNames.Add(p.CountryName);
                        }
                    }
                    value.NationalQuoteConfiguration.SelectedItems = countryNames.ToArray();
                }
                else
                {
                    // Collects only ticked countries missing from SelectCountry; only these are
                    // passed to SetNational and repriced below.
                    List<string> countryNames = new List<string>();
                    var list = argument.CountryCodes.FindAll(x => x.CheckedCountry);
                    foreach (var p in list)
                    {
                        if (!value.NationalQuoteConfiguration.SelectCountry.Where(o => o == p.CountryName).Any())
                        {
                            countryNames.Add(p.CountryName);
                        }
                    }


                    NationalQuoteConfiguration.SetNational(value.NationalQuoteConfiguration, countryNames.ToArray(), value.SkuPriceList, value.ProductPrice);
                    foreach (var item in value.NationalQuoteConfiguration.NewNationalQuotes)
                    {
                        // Repricing is limited to quotes for the countries just added, so quotes
                        // that existed before keep their prices.
                        if (countryNames.Where(o => o.ToString() == item.CountryCode).Count() > 0)
                        {
                            // 如果该国家存在，则改价格
                            item.QuotePrice = argument.CountryPrice.ToString("0.##");
                        }
                    }
                    // After this, SelectedItems holds exactly the ticked countries.
                    value.NationalQuoteConfiguration.SelectedItems = argument.CountryCodes.FindAll(x => x.CheckedCountry)?.Select(o => o.CountryName)?.ToArray();
                }
            }
            else if (value?.NationalQuoteConfiguration?.NewNationalQuotes != null && !value.NationalQuoteConfiguration.NewNationalQuotes.Any())
            {
                // Reached when the quote list exists but is empty, whatever its configuration
                // type. No existing selection is consulted, so every ticked country is added.
                if (!value.HasSkuPriceList)
                {
                    // 平铺模式
                    var list = argument.CountryCodes.FindAll(x => x.CheckedCountry);
                    foreach (var p in list)
                    {
                        value.NationalQuoteConfiguration.NewNationalQuotes.AddForThread(new NewNationalQuoteConfigurationItem(value.NationalQuoteConfiguration) { CountryCode = p.CountryName, OldPrice = value.ProductPrice, QuotePrice = argument.CountryPrice.ToString("0.##") });

                    }
                }
                else
                {
                    // 规格模式
                    // 修改全球价格后，添加国家的模式
                    NationalQuoteConfiguration.SetNational(value.NationalQuoteConfiguration,
                        argument.CountryCodes.FindAll(x => x.CheckedCountry).Select(o => o.CountryName).ToArray(),
                        value.SkuPriceList, value.ProductPrice);

                    // Every quote now in the list is repriced; the list was empty before
                    // SetNational ran.
                    foreach (var p in value.NationalQuoteConfiguration.NewNationalQuotes)
                    {
                        // 修改页面的价格
                        p.QuotePrice = argument.CountryPrice.ToString("0.##");
                    }
                }
                // The product adopts the argument's type. Once quotes exist, a later run with the
                // same type meets the first condition instead of this one.
                value.NationalQuoteConfiguration.ConfigurationType = argument.SelectNationalQuoteType;
                // SelectedItems is set to the ticked names in CountryCodes order. If nothing was
                // ticked it becomes an empty array.
                value.NationalQuoteConfiguration.SelectedItems = argument.CountryCodes.FindAll(x => x.CheckedCountry)?.Select(o => o.CountryName)?.ToArray();
            }
            return value;
        }
        private static void setPrice(AliProduct value, AddNewMasterPlateArgument argument, NewNationalQuoteConfigurationItem n)
        {
            switch (argument.SelectNumberEdit)
            {
                case NumberEditType.Replace:
                    n.QuotePrice = value.NationalQuoteConfiguration.ConfigurationType == NationalQuoteConfigurationType.Percentage ?
                                     $"{(int)argument.CountryPrice}" : argument.CountryPrice.ToString();
                    break;
                case NumberEditType.Plus:
                    if (double.TryParse(n.QuotePrice, out double dplus))
                        n.QuotePrice = value.NationalQuoteConfiguration.ConfigurationType == NationalQuoteConfigurationType.Percentage ?
                                     $"{(int)(dplus + argument.CountryPrice)}" : (dplus + argument.CountryPrice).ToString();
                    break;
                case NumberEditType.Minus:
                    if (double.TryParse(n.QuotePrice, out double dminus))
                        n.QuotePrice = value.NationalQuoteConfiguration.ConfigurationType == NationalQuoteConfigurationType.Percentage ?
                                     $"{(int)(dminus - argument.CountryPrice)}" : (dminus - argument.CountryPrice).ToString();
                    break;
                case NumberEditType.Multiply:
                    if (double.TryParse(n.QuotePrice, out double dmultiply))
                        n.QuotePrice = value.NationalQuoteConfiguration.ConfigurationType == NationalQuoteConfigurationType.Percentage ?
                                     $"{(int)(dmultiply * argument.CountryPrice)}" : (dmultiply * argument.CountryPrice).ToString();
                    break;
                case NumberEditType.Division:
                    if (double.TryParse(n.QuotePrice, out double ddivision))
                        n.QuotePrice = value.NationalQuoteConfiguration.ConfigurationType == NationalQuoteConfigurationType.Percentage ?
                                     $"{(int)(ddivision / argument.CountryPrice)}" : (ddivision / argument.CountryPrice).ToString();
                    break;
                case NumberEditType.PercentPlus:
                    if (double.TryParse(n.QuotePrice, out double dpercentplus))
                        n.QuotePrice = value.NationalQuoteConfiguration.ConfigurationType == NationalQuoteConfigurationType.Percentage ?
                                     $"{(int)(dpercentplus * (1 + argument.CountryPrice / 100))}" : (dpercentplus * (1 + argument.CountryPrice / 100)).ToString();
                    break;
                case NumberEditType.PercentMinus:
                    if (double.TryParse(n.QuotePrice, out double dPercentMinus))
                        n.QuotePrice = value.NationalQuoteConfiguration.ConfigurationType == NationalQuoteConfigurationType.Percentage ?
                                     $"{(int)(dPercentMinus * (1 - argument.CountryPrice / 100))}" : (dPercentMinus * (1 - argument.CountryPrice / 100)).ToString();
                    break;
            }
        }

        /// <summary>
        /// Shows only the price as plain double text, or an empty string while no argument is set.
        /// </summary>
        public override string GetDisplayArgumnet()
        {
            if (base.Argument == null)
            {
                return string.Empty;
            }
            return base.Argument.CountryPrice.ToString();
        }
    }
}
