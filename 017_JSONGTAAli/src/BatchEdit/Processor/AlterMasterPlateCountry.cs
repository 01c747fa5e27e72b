/*
 * Applies a numeric edit to selected region quotes of each product in a batch. Process acts only
 * when the product has quote items and its configuration type equals the argument's selected type.
 * It then picks items either by country, where the quote CountryCode equals a checked CountryName,
 * or by origin, where a value parsed from SkuPropertyIds equals a checked ship-from AttrValueId.
 * Each picked item goes to setPrice, which rewrites its QuotePrice string in place according to
 * SelectNumberEdit. The same product object is returned whether or not anything changed.
 */
using System;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Entity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.BLL;
using System.ComponentModel;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    class AlterMasterPlateCountry : ProcessorBase<AliProduct, AlterMasterPlateArgument>
    {
        public AlterMasterPlateCountry()
        {
            Category = "按规格属性区域定价";
        }
        #region ProcessorBase<AliProduct, AlterMasterPlateArgument> 成员

        public override string Title
        {
            get { return "仅按国家修改"; }
        }

        public override string DataTemplateKey
        {
            get { return "AlterMasterPlateCountry"; }
        }

        /// <summary>
        /// Each new processor starts from a freshly built argument, with all countries and origins
        /// unchecked.
        /// </summary>
        protected override AlterMasterPlateArgument GetArgumentDefault()
        {
            return new AlterMasterPlateArgument();
        }

        protected override AliProduct Process(AliProduct value, AlterMasterPlateArgument argument)
        {
            // Products with no configuration, a null item list or an empty one are returned
            // untouched.
            if (value?.NationalQuoteConfiguration?.NewNationalQuotes != null &&
                value.NationalQuoteConfiguration.NewNationalQuotes.Any())
            {
                // A product whose configuration type differs from the selected one is skipped, so
                // a Percentage edit never touches quotes of another type.
                if (value.NationalQuoteConfiguration.ConfigurationType == argument.SelectNationalQuoteType)
                {
                    foreach (var n in value.NationalQuoteConfiguration.NewNationalQuotes)
                    {
                        if (argument.SelectUpdateItem == SelectUpdateType.NationalQuote)
                        {
                            // If the same name is checked twice, setPrice runs twice on one item;
                            // with Plus 5, a quote of 10 becomes 20.
                            foreach (var item in argument.CountryCodes.FindAll(x => x.CheckedCountry == true))
                            {
                                if (n.CountryCode == item.CountryName)
                                {
                                    setPrice(value, argument, n);
                                }
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrWhiteSpace(n.SkuPropertyIds))
                            {
                                // Entries are separated by line breaks. A CRLF pair leaves an
                                // empty entry between its two characters, and that entry cannot
                                // match below.
                                var skuproAttr = n.SkuPropertyIds?.Split('\r', '\n');
                                string skuPro = string.Empty;
                                if (skuproAttr.IsEmptyAndGreaterThanZero())
                                {
                                    foreach (var skuAttr in skuproAttr)
                                    {
                                        var skuPros = skuAttr?.Split(':');
                                        if (skuPros.IsEmptyAndGreaterThanZero())
                                        {
                                            // Only the entry whose key is 200007763 supplies the
                                            // origin value, so a line "200007763:X" gives skuPro
                                            // "X". If several lines carry that key, the last one
                                            // wins.
                                            if (skuPros[0] == "200007763")
                                            {
                                                skuPro = skuPros[1];
                                            }
                                        }
                                    }
                                }

                                // Items without that key leave skuPro empty and are not edited.
                                if (!string.IsNullOrWhiteSpace(skuPro))
                                {
                                    foreach (var item in argument.ShipFroms.FindAll(x => x.CheckedCountry == true))
                                    {
                                        // The comparison uses the decimal text of AttrValueId, so
                                        // the SKU value must match it exactly, with no padding or
                                        // spaces.
                                        if (skuPro == item.AttrValueId.ToString())
                                        {
                                            setPrice(value, argument, n);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Rewrites n.QuotePrice according to the selected operation. For Percentage configurations
        /// each result is cast to int, which truncates toward zero; other types keep the double
        /// result as text. Every operation except Replace parses the old quote with double.TryParse
        /// and leaves the item unchanged when it is not a number.
        /// </summary>
        static void setPrice(AliProduct value, AlterMasterPlateArgument argument, NewNationalQuoteConfigurationItem n)
        {
            switch (argument.SelectNumberEdit)
            {
                case NumberEditType.Replace:
                    // Replace ignores the old quote: 12.9 is written as "12" for Percentage and as
                    // "12.9" otherwise.
                    n.QuotePrice =
                        value.NationalQuoteConfiguration.ConfigurationType == NationalQuoteConfigurationType.Percentage
                            ? ((int) argument.CountryPrice).ToString()
                            : argument.CountryPrice.ToString();
                    break;
                case NumberEditType.Plus:
                    double quotePrice1;
                    if (double.TryParse(n.QuotePrice, out quotePrice1))
                    {
                        // Example: quote "10" plus 2.5 gives 12.5, written as "12" for Percentage
                        // and as "12.5" otherwise.
                        n.QuotePrice =
                            value.NationalQuoteConfiguration.ConfigurationType == NationalQuoteConfigurationType.Percentage
                                ? ((int) (quotePrice1 + argument.CountryPrice)).ToString()
                                : (quotePrice1 + argument.CountryPrice).ToString();
                    }
                    break;
                case NumberEditType.Minus:
                    double quotePrice2;
                    if (double.TryParse(n.QuotePrice, out quotePrice2))
                    {
                        // Example: quote "3" minus 6.5 gives -3.5, written as "-3" for Percentage
                        // because the cast truncates toward zero.
                        n.QuotePrice =
                            value.NationalQuoteConfiguration.ConfigurationType == NationalQuoteConfigurationType.Percentage
                                ? ((int) (quotePrice2 - argument.CountryPrice)).ToString()
                                : (quotePrice2 - argument.CountryPrice).ToString();
                    }
                    break;
                case NumberEditType.Multiply:
                    double quotePrice3;
                    if (double.TryParse(n.QuotePrice, out quotePrice3))
                    {
                        // Example: quote "15" times 2.5 gives 37.5, written as "37" for
                        // Percentage.
                        n.QuotePrice =
                            value.NationalQuoteConfiguration.ConfigurationType == NationalQuoteConfigurationType.Percentage
                                ? ((int) (quotePrice3*argument.CountryPrice)).ToString()
                                : (quotePrice3*argument.CountryPrice).ToString();
                    }
                    break;
                case NumberEditType.Division:
                    double quotePrice4;
                    if (double.TryParse(n.QuotePrice, out quotePrice4))
                    {
                        // CountryPrice is the divisor; for example, quote "25" divided by 2 gives
                        // 12.5, written as "12" for Percentage.
                        n.QuotePrice =
                            value.NationalQuoteConfiguration.ConfigurationType == NationalQuoteConfigurationType.Percentage
                                ? ((int) (quotePrice4/argument.CountryPrice)).ToString()
                                : (quotePrice4/argument.CountryPrice).ToString();
                    }
                    break;
                case NumberEditType.PercentPlus:
                    double quotePrice5;
                    if (double.TryParse(n.QuotePrice, out quotePrice5))
                    {
                        // Here CountryPrice is a percent: quote 200 with 25 gives 200 * 1.25 =
                        // 250.
                        n.QuotePrice = value.NationalQuoteConfiguration.ConfigurationType ==
                                       NationalQuoteConfigurationType.Percentage
                            ? ((int) (quotePrice5*(1 + argument.CountryPrice/100))).ToString()
                            : (quotePrice5*(1 + argument.CountryPrice/100)).ToString();
                    }
                    break;
                case NumberEditType.PercentMinus:
                    double quotePrice6;
                    if (double.TryParse(n.QuotePrice, out quotePrice6))
                    {
                        // Example: quote 200 with 25 gives 200 * 0.75 = 150; with 150 the result
                        // is 200 * -0.5 = -100.
                        n.QuotePrice = value.NationalQuoteConfiguration.ConfigurationType ==
                                       NationalQuoteConfigurationType.Percentage
                            ? ((int) (quotePrice6*(1 - argument.CountryPrice/100))).ToString()
                            : (quotePrice6*(1 - argument.CountryPrice/100)).ToString();
                    }
                    break;
                // Any other operation leaves the quote unchanged.
                default:
                    break;
            }
        }

        public override string GetDisplayArgumnet()
        {
            // Shows the operation's display name, a colon and the amount, such as the Plus name
            // followed by ":5". It is empty when no argument is set.
            if (Argument == null) return string.Empty;
            return string.Format("{0}:{1}", DisplayHelper.GetDisplayName(Argument.SelectNumberEdit),
                Argument.CountryPrice);
        }

        #endregion
    }
}
