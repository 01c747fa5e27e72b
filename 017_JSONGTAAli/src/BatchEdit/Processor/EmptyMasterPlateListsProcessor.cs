/*
 * Clears pricing data on an AliProduct in one of two modes chosen by argument.SelectUpdateItem.
 * The NationalQuote mode removes, from both the new and old quote lists, every quote whose
 * CountryCode matches a selected item. The other mode walks NewNationalQuotes and reads one SKU
 * property value from each SkuPropertyIds text. It then nulls QuotePrice where that value matches
 * a checked ship-from AttrValueId. VerifyArgument requires a selection for whichever mode is
 * active, and the constructor's type string only sets the inherited Category label.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using System.Linq;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    /// <summary>
    /// 制空发货地 需选择
    /// 自动更新到制空过的区域
    /// </summary>
    internal class EmptyMasterPlateListsProcessor : ProcessorBase<AliProduct, EmptyMasterPlateArgument>
    {
        /// <summary>
        /// "New" gives the spec-attribute area pricing category; any other string, null included,
        /// gives the country area pricing one.
        /// </summary>
        public EmptyMasterPlateListsProcessor(string type) {
            if (type == "New")
            {
                this.Category = "按规格属性区域定价";
            }
            else
            {
                this.Category = "按国家区域定价";

            }
        }
        public override string DataTemplateKey
        {
            get
            {
                return "EmptyMasterPlateDataTemplate";
            }
        }
        public override string Title
        {
            get
            {
                return "清空";
            }
        }
        protected override EmptyMasterPlateArgument GetArgumentDefault()
        {
            return new EmptyMasterPlateArgument();
        }
        /// <summary>
        /// Null means the argument is accepted; otherwise the message names what still has to be
        /// selected for the current mode.
        /// </summary>
        protected override string VerifyArgument(EmptyMasterPlateArgument argument)
        {
            if (argument.SelectUpdateItem == SelectUpdateType.NationalQuote)
            {
                if (argument.SelectedItems == null || !argument.SelectedItems.OfType<string>().IsEmptyAndGreaterThanZero())
                {
                    return "请选择需要清空的调价区域";
                }
            }
            else
            {
                if (!argument.ShipFroms.Where(s => s.CheckedCountry).IsEmptyAndGreaterThanZero())
                {
                    return "请选择需要清空的发货地";
                }
            }
            return null;
        }
        protected override AliProduct Process(AliProduct value, EmptyMasterPlateArgument argument)
        {
            if (argument.SelectUpdateItem == SelectUpdateType.NationalQuote)
            {
                // Items are compared by ToString(), so selecting "US" removes every quote with
                // CountryCode "US" from both lists.
                foreach (var item in argument.SelectedItems)
                {
                    #region 原有清空逻辑
                    if (value.NationalQuoteConfiguration.NewNationalQuotes.IsEmptyAndGreaterThanZero())
                    {
                        value.NationalQuoteConfiguration.NewNationalQuotes.RemoveAllForThread(o => o.CountryCode == item.ToString());
                    }

                    if (value.NationalQuoteConfiguration.OldNationalQuotes.IsEmptyAndGreaterThanZero())
                    {
                        value.NationalQuoteConfiguration.OldNationalQuotes.RemoveAllForThread(o => o.CountryCode == item.ToString());
                    }
                    #endregion
                }
            }
            else
            {
                if (value?.NationalQuoteConfiguration?.NewNationalQuotes != null && value.NationalQuoteConfiguration.NewNationalQuotes.Any())
                {
                    foreach (var item in value.NationalQuoteConfiguration.NewNationalQuotes)
                    {
                        if (!string.IsNullOrWhiteSpace(item.SkuPropertyIds))
                        {
                            // SkuPropertyIds holds one "id:value" pair per line;
                            // "14:29\n200007763:5" yields md = "5". Splitting on CR and LF
                            // separately leaves empty pieces for "\r\n", and those never match the
                            // id.
                            var skuIds = item.SkuPropertyIds?.Split(new char[] { '\r', '\n' });
                            string md = string.Empty;
                            if (skuIds.IsEmptyAndGreaterThanZero()) 
                            {
                                foreach (var skuId in skuIds)
                                {
                                    var ids = skuId?.Split(':');
                                    if (ids.IsEmptyAndGreaterThanZero() && ids[0] == "200007763")
                                    {
                                        // If several lines carry the id, the last one wins.
                                        md = ids[1];
                                    }
                                }
                            }
                            if (!string.IsNullOrWhiteSpace(md))
                            {
                                var selects = argument.ShipFroms.FindAll(x => x.CheckedCountry);
                                foreach (var select in selects)
                                {
                                    // AttrValueId is compared as text, so a numeric 5 matches "5".
                                    if (md == select.AttrValueId.ToString())
                                    {
                                        // Only the price is cleared, and the quote entry stays in
                                        // the list.
                                        item.QuotePrice = null;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // The same product instance is returned after being changed in place.
            return value;
        }
    }
}
