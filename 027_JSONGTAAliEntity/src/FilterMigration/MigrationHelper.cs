/*
 * Converts legacy Ali template, condition and rule settings into the API contract's rule and
 * filter entities. ToRuleInfo copies a quick template, turns its shop addresses into RuleAddress
 * entries, builds a Normal filter from its conditions and then appends a Shop item for those
 * shops. The ToOrderFilter overloads produce Filter, combination and Intercept filters, and the
 * rule overload adds mark, tag and product events. The private GenItems turns each populated
 * condition into a serialized item through the OrderFilterItemHelper builders, and AppendIntoArry
 * drops the nulls they return for unset conditions.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.API.Contract.Entity.Filter;
using JSON.GTA.API.Contract.Entity.Print;
using JSON.GTA.Ali.Entity.Filter;
using JSON.GTA.Ali.Entity.FilterType;
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using OrderFilterItem = JSON.GTA.API.Contract.Entity.Filter.OrderFilterItem;

namespace JSON.GTA.Ali.Entity.FilterMigration
{
    public static class MigrationHelper
    {
        /// <summary>
        /// Priority and the nested filter's Sort both come from Weights, and IsRefund is true only
        /// when the undeliverable decision is ReturnToSeller.
        /// </summary>
        public static RuleInfo ToRuleInfo(this QuickTemplateInfo templateInfo)
        {
            var ruleInfo = new RuleInfo
            {
                IsEnable = templateInfo.IsEnable,
                Name = templateInfo.FileName,
                IsRefund = templateInfo.IsRefund== JSON.GTA.Entity.Warehouse.UndeliverableDecision.ReturnToSeller,
                IsPickup = templateInfo.IsPickup,
                CustomPackageWeight = templateInfo.CustomPackageWeight,
                DomesticLogisticsCompany = templateInfo.DomesticLogisticsCompany,
                DomesticLogisticsCompanyId = (int)templateInfo.DomesticLogisticsCompanyId,
                IsAneroidMarkup = templateInfo.IsAneroidMarkup,
                IsBreakable = templateInfo.IsBreakable,
                ContainsSpecialGoods = templateInfo.ContainsSpecialGoods,
                IsContainsBattery = templateInfo.IsContainsBattery,
                IsOnlyBattery = templateInfo.IsOnlyBattery,
                LogisticsServiceId = templateInfo.LogisticsServiceId,
                Priority = templateInfo.Weights,
                RuleAddresses = GenAddress(templateInfo.ShopAddressInfo),
                OrderFilter = GenFilter(templateInfo)
            };
            // The Shop item is appended after GenFilter has built the condition items, so it comes
            // last; with no shop addresses the filter carries no Shop restriction.
            if (ruleInfo.RuleAddresses.Any())
            {
                ruleInfo.OrderFilter.OrderFilterItems.Add(GenItems(ruleInfo.RuleAddresses));
            }
            return ruleInfo;
        }

        private static OrderFilterItem GenItems(List<RuleAddress> ruleAddresses)
        {
            // Shop ids become strings, and because no condition kind is passed, GenContainItem
            // wraps them in a StringArrayModel, so shops 5 and 8 give Datas ["5","8"].
            var data = ruleAddresses.Select(x => x.ShopId.ToString()).ToArray();
            return FilterFieldEnum.Shop.GenContainItem(data);
        }

        /// <summary>
        /// A null input returns null, and the rule overload below relies on that.
        /// </summary>
        public static OrderFilterInfo ToOrderFilter(this OrderFilterConditions info)
        {
            if (info == null) return null;
            var filter = new OrderFilterInfo
            {
                FilterType = JSON.GTA.API.Contract.Entity.Filter.FilterType.Filter,
                IsEnable = info.IsEnable,
                Name = info.FileName,
                IsOftened = info.Isoftened.GetValueOrDefault(),
                Sort = info.Sort,
                    OrderFilterItems = GenItems(info)
            };
            return filter;
        }

        /// <summary>
        /// The combination filter holds no conditions of its own, only the child filter ids that
        /// the caller supplies.
        /// </summary>
        public static CombinationFilterInfo ToOrderFilter(this OrderFilterConditionsMulti info, List<int> childIds)
        {
            if (info == null) return null;
            var filter = new CombinationFilterInfo()
            {
                IsEnable = info.IsEnable,
                Name = info.FileName,
                IsOftened = info.Isoftened.GetValueOrDefault(),
                Sort = info.Sort,
                FilterItems = childIds
            };
            return filter;
        }

        public static OrderFilterInfo ToOrderFilter(this AliOrderRules info)
        {
            // A rule whose OrderFilter is not an OrderFilterConditions casts to null, so the whole
            // conversion returns null.
            var filter = (info.OrderFilter as OrderFilterConditions).ToOrderFilter();
            if (filter == null) return null;
            // The rule's name and the Intercept type overwrite the values set by the conditions
            // overload.
            filter.Name = info.Name;
            filter.FilterType = JSON.GTA.API.Contract.Entity.Filter.FilterType.Intercept;
            var events = new List<OrderFilterEvent>();
            // Events are added in a fixed order: the mark note, then tags, then products, and each
            // one is skipped when its source is empty.
            if (!string.IsNullOrEmpty(info.Notes))
            {
                events.Add(new OrderFilterEvent { ActionType = EventType.Mark, Value = info.Notes });
            }
            if (info.Tags != null && info.Tags.Any())
            {
                // Tag sequence ids are joined with commas, so ids 3 and 7 give "3,7".
                events.Add(new OrderFilterEvent { ActionType = EventType.Tags, Value = string.Join(",", info.Tags.Select(x => x.SeqId)) });
            }
            if (info.Products != null && info.Products.Any())
            {
                // Each product is written as SkuId|Quantity and the products are joined with
                // commas, giving for example "A1|2,B3|1".
                events.Add(new OrderFilterEvent { ActionType = EventType.Products, Value = string.Join(",", info.Products.Select(x => $"{ x.SkuId}|{x.Quantity}")) });
            }
            filter.OrderFilterEvents = events;
            return filter;
        }

        private static List<RuleAddress> GenAddress(ShopAddress[] shopAddressInfo)
        {
            var addresses = new List<RuleAddress>();
            if (shopAddressInfo != null)
            {
                foreach (var item in shopAddressInfo)
                {
                    // RefundAddressId and SenderAddressId are read with .Value, so every address
                    // needs both set or Nullable throws InvalidOperationException.
                    addresses.Add(new RuleAddress
                    {
                        PickUpAddressId = item.PickUpAddressId,
                        RefundAddressId = item.RefundAddressId.Value,
                        SenderAddressId = item.SenderAddressId.Value,
                        ShopId = item.ShopId
                    });
                }
            }
            return addresses;
        }

        /// <summary>
        /// The conditions are read only when OrderFilter is an OrderFilterConditions; otherwise the
        /// filter gets an empty item list.
        /// </summary>
        private static OrderFilterInfo GenFilter(QuickTemplateInfo info)
        {
            var filter = new OrderFilterInfo
            {
                FilterType = JSON.GTA.API.Contract.Entity.Filter.FilterType.Normal,
                IsEnable = info.IsEnable,
                Name = info.FileName,
                IsOftened = false,
                Sort = info.Weights,
                OrderFilterItems = GenItems(info.OrderFilter as OrderFilterConditions)
            };
            return filter;
        }

        /// <summary>
        /// Items appear in the order of these calls, and each builder returns null for an empty
        /// list or an unset range, so the result lists only populated conditions.
        /// </summary>
        private static List<OrderFilterItem> GenItems(OrderFilterConditions orderFilter)
        {
            var items = new List<OrderFilterItem>();
            if (orderFilter == null) return items;
            FilterFieldEnum.CountryCode.GenContainItem(orderFilter.CountryCodes, orderFilter.SelectCountryFCKinds).AppendIntoArry(items);
            FilterFieldEnum.ProductSkuCode.GenContainItem(orderFilter.ProductSkuCodeList, orderFilter.SelectSkuCodeFCKinds).AppendIntoArry(items);
            FilterFieldEnum.PaymentMethodList.GenContainItem(orderFilter.PaymentMethodList, orderFilter.SelectPaymentMethodFCKinds).AppendIntoArry(items);
            FilterFieldEnum.ProductName.GenContainItem(orderFilter.ProductNameList, orderFilter.SelectProductNameFCKinds).AppendIntoArry(items);
            // Numeric id lists are turned into strings first, and a null list stays null through
            // ?. and is then skipped.
            FilterFieldEnum.Mark.GenContainItem(orderFilter.MarkIdList?.Select(x => x.ToString()).ToArray(), orderFilter.SelectMarkFCKinds).AppendIntoArry(items);
            FilterFieldEnum.Logistics.GenContainItem(orderFilter.LogisticsList, orderFilter.SelectLogistcFCKinds).AppendIntoArry(items);
            FilterFieldEnum.LogisticsWay.GenContainItem(orderFilter.LogisticsWayList, orderFilter.SelectSellerLogisticsWaysFCKinds).AppendIntoArry(items);
            FilterFieldEnum.OrderOnlineStatus.GenContainItem(orderFilter.OrderOnlineStatus?.Select(x => x.ToString()).ToArray(), orderFilter.SelectOrderStatusFCKinds).AppendIntoArry(items);
            FilterFieldEnum.SendGoodsOperators.GenContainItem(orderFilter.SendGoodsOperators?.Select(x => x.ToString()).ToArray(), orderFilter.SelectSendGoodsOperatorsFCKinds).AppendIntoArry(items);
            // With no condition kind passed, this builds a StringArrayModel instead of an include
            // or exclude ContainsModel.
            FilterFieldEnum.LogisticsStatus.GenContainItem(orderFilter.LogisticsStates?.Select(x => x.ToString()).ToArray()).AppendIntoArry(items);
            if (orderFilter.IsContainsNumber != null)
            {
                FilterFieldEnum.IsContainsNumber.GenContainItem(new string[] { orderFilter.IsContainsNumber.ToString() }).AppendIntoArry(items);
            }
            // ProductPropertyList is read without a null check, so it must be non-null here.
            FilterFieldEnum.CommodityCharacteristics.GenContainItem(orderFilter.ProductPropertyList.Select(x => x.ToString()).ToArray()).AppendIntoArry(items);
            // The range builders take the maximum first and then the minimum, and a range is
            // emitted only when at least one bound is positive.
            FilterFieldEnum.ProductTotalWeight.GenInvervalItem(orderFilter.MaxWeight, orderFilter.MinWeight).AppendIntoArry(items);
            FilterFieldEnum.ProductTotalPrice.GenInvervalItem(orderFilter.MaxCount, orderFilter.MinCount).AppendIntoArry(items);
            FilterFieldEnum.ShippingCost.GenInvervalItem(orderFilter.MaxShippingCost, orderFilter.MinShippingCost).AppendIntoArry(items);
            FilterFieldEnum.ProductQuantity.GenInvervalItem(orderFilter.MaxProductPrice, orderFilter.MinProductPrice).AppendIntoArry(items);
            FilterFieldEnum.OrderFinishDay.GenInvervalItem(orderFilter.MaxOrderFinishDay, orderFilter.MinOrderFinishDay).AppendIntoArry(items);
            // Only the order total passes the match-max flag, which makes it an IntervalMaxModel,
            // the same model the FilterType converter maps OrderTotalPirce to.
            FilterFieldEnum.OrderTotalPirce.GenInvervalItem(orderFilter.MaxPrice, orderFilter.MinPrice, orderFilter.IsMatchingMaxPrice).AppendIntoArry(items);

            FilterFieldEnum.ReceiverCharCount.GenIntItem(orderFilter.ReceiverCharCount).AppendIntoArry(items);
            FilterFieldEnum.ReceiverWord.GenIntItem(orderFilter.ReceiverWordCount).AppendIntoArry(items);

            return items;
        }

        /// <summary>
        /// Adds the item unless it is null, so a builder's null means no condition is added.
        /// </summary>
        public static void AppendIntoArry(this OrderFilterItem item, List<OrderFilterItem> list)
        {
            if (item != null)
            {
                list.Add(item);
            }
        }
    }
}
