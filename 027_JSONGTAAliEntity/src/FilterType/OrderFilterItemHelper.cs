/*
 * Reads stored Ali filter items back into typed models. OrderFilterItemConverter picks the model
 * class from the item's FilterField and deserializes FilterJson into it through
 * ToFilterTypeModelOrDefault, so each listed field yields an instance even when its JSON is
 * missing. ToFilterTypeModel is the plain deserializer and returns default when there is no JSON.
 */
using JSON.GTA.Ali.Entity.Filter;
using Newtonsoft.Json;
using System;

namespace JSON.GTA.Ali.Entity.FilterType
{
    public static class OrderFilterItemHelper
    {
        /// <summary>
        /// The field kinds map to five shapes: StringArrayModel for plain lists, ContainsModel for
        /// include or exclude lists, IntervalModel for ranges, IntervalMaxModel for the order
        /// total, and IntValueModel for single counts.
        /// </summary>
        public static IOrderFilterType OrderFilterItemConverter(OrderFilterItem orderFilter)
        {
            // orderFilter is dereferenced here, so it must be non-null.
            switch (orderFilter.FilterField)
            {
                // The rule migration writes Shop items as a StringArrayModel, so they are read
                // back as the same type.
                case FilterFieldEnum.Shop:
                    return orderFilter.ToFilterTypeModelOrDefault<StringArrayModel>();

                case FilterFieldEnum.CountryCode:
                    return orderFilter.ToFilterTypeModelOrDefault<ContainsModel>();

                // The order total uses IntervalMaxModel because the migration side passes the
                // match-max flag only for this field.
                case FilterFieldEnum.OrderTotalPirce:
                    return orderFilter.ToFilterTypeModelOrDefault<IntervalMaxModel>();

                case FilterFieldEnum.ProductTotalWeight:
                    return orderFilter.ToFilterTypeModelOrDefault<IntervalModel>();

                case FilterFieldEnum.ProductTotalPrice:
                    return orderFilter.ToFilterTypeModelOrDefault<IntervalModel>();

                case FilterFieldEnum.ProductQuantity:
                    return orderFilter.ToFilterTypeModelOrDefault<IntervalModel>();

                case FilterFieldEnum.ShippingCost:
                    return orderFilter.ToFilterTypeModelOrDefault<IntervalModel>();

                case FilterFieldEnum.ReceiverCharCount:
                    return orderFilter.ToFilterTypeModelOrDefault<IntValueModel>();

                case FilterFieldEnum.ReceiverWord:
                    return orderFilter.ToFilterTypeModelOrDefault<IntValueModel>();

                case FilterFieldEnum.OrderFinishDay:
                    return orderFilter.ToFilterTypeModelOrDefault<IntervalModel>();

                case FilterFieldEnum.OrderOnlineStatus:
                    return orderFilter.ToFilterTypeModelOrDefault<ContainsModel>();

                case FilterFieldEnum.SendGoodsOperators:
                    return orderFilter.ToFilterTypeModelOrDefault<ContainsModel>();

                case FilterFieldEnum.ProductSkuCode:
                    return orderFilter.ToFilterTypeModelOrDefault<ContainsModel>();

                case FilterFieldEnum.PaymentMethodList:
                    return orderFilter.ToFilterTypeModelOrDefault<ContainsModel>();

                case FilterFieldEnum.ProductName:
                    return orderFilter.ToFilterTypeModelOrDefault<ContainsModel>();

                case FilterFieldEnum.ProductProperty:
                    return orderFilter.ToFilterTypeModelOrDefault<StringArrayModel>();

                case FilterFieldEnum.Mark:
                    return orderFilter.ToFilterTypeModelOrDefault<ContainsModel>();

                case FilterFieldEnum.Logistics:
                    return orderFilter.ToFilterTypeModelOrDefault<ContainsModel>();

                case FilterFieldEnum.LogisticsWay:
                    return orderFilter.ToFilterTypeModelOrDefault<ContainsModel>();

                case FilterFieldEnum.IsContainsNumber:
                    return orderFilter.ToFilterTypeModelOrDefault<StringArrayModel>();

                case FilterFieldEnum.LogisticsStatus:
                    return orderFilter.ToFilterTypeModelOrDefault<StringArrayModel>();

                case FilterFieldEnum.CommodityCharacteristics:
                    return orderFilter.ToFilterTypeModelOrDefault<StringArrayModel>();

                case FilterFieldEnum.IsAePlusOrder:
                    return orderFilter.ToFilterTypeModelOrDefault<StringArrayModel>();

                case FilterFieldEnum.ProductNameCn:
                    return orderFilter.ToFilterTypeModelOrDefault<ContainsModel>();

                case FilterFieldEnum.ProductNameEn:
                    return orderFilter.ToFilterTypeModelOrDefault<ContainsModel>();

                case FilterFieldEnum.BuyerInfoName:
                    return orderFilter.ToFilterTypeModelOrDefault<ContainsModel>();

                case FilterFieldEnum.RecipientAddress:
                    return orderFilter.ToFilterTypeModelOrDefault<ContainsModel>();

                case FilterFieldEnum.BlackList:
                    return orderFilter.ToFilterTypeModelOrDefault<StringArrayModel>();

                // Any field not listed above throws, so a new FilterFieldEnum value needs its own
                // case here.
                default:
                    throw new Exception("未处理该类型转换");
            }
        }

        /// <summary>
        /// A null item or a null or empty FilterJson returns default(T), which is null when T is a
        /// class; otherwise Newtonsoft deserializes the JSON into T.
        /// </summary>
        public static T ToFilterTypeModel<T>(this OrderFilterItem orderFilterItem) where T : IOrderFilterType
        {
            if (string.IsNullOrEmpty(orderFilterItem?.FilterJson))
                return default(T);

            return JsonConvert.DeserializeObject<T>(orderFilterItem.FilterJson);
        }

        /// <summary>
        /// The new() constraint lets a missing result be replaced with an empty instance, and JSON
        /// text "null" also deserializes to null and ends up here.
        /// </summary>
        public static T ToFilterTypeModelOrDefault<T>(this OrderFilterItem orderFilterItem) where T : IOrderFilterType, new()
        {
            var model = orderFilterItem.ToFilterTypeModel<T>();
            if (model == null)
                return new T();
            return model;
        }
    }
}
