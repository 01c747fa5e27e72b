/*
 * Builds a readable summary of one saved order filter from a multi-binding of its field type name
 * and its JSON parameters. The pair is wrapped in an OrderFilterItemModel and handed to
 * OrderFilterItemHelper, which returns a typed filter model. The switch casts that model to the
 * type its field uses and maps stored ids or enum names to display text from app-wide lookups.
 * Contains-type filters get an include or exclude prefix before a list joined by full-width
 * commas. Yes/no filters yield a single phrase.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Entity.Filter;
using JSON.GTA.Entity.FilterType;
using System;
using System.Linq;
using System.Windows.Data;
using AliOrderOnlineStatus = JSON.GTA.Ali.Entity.AliOrderState;
using AliSendGoodsOperator = JSON.GTA.Ali.Entity.SendGoodsOperator;
using LogisticsState = JSON.GTA.Ali.Entity.LogisticsState;


namespace JSON.GTA.Converter
{
    /// <summary>
    /// OrderFilterItemModel[过滤类型，过滤参数]转换器
    /// </summary>
    [ValueConversion(typeof(string), typeof(string))]
    public class OrderFilterItemConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Exactly two bindings are needed, and any other count gives an empty string. The
            // first binding has to be a FilterFieldType name, or Enum.Parse throws.
            if (values != null && values.Length == 2) {
                OrderFilterItemModel oriModel = new OrderFilterItemModel() {
                    FilterField = (FilterFieldType)Enum.Parse(typeof(FilterFieldType), values[0].ToString()),
                    FilterJson = values[1].ToString()
                };

                // The helper picks the concrete model from FilterField, and each case below uses
                // an as-cast that relies on getting the type it expects.
                IOrderFilterInterface model = OrderFilterItemHelper.OrderFilterItemConverter(oriModel);

                switch (oriModel.FilterField) {
                    case FilterFieldType.ShopId:
                         StringArrayTypeModel shopIdMode = model as StringArrayTypeModel;
                        var shopNames = new System.Collections.Generic.List<string>();
                        // Each stored shop id is parsed as an int and looked up among the
                        // associated shops; an unknown id is shown as the raw id, so the summary
                        // still lists it.
                        foreach (var item in shopIdMode.Datas)
                        {
                            var shop = AppContext.AssociatedShops.FirstOrDefaultForThread(s => s.ShopId == int.Parse(item));
                            if (shop != null)
                            {
                                shopNames.Add(shop.Nickname);
                            }
                            else {
                                shopNames.Add(item);
                            }
                        }
                        return string.Join("，", shopNames)??"";

                    case FilterFieldType.Country:
                        var countryMode = model as ContainsTypeModel;
                        var countryCodes = new System.Collections.Generic.List<string>();
                        foreach (var item in countryMode.Datas) {
                            // Each country code goes through the CountryCodeBll indexer, and the
                            // entry's CnName is shown.
                            countryCodes.Add(JSON.GTA.BLL.CountryCodeBll.EnsureInstance()[item].CnName);
                        }
                        if (countryMode.IsContains) return "包含 | " + string.Join("，", countryCodes);
                        else return "不包含 | " + string.Join("，", countryCodes);

                    case FilterFieldType.OnlineStatus:
                        var onlineStatusMode = model as ContainsTypeModel;
                        var onlineStatus = new System.Collections.Generic.List<string>();
                        foreach (var item in onlineStatusMode.Datas) {
                            // Stored values are member names of the Ali order state enum, and each
                            // is parsed and replaced by its display name.
                            onlineStatus.Add(DisplayHelper.GetDisplayName((AliOrderOnlineStatus)Enum.Parse(typeof(AliOrderOnlineStatus), item)));
                        }
                        if (onlineStatusMode.IsContains) return "包含 | " + string.Join("，", onlineStatus);
                        else return "不包含 | " + string.Join("，", onlineStatus);

                    case FilterFieldType.SendGoodsOperators:
                        var sendGoodsMode = model as ContainsTypeModel;
                        var sendGoods = new System.Collections.Generic.List<string>();
                        foreach (var item in sendGoodsMode.Datas) {
                            // Send-goods operators use the same name-to-display-name mapping as
                            // online status.
                            sendGoods.Add(DisplayHelper.GetDisplayName((AliSendGoodsOperator)Enum.Parse(typeof(AliSendGoodsOperator), item)));
                        }
                        if (sendGoodsMode.IsContains) return "包含 | " + string.Join("，", sendGoods);
                        else return "不包含 | " + string.Join("，", sendGoods);

                    case FilterFieldType.Mark:
                        var markMode = model as ContainsTypeModel;
                        // Marks are matched by their SeqId text, and the result follows the order
                        // of the mark list, not the stored ids. Ids with no matching mark are
                        // dropped.
                        var marks = BLL.MarkBLL.Instance.Items.Where(m => (markMode.Datas as System.Collections.Generic.List<string>).Contains(m.SeqId.ToString())).ToArray();
                        if (markMode.IsContains) return "包含 | " + string.Join("，", marks.Select(s => s.DisplayTitle));
                        else return "不包含 | " + string.Join("，", marks.Select(s => s.DisplayTitle));

                    case FilterFieldType.Logistics:
                        var logisticsMode = model as ContainsTypeModel;
                        // Logistics and SellerLogistics both read the online account's list of
                        // logistics ways and show each match with its ToString.
                        var logistics = AppContext.OnlineAccount.AliLogisticsWays.Where(l => (logisticsMode.Datas as System.Collections.Generic.List<string>).Contains(l.SeqId.ToString()));
                        if (logisticsMode.IsContains) return "包含 | " + string.Join("，", logistics.Select(s => s.ToString()));
                        else return "不包含 | " + string.Join("，", logistics.Select(s => s.ToString()));

                    case FilterFieldType.SellerLogistics:
                        var logisticsWayMode = model as ContainsTypeModel;
                        var logisticsWays = AppContext.OnlineAccount.AliLogisticsWays.Where(l => (logisticsWayMode.Datas as System.Collections.Generic.List<string>).Contains(l.SeqId.ToString()));
                        if (logisticsWayMode.IsContains) return "包含 | " + string.Join("，", logisticsWays.Select(s => s.ToString()));
                        else return "不包含 | " + string.Join("，", logisticsWays.Select(s => s.ToString()));

                    case FilterFieldType.LogisticsStatus:
                        // Logistics status lists display names without an include or exclude
                        // prefix.
                        var CommonStatusMode = model as StringArrayTypeModel;
                        var CommonStatus = new System.Collections.Generic.List<string>();
                        foreach (var item in CommonStatusMode.Datas)
                        {
                            CommonStatus.Add(DisplayHelper.GetDisplayName((LogisticsState)Enum.Parse(typeof(LogisticsState), item)));
                        }
                        return string.Join("，", CommonStatus)??"";

                    case FilterFieldType.HandlerContainsNumber:
                        var numberMode = model as StringArrayTypeModel;
                        // Missing or empty data breaks out of the switch, so the method returns an
                        // empty string.
                        if (numberMode.Datas?.Any()??false) {
                            // The first datum is read as a code first: 1, 2 and 3 pick the phrases
                            // for contains a number, contains no number, and first character is a
                            // number. Any other value is then read as a boolean.
                            var type = numberMode.Datas.FirstOrDefault()?.ToInt32();
                            if (type.HasValue)
                                switch (type.Value)
                                {
                                    case 1: return "包含数字";
                                    case 2: return "不包含数字";
                                    case 3: return "首字母为数字";
                                    default:
                                        break;
                                }
                            var IsContainsNumber = numberMode.Datas.FirstOrDefault()?.ToBoolean();
                            if (IsContainsNumber.HasValue) {
                                return IsContainsNumber.Value ? "包含数字" : "不包含数字";
                            }
                        } 
                        break;

                    case FilterFieldType.IsAePlusOrder:
                        var IsAEPlusOrderMode = model as StringArrayTypeModel;
                        if (IsAEPlusOrderMode.Datas?.Any()??false) {
                            // Only the first datum counts, and if it is not a boolean the result
                            // is an empty string.
                            var IsAEPlusOrder = IsAEPlusOrderMode.Datas.FirstOrDefault()?.ToBoolean();
                            if (IsAEPlusOrder == true) return "AEPlus订单";
                            if (IsAEPlusOrder == false) return "非AEPlus订单";
                        }
                        break;

                    case FilterFieldType.IsTrsOrder:
                        var IsTrsOrderMode = model as StringArrayTypeModel;
                        if (IsTrsOrderMode.Datas?.Any() ?? false)
                        {
                            var IsTrsOrder = IsTrsOrderMode.Datas.FirstOrDefault()?.ToBoolean();
                            // A plain yes or no is returned, and data that is not a boolean again
                            // ends as an empty string.
                            if (IsTrsOrder == true) return "是";
                            if (IsTrsOrder == false) return "否";
                        }
                        break;

                    case FilterFieldType.IsMarketingOrder:
                        var IsMarketingOrderMode = model as ContainsTypeModel;
                        var IsMarketingOrder = new System.Collections.Generic.List<string>();
                        // Marketing values are listed exactly as stored, with no lookup.
                        foreach (var item in IsMarketingOrderMode.Datas) {
                            IsMarketingOrder.Add(item);
                        }
                        if (IsMarketingOrderMode.IsContains) return "包含 | " + string.Join("，", IsMarketingOrder);
                        else return "不包含 | " + string.Join("，", IsMarketingOrder);
                    default:
                        // A field without a case of its own falls back to the model's ToString.
                        return model.ToString();
                }
            }
            return string.Empty;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
