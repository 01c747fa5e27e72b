/*
 * Builds the one-line text shown for a saved order filter from two bound values: the filter field
 * name and its JSON payload. OrderFilterItemHelper turns these into a detail model, and the field
 * then picks how that model is read. Shop IDs, country codes, enum names and mark or logistics
 * sequence IDs are looked up in shared application data and joined with a full-width comma.
 * Contains-style filters get an include or exclude prefix. Conversion back is not supported.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Entity.Filter;
using JSON.GTA.Ali.Entity.FilterType;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace JSON.GTA.Ali.Converter
{
    public class OrderFilterItemConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any other count of values, or a null array, falls through to an empty string.
            // values[0] must be a FilterFieldEnum name, or Enum.Parse throws.
            if (values != null && values.Length == 2)
            {
                var orderFilterItem = new OrderFilterItem()
                {
                    FilterField = (FilterFieldEnum)Enum.Parse(typeof(FilterFieldEnum), values[0].ToString()),
                    FilterJson = values[1].ToString()
                };
                // The cases below read the detail with an `as` cast, so the helper must return a
                // StringArrayModel or ContainsModel matching each field, or the cast is null and
                // reading Datas throws.
                var orderFilterItemDetail = OrderFilterItemHelper.OrderFilterItemConverter(orderFilterItem);
                switch (orderFilterItem.FilterField)
                {
                    case FilterFieldEnum.QueAccount:
                        StringArrayModel stringArrayShopModel = orderFilterItemDetail as StringArrayModel;

                        List<string> shopNames = new List<string>();

                        foreach (var item in stringArrayShopModel.Datas)
                        {
                            // Each entry is parsed with int.Parse to match a ShopId, so a
                            // non-numeric entry throws FormatException. An ID with no associated
                            // shop shows the raw ID, so the number of names always equals the
                            // number of entries.
                            var shop = AppContext.AssociatedShops.FirstOrDefaultForThread(s => s.ShopId == int.Parse(item));
                            if (shop != null)
                            {
                                shopNames.Add(shop.Nickname);
                            }
                            else
                            {
                                shopNames.Add(item);
                            }
                        }
                        return string.Join("，", shopNames) ?? string.Empty;
                    case FilterFieldEnum.Country:
                        ContainsModel containsCountryMode = orderFilterItemDetail as ContainsModel;
                        List<string> countryNames = new List<string>();
                        foreach (var item in containsCountryMode.Datas)
                        {
                            // Each code goes through the CountryCodeBll indexer and shows its
                            // CnName. For example, two codes with IsContains true give "包含 | "
                            // followed by both names separated by "，".
                            countryNames.Add(CountryCodeBll.EnsureInstance()[item].CnName);

                        }
                        if (containsCountryMode.IsContains)
                        {
                            return $"包含 | {string.Join("，", countryNames)}";
                        }
                        else
                        {
                            return $"不包含 | {string.Join("，", countryNames)}";
                        }
                    case FilterFieldEnum.OrderState:
                        ContainsModel containsOrderStateMode = orderFilterItemDetail as ContainsModel;
                        List<string> orderStateNames = new List<string>();
                        foreach (var item in containsOrderStateMode.Datas)
                        {
                            // Entries are AliOrderState names, or numeric strings, which
                            // Enum.Parse also accepts. Each one is shown by its display name.
                            orderStateNames.Add(DisplayHelper.GetDisplayName((AliOrderState)Enum.Parse(typeof(AliOrderState), item)));

                        }
                        if (containsOrderStateMode.IsContains)
                        {
                            return $"包含 | {string.Join("，", orderStateNames)}";
                        }
                        else
                        {
                            return $"不包含 | {string.Join("，", orderStateNames)}";
                        }
                    case FilterFieldEnum.SendGoodsOperator:
                        ContainsModel containsMode = orderFilterItemDetail as ContainsModel;
                        List<string> names = new List<string>();
                        foreach (var item in containsMode.Datas)
                        {
                            names.Add(DisplayHelper.GetDisplayName((SendGoodsOperator)Enum.Parse(typeof(SendGoodsOperator), item)));
                        }
                        if (containsMode.IsContains)
                        {
                            return $"包含 | {string.Join("，", names)}";
                        }
                        else
                        {
                            return $"不包含 | {string.Join("，", names)}";
                        }

                    case FilterFieldEnum.Marks:
                        ContainsModel markMode = orderFilterItemDetail as ContainsModel;
                        // Unlike the shop case, mark IDs with no matching mark are dropped
                        // silently. The output follows the order of MarkBLL items, not the order
                        // of the stored IDs.
                        var markInfo = MarkBLL.Instance.Items.Where(m => markMode.Datas.Contains(m.SeqId.ToString())).ToArray();

                        if (markMode.IsContains)
                        {
                            return "包含 | " + string.Join("，", markInfo.Select(s => s.DisplayTitle));

                        }
                        else
                        {
                            return "不包含 | " + string.Join("，", markInfo.Select(s => s.DisplayTitle));
                        }

                    case FilterFieldEnum.Logistics:
                        ContainsModel logisticsMode = orderFilterItemDetail as ContainsModel;
                        // Matches sequence IDs against every known logistics entry. Each match is
                        // shown through its own ToString, and unmatched IDs are dropped.
                        var logisticsInfo = LogisticsBLL.EnsureInstance().AllLogisticses.Where(l => logisticsMode.Datas.Contains(l.SeqId.ToString()));


                        if (logisticsMode.IsContains)
                        {
                            return "包含 | " + string.Join("，", logisticsInfo.Select(s => s.ToString()));

                        }
                        else
                        {
                            return "不包含 | " + string.Join("，", logisticsInfo.Select(s => s.ToString()));
                        }
                    case FilterFieldEnum.LogisticsWay:
                        ContainsModel logisticsWayMode = orderFilterItemDetail as ContainsModel;
                        // Uses the same lookup against AllLogisticses as the Logistics case, so
                        // both fields show matched entries the same way.
                        var logisticsWayInfo = LogisticsBLL.EnsureInstance().AllLogisticses.Where(l => logisticsWayMode.Datas.Contains(l.SeqId.ToString()));


                        if (logisticsWayMode.IsContains)
                        {
                            return "包含 | " + string.Join("，", logisticsWayInfo.Select(s => s.ToString()));

                        }
                        else
                        {
                            return "不包含 | " + string.Join("，", logisticsWayInfo.Select(s => s.ToString()));
                        }

                    case FilterFieldEnum.LogisticsState:
                        // A plain list of LogisticsState names with no include or exclude prefix.
                        StringArrayModel logisticsStateMode = orderFilterItemDetail as StringArrayModel;
                        List<string> logisticsStateNames = new List<string>();
                        foreach (var item in logisticsStateMode.Datas)
                        {
                            logisticsStateNames.Add(DisplayHelper.GetDisplayName((LogisticsState)Enum.Parse(typeof(LogisticsState), item)));

                        }
                        return string.Join("，", logisticsStateNames) ?? string.Empty;
                    case FilterFieldEnum.Number:
                        StringArrayModel numberMode = orderFilterItemDetail as StringArrayModel;

                        // Only the first entry is read. Codes 1, 2 and 3 mean contains digits, no
                        // digits, and first character is a digit. If the entry does not yield one
                        // of these codes, it is tried again as a boolean.
                        if (numberMode.Datas != null && numberMode.Datas.Any())
                        {
                            var val = numberMode.Datas.FirstOrDefault()?.ToInt32();
                            if (val != null)
                            {
                                switch (val)
                                {
                                    case 1:
                                        return "包含数字";
                                    case 2:
                                        return "不包含数字";
                                    case 3:
                                        return "首字母为数字";
                                }
                            }

                            var valBool = numberMode.Datas.FirstOrDefault()?.ToBoolean();
                            if (valBool != null)
                            {
                                if (valBool == true)
                                {
                                    return "包含数字";
                                }
                                else
                                {
                                    return "不包含数字";
                                }
                            }
                        }
                        // When nothing matches, including an empty Datas, execution leaves the
                        // switch and reaches the final empty-string return.
                        break;
                    case FilterFieldEnum.IsAE:
                        StringArrayModel numberModeIsAE = orderFilterItemDetail as StringArrayModel;

                        if (numberModeIsAE.Datas != null && numberModeIsAE.Datas.Any())
                        {
                            // A true first entry means an AEPlus order and false means not. Any
                            // other result falls through to an empty string.
                            var val = numberModeIsAE.Datas.FirstOrDefault()?.ToBoolean();
                            if (val == true)
                            {
                                return "AEPlus订单";
                            }
                            else
                            if (val == false)
                            {
                                return "非AEPlus订单";
                            }
                        }
                        break;
                    case FilterFieldEnum.IsUsPreferential:
                        StringArrayModel isUsPreferentialModel = orderFilterItemDetail as StringArrayModel;

                        if (isUsPreferentialModel.Datas != null && isUsPreferentialModel.Datas.Any())
                        {
                            // The first entry, read as a boolean, shows as yes or no. Any other
                            // result, or an empty list, gives an empty string.
                            var val = isUsPreferentialModel.Datas.FirstOrDefault()?.ToBoolean();
                            if (val == true)
                            {
                                return "是";
                            }
                            else
                            if (val == false)
                            {
                                return "否";
                            }
                        }
                        break;
                    default:
                        // Any field without its own case shows the detail model's own ToString.
                        return orderFilterItemDetail.ToString();
                }
            }
            return string.Empty;
        }


        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
