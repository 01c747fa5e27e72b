/*
 * Edits one order filter rule through data binding. The constructor converts an
 * OrderFilterItemModel into a typed filter model, and SetValue copies that model's stored strings
 * into bindable properties chosen by the rule's FilterFieldType. The view edits those properties,
 * and each setter raises PropertyChanged. GetValue then writes the edited state back into the same
 * FilterItem object as strings, plus an IsContains flag for contains-style rules. Each field type
 * uses its own subset of properties, so GetValue relies on collections that SetValue created for
 * the same FilterType.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Entity.Filter;
using JSON.GTA.Entity.FilterType;

#endregion

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// Implements INotifyPropertyChanged for bindings and IDataErrorInfo for the range check. Most
    /// properties matter only for one group of FilterFieldType values and stay null for the others.
    /// </summary>
    public class EditFilterItemViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Builds the editor for one stored rule. filterItem must be non-null, because its
        /// FilterField is read on the first lines.
        /// </summary>
        public EditFilterItemViewModel(OrderFilterItemModel filterItem)
        {
            // Contains is set first so that a rule with no stored data, or a case that never reads
            // a condition, opens with Contains selected. Cases that find data override it from
            // IsContains.
            SelectFilterCondition = JSON.GTA.API.Contract.FilterConditionKinds.Contains;
            // FilterType has to be set before SetValue runs, because both SetValue and GetValue
            // switch on it.
            FilterType = filterItem.FilterField;
            // FilterItem is the object that SetValue reads and GetValue writes into. Its concrete
            // type must match the type each case casts to: a failed 'as' cast yields null, and the
            // Datas access that follows then throws NullReferenceException.
            FilterItem = OrderFilterItemHelper.OrderFilterItemConverter(filterItem);
            SetValue();
        }

        /// <summary>
        ///     绑定值.
        /// </summary>
        private void SetValue()
        {
            // Each case reads FilterItem through the model type for its field. When Datas is null
            // or empty, the case leaves its properties at their defaults (null, or the fresh empty
            // collection it creates), so the editor opens with nothing selected.
            switch (FilterType)
            {
                    #region 店铺名称

                case FilterFieldType.ShopId:
                    var shopMode = FilterItem as StringArrayTypeModel;
                    if (shopMode.Datas != null && shopMode.Datas.Any())
                    {
                        // Keeps only associated shops whose ShopId text appears in the stored ids.
                        // Example: stored ids "12" and "40" against shops 12 and 33 select shop 12
                        // only, and 40 is dropped. The result is a deferred LINQ query, so it is
                        // evaluated again each time it is enumerated.
                        SelectShops = AppContext.AssociatedShops
                            .Where(s => shopMode.Datas.Contains(s.ShopId.ToString()));
                    }
                    break;

                    #endregion

                    #region 使用此模式，绑定的值的类型。Datas:国家Id。

                case FilterFieldType.Country:
                    var countryMode = FilterItem as ContainsTypeModel;
                    // Created even when no codes are stored, because GetValue calls
                    // FilterCountries.Any() for this field type.
                    FilterCountries = new ObservableCollection<CountryCode>();
                    if (countryMode.Datas != null && countryMode.Datas.Any())
                    {
                        // The stored IsContains flag becomes the selected condition only when
                        // codes exist. Otherwise the constructor's Contains default stays in
                        // place.
                        SelectFilterCondition = countryMode.IsContains
                            ? JSON.GTA.API.Contract.FilterConditionKinds.Contains
                            : JSON.GTA.API.Contract.FilterConditionKinds.DoesNotContain;
                        // Stored codes that are absent from CountryCodeBll's list are not shown,
                        // so GetValue will not write them back.
                        FilterCountries.AddRangeForThread(
                            CountryCodeBll.EnsureInstance().CountryCodes.Where(
                                s => countryMode.Datas.Contains(s.Code)));
                    }

                    break;

                #region 使用此模式，绑定的值的类型。Datas:邮编

                case FilterFieldType.PostCodePattern:
                    var postCodeMode = FilterItem as ContainsTypeModel;
                    // An empty array rather than null lets GetValue call PostCodes.Any() without a
                    // null check.
                    PostCodes = new string[] { };
                    if (postCodeMode.Datas != null && postCodeMode.Datas.Any())
                    {
                        SelectFilterCondition = postCodeMode.IsContains
                            ? JSON.GTA.API.Contract.FilterConditionKinds.Contains
                            : JSON.GTA.API.Contract.FilterConditionKinds.DoesNotContain;
                        PostCodes = postCodeMode.Datas.ToArray();
                    }
                    break;

                #endregion

                    #endregion

                    #region 最大区间模式。值类型double。MinValue:最小值。MaxValue:最大值。

                case FilterFieldType.OrderTotalPrice:
                    var maxValueMode = FilterItem as IntervalMaxTypeModel;
                    // A stored 0 is shown as an empty box, so 0 and "not set" look the same.
                    // Example: MinValue 0 with MaxValue 200 leaves MinValue null and sets MaxValue
                    // to "200".
                    if (maxValueMode.MinValue != 0)
                    {
                        // double.ToString uses the current culture, and so does the
                        // Double.TryParse in GetValue, which keeps the text round trip consistent
                        // on one machine.
                        MinValue = maxValueMode.MinValue.ToString();
                    }
                    if (maxValueMode.MaxValue != 0)
                    {
                        MaxValue = maxValueMode.MaxValue.ToString();
                    }
                    break;

                    #endregion

                    #region 使用此模式，绑定的值的类型。值类型double。MinValue:最小值。MaxValue:最大值。

                case FilterFieldType.DeclaredTotalPrice:
                case FilterFieldType.DeclaredWeight:
                case FilterFieldType.ShippingCost:
                case FilterFieldType.ProductQuantity:
                case FilterFieldType.FinishDay:
                    // Applies the same zero-as-blank rule through IntervalTypeModel, shared by
                    // five field types.
                    var intervalMode = FilterItem as IntervalTypeModel;
                    if (intervalMode.MinValue != 0)
                    {
                        MinValue = intervalMode.MinValue.ToString();
                    }
                    if (intervalMode.MaxValue != 0)
                    {
                        MaxValue = intervalMode.MaxValue.ToString();
                    }
                    break;

                    #endregion

                    #region 使用此模式，绑定的值的类型。Datas:OrderOnlineStatus

                // Status names are stored as text and turned back into AliOrderState values for
                // the multi-select.
                case FilterFieldType.OnlineStatus:
                    var orderStatusMode = FilterItem as ContainsTypeModel;
                    if (orderStatusMode.Datas != null && orderStatusMode.Datas.Any())
                    {
                        SelectFilterCondition = orderStatusMode.IsContains
                            ? JSON.GTA.API.Contract.FilterConditionKinds.Contains
                            : JSON.GTA.API.Contract.FilterConditionKinds.DoesNotContain;
                        // Enum.Parse throws ArgumentException for a stored name that is not a
                        // member of AliOrderState, so such a rule cannot be loaded. The
                        // match is case-sensitive.
                        OrderStatus =
                            orderStatusMode.Datas.Select(
                                s => (AliOrderState) Enum.Parse(typeof (AliOrderState), s)).ToArray();
                    }
                    break;

                #endregion

                #region 使用此模式，绑定的值的类型。Datas:SendGoodsOperator

                case FilterFieldType.SendGoodsOperators:
                    var sellerOperatorNameMode = FilterItem as ContainsTypeModel;
                    if (sellerOperatorNameMode.Datas != null && sellerOperatorNameMode.Datas.Any())
                    {
                        SelectFilterCondition = sellerOperatorNameMode.IsContains
                            ? JSON.GTA.API.Contract.FilterConditionKinds.Contains
                            : JSON.GTA.API.Contract.FilterConditionKinds.DoesNotContain;
                        // Same parse rule as Status: any stored name outside SendGoodsOperator
                        // throws.
                        SendGoodsOperators =
                            sellerOperatorNameMode.Datas.Select(
                                s => (SendGoodsOperator) Enum.Parse(typeof (SendGoodsOperator), s)).ToArray();
                    }
                    break;

                #endregion

                #region 使用此模式，绑定的值的类型。Datas:ContainsType

                case FilterFieldType.ProductSku:
                case FilterFieldType.PaymentMethod:
                case FilterFieldType.ProductName:
                case FilterFieldType.ProductNameCN:
                case FilterFieldType.ProductNameEn:
                case FilterFieldType.BuyerInfoName:
                case FilterFieldType.RecipientAddress:
                    var containsMode = FilterItem as ContainsTypeModel;
                    // Always replaced with a new collection for these seven fields, and GetValue
                    // calls Any() on it.
                    MultiSelectListByString = new ObservableCollection<string>();
                    if (containsMode.Datas != null && containsMode.Datas.Any())
                    {
                        SelectFilterCondition = containsMode.IsContains
                            ? JSON.GTA.API.Contract.FilterConditionKinds.Contains
                            : JSON.GTA.API.Contract.FilterConditionKinds.DoesNotContain;
                        MultiSelectListByString.AddRangeForThread(containsMode.Datas);
                    }
                    break;

                #endregion

                #region 使用此模式，绑定的值的类型。Datas:商品属性数组

                case FilterFieldType.ProductProperty:
                    var productPropertyMode = FilterItem as StringArrayTypeModel;
                    // Created before parsing, so the list exists even when every stored entry is
                    // rejected.
                    ProductPropertyList = new ObservableCollection<OrderProductPropertyCollection>();
                    if (productPropertyMode.Datas != null && productPropertyMode.Datas.Any())
                    {
                        foreach (var product in productPropertyMode.Datas)
                        {
                            OrderProductPropertyCollection tempProp;
                            // Entries that TryCreate rejects are skipped without error, and
                            // GetValue later writes back only the accepted ones.
                            if (OrderProductPropertyCollection.TryCreate(product, out tempProp))
                            {
                                ProductPropertyList.Add(tempProp);
                            }
                        }
                    }
                    break;

                #endregion

                #region 使用此模式，绑定的值的类型。Datas:MarkSeqId

                case FilterFieldType.Mark:
                    var markMode = FilterItem as ContainsTypeModel;
                    // Created up front so GetValue can call MarkList.Any() for a rule with no
                    // marks.
                    MarkList = new ObservableCollection<MemberMark>();
                    if (markMode.Datas != null && markMode.Datas.Any())
                    {
                        MarkList.AddRangeForThread(
                            MarkBLL.Instance.Items.Where(m => markMode.Datas.Contains(m.SeqId.ToString())));
                        SelectFilterCondition = markMode.IsContains
                            ? JSON.GTA.API.Contract.FilterConditionKinds.Contains
                            : JSON.GTA.API.Contract.FilterConditionKinds.DoesNotContain;
                    }
                    break;

                #endregion

                    #region 使用此模式，绑定的值的类型。Datas:物流方式SeqId

                case FilterFieldType.Logistics:
                case FilterFieldType.SellerLogistics:
                    var logisticsMode = FilterItem as ContainsTypeModel;
                    // Created up front for the same reason as MarkList, since GetValue calls
                    // SelectLogistics.Any().
                    SelectLogistics = new ObservableCollection<MemberAliLogisticsWay>();
                    if (logisticsMode.Datas != null && logisticsMode.Datas.Any())
                    {
                        SelectFilterCondition = logisticsMode.IsContains
                            ? JSON.GTA.API.Contract.FilterConditionKinds.Contains
                            : JSON.GTA.API.Contract.FilterConditionKinds.DoesNotContain;
                        // Only the online account's logistics ways are searched. Logistics and
                        // SellerLogistics share this lookup and this property.
                        IEnumerable<MemberAliLogisticsWay> logis =
                            AppContext.OnlineAccount.AliLogisticsWays.Where(
                                l => logisticsMode.Datas.Contains(l.SeqId.ToString()));
                        SelectLogistics.AddRangeForThread(logis);
                    }
                    break;

                    #endregion

                    #region 使用此模式，绑定的值的类型。Datas:IsConditionNumber 1：包含 2：不包含 3：首字母为数字

                case FilterFieldType.HandlerContainsNumber:
                    var containsNumberMode = FilterItem as StringArrayTypeModel;
                    if (containsNumberMode.Datas != null && containsNumberMode.Datas.Any())
                    {
                        // Only the first stored string is used, converted with ToInt32. A null
                        // first element leaves IsConditionNumber null through ?. . The values
                        // match those in IsContainsNumberSelects, so "2" gives 2.
                        IsConditionNumber = containsNumberMode.Datas.FirstOrDefault()?.ToInt32();
                    }
                    break;

                #endregion
                
                #region 物流状态

                case FilterFieldType.LogisticsStatus:
                    var containsLogisticsStatMode = FilterItem as StringArrayTypeModel;
                    if (containsLogisticsStatMode.Datas != null && containsLogisticsStatMode.Datas.Any())
                    {
                        // Enum.Parse throws for any stored text that is not a LogisticsState name,
                        // as in the status cases above. This case reads no condition flag.
                        SelectLogisticsStatus = containsLogisticsStatMode.Datas.Select(s => (LogisticsState) Enum.Parse(typeof (LogisticsState), s)).ToArray();
                    }
                    break;
                #endregion

                #region 使用此模式，绑定的值的类型。Datas:商品属性数组

                case FilterFieldType.CommodityCharacteristics:
                    var productAttrMode = FilterItem as StringArrayTypeModel;
                    if (productAttrMode.Datas != null && productAttrMode.Datas.Any())
                    {
                        // Copies the stored labels into a new array, so the bound selection does
                        // not share storage with Datas before GetValue runs.
                        SelectCommodityCharacteristics = productAttrMode.Datas.Select(s => s)
                            .ToArray();
                    }
                    break;

                #endregion

                    #region 使用此模式，绑定的值的类型。Datas:是否A+订单 True:是 False:否

                case FilterFieldType.IsAePlusOrder:
                    var isAePlusOrderMode = FilterItem as StringArrayTypeModel;
                    if (isAePlusOrderMode.Datas != null && isAePlusOrderMode.Datas.Any())
                    {
                        var isAEFirst = isAePlusOrderMode.Datas.FirstOrDefault();
                        // As with IsConditionNumber, only the first stored string counts. GetValue
                        // writes the value back as "True" or "False".
                        IsAePlusOrder = isAEFirst?.ToBoolean();
                    }
                    break;
                    #endregion
                    #region 是否黑名单订单
                case FilterFieldType.BlackList:
                    var blackListStr = FilterItem as StringArrayTypeModel;
                    if (blackListStr.Datas != null && blackListStr.Datas.Any())
                    {
                        var bol = blackListStr.Datas.FirstOrDefault();
                        // Only the first stored string is read, with the same first-element rule
                        // as IsAePlusOrder.
                        BlackList = bol?.ToBoolean();
                    }
                    break;
                    #endregion
            }
        }

        /// <summary>
        ///     取值.
        /// </summary>
        public void GetValue()
        {
            // Shared out target for the Double.TryParse calls in the two interval cases.
            double temp;
            // Each case rebuilds the model's data from the bound properties. An empty selection is
            // stored as Datas = null rather than an empty list.
            switch (FilterType)
            {
                    #region 商铺

                case FilterFieldType.ShopId:
                    var shopMode = FilterItem as StringArrayTypeModel;
                    var shopNames = new List<string>();
                    if (SelectShops != null)
                    {
                        foreach (var shop in SelectShops)
                        {
                            // The cast requires every selected item to be an OnlineShop, and any
                            // other item type throws InvalidCastException. Shops are stored as
                            // ShopId text, the form SetValue matches on.
                            shopNames.Add(((OnlineShop) shop).ShopId.ToString());
                        }
                    }
                    if (shopNames.Any())
                    {
                        shopMode.Datas = shopNames;
                    }
                    else
                    {
                        shopMode.Datas = null;
                    }
                    break;

                    #endregion

                    #region 使用此模式，绑定的值的类型。Datas:国家Id。

                case FilterFieldType.Country:
                    var countryMode = FilterItem as ContainsTypeModel;
                    if (FilterCountries.Any())
                    {
                        countryMode.Datas = FilterCountries.Select(s => s.Code).ToList();
                        // The condition is written only when codes exist. With no codes only Datas
                        // is cleared, and IsContains keeps its previous value.
                        countryMode.IsContains = _selectFilterCondition == JSON.GTA.API.Contract.FilterConditionKinds.Contains;
                    }
                    else
                    {
                        countryMode.Datas = null;
                    }
                    break;

                #endregion

                #region 使用此模式，绑定的值的类型。Datas:邮编

                case FilterFieldType.PostCodePattern:
                    // Runs any handler registered on DelegatedEvents.Property before PostCodes is
                    // read, so changes that handler makes to PostCodes are saved. With no handler,
                    // ?. skips the call.
                    DelegatedEvents.Property?.Invoke();
                    var postCodeMode = FilterItem as ContainsTypeModel;
                    if (PostCodes.Any())
                    {
                        postCodeMode.Datas = PostCodes.ToList();
                        postCodeMode.IsContains = _selectFilterCondition == JSON.GTA.API.Contract.FilterConditionKinds.Contains;
                    }
                    else
                    {
                        postCodeMode.Datas = null;
                    }
                    break;

                #endregion

                    #region 最大区间模式。值类型double。MinValue:最小值。MaxValue:最大值。

                case FilterFieldType.OrderTotalPrice:
                    var maxValueMode = FilterItem as IntervalMaxTypeModel;
                    // Text that fails to parse as a double, including null or empty, is stored as
                    // 0, the value SetValue shows as blank. Example: MinValue "abc" and MaxValue
                    // "99.5" store 0 and 99.5.
                    if (Double.TryParse(MinValue, out temp))
                    {
                        maxValueMode.MinValue = temp;
                    }
                    else
                    {
                        maxValueMode.MinValue = 0;
                    }
                    if (Double.TryParse(MaxValue, out temp))
                    {
                        maxValueMode.MaxValue = temp;
                    }
                    else
                    {
                        maxValueMode.MaxValue = 0;
                    }
                    break;

                    #endregion

                    #region 使用此模式，绑定的值的类型。值类型double。MinValue:最小值。MaxValue:最大值。

                case FilterFieldType.DeclaredTotalPrice:
                case FilterFieldType.DeclaredWeight:
                case FilterFieldType.ShippingCost:
                case FilterFieldType.ProductQuantity:
                    // Same parsing as OrderTotalPrice, written into IntervalTypeModel.
                    var intervalMode = FilterItem as IntervalTypeModel;
                    if (Double.TryParse(MinValue, out temp))
                    {
                        intervalMode.MinValue = temp;
                    }
                    else
                    {
                        intervalMode.MinValue = 0;
                    }
                    if (Double.TryParse(MaxValue, out temp))
                    {
                        intervalMode.MaxValue = temp;
                    }
                    else
                    {
                        intervalMode.MaxValue = 0;
                    }
                    break;

                    #endregion

                    #region 使用此模式，绑定的值的类型。Datas:OrderOnlineStatus

                case FilterFieldType.OnlineStatus:
                    var orderStatusMode = FilterItem as ContainsTypeModel;
                    // A null selection clears Datas. Otherwise each selected state is stored by
                    // its enum name, the form Enum.Parse reads back in SetValue.
                    if (OrderStatus != null)
                    {
                        var orderStatus = new List<string>();
                        foreach (var order in OrderStatus)
                        {
                            orderStatus.Add(order.ToString());
                        }
                        if (orderStatus.Any())
                        {
                            orderStatusMode.Datas = orderStatus;
                            orderStatusMode.IsContains = _selectFilterCondition == JSON.GTA.API.Contract.FilterConditionKinds.Contains;
                        }
                    }
                    else
                    {
                        orderStatusMode.Datas = null;
                    }
                    break;

                #endregion

                #region 使用此模式，绑定的值的类型。Datas:SendGoodsOperator

                case FilterFieldType.SendGoodsOperators:
                    var sellerOperatorNameMode = FilterItem as ContainsTypeModel;
                    // Same scheme as OnlineStatus: operator values are stored by enum name,
                    // together with the condition.
                    if (SendGoodsOperators != null)
                    {
                        var sendGoodsOperators = new List<string>();
                        foreach (var order in SendGoodsOperators)
                        {
                            sendGoodsOperators.Add(order.ToString());
                        }
                        if (sendGoodsOperators.Any())
                        {
                            sellerOperatorNameMode.Datas = sendGoodsOperators;
                            sellerOperatorNameMode.IsContains = _selectFilterCondition == JSON.GTA.API.Contract.FilterConditionKinds.Contains;
                        }
                    }
                    else
                    {
                        sellerOperatorNameMode.Datas = null;
                    }
                    break;

                #endregion

                #region 使用此模式，绑定的值的类型。Datas:ContainsType

                case FilterFieldType.ProductSku:
                case FilterFieldType.PaymentMethod:
                case FilterFieldType.ProductName:
                case FilterFieldType.ProductNameCN:
                case FilterFieldType.ProductNameEn:
                case FilterFieldType.BuyerInfoName:
                case FilterFieldType.RecipientAddress:
                    var containsMode = FilterItem as ContainsTypeModel;
                    if (MultiSelectListByString.Any())
                    {
                        // ToList copies the strings, so later edits to the bound collection do not
                        // change the stored Datas.
                        containsMode.Datas = MultiSelectListByString.ToList();
                        containsMode.IsContains = _selectFilterCondition == JSON.GTA.API.Contract.FilterConditionKinds.Contains;
                    }
                    else
                    {
                        containsMode.Datas = null;
                    }
                    break;

                #endregion

                #region 使用此模式，绑定的值的类型。Datas:商品属性数组

                case FilterFieldType.ProductProperty:
                    var productPropertyMode = FilterItem as StringArrayTypeModel;
                    if (ProductPropertyList.Any())
                    {
                        var productPropertyTypes = new List<string>();
                        foreach (var product in ProductPropertyList)
                        {
                            // Each collection is stored through its ToString, and that text must
                            // be accepted by TryCreate for the rule to load again.
                            productPropertyTypes.Add(product.ToString());
                        }
                        productPropertyMode.Datas = productPropertyTypes;
                    }
                    else
                    {
                        productPropertyMode.Datas = null;
                    }
                    break;

                #endregion

                #region 使用此模式，绑定的值的类型。Datas:MarkSeqId

                case FilterFieldType.Mark:
                    var markMode = FilterItem as ContainsTypeModel;
                    if (MarkList.Any())
                    {
                        // Marks are stored by SeqId text, the key SetValue matches against
                        // MarkBLL's items.
                        markMode.Datas =
                            MarkList
                                .Select(s => s.SeqId.ToString())
                                .ToList();
                        markMode.IsContains = _selectFilterCondition == JSON.GTA.API.Contract.FilterConditionKinds.Contains;
                    }
                    else
                    {
                        markMode.Datas = null;
                    }
                    break;

                #endregion

                    #region 使用此模式，绑定的值的类型。Datas:物流方式SeqId

                case FilterFieldType.Logistics:
                case FilterFieldType.SellerLogistics:
                    var logisticsMode = FilterItem as ContainsTypeModel;
                    if (SelectLogistics.Any())
                    {
                        // Ways are stored by SeqId text, matching the lookup in SetValue.
                        logisticsMode.Datas =
                            SelectLogistics
                                .Select(s => s.SeqId.ToString())
                                .ToList();
                        logisticsMode.IsContains = _selectFilterCondition == JSON.GTA.API.Contract.FilterConditionKinds.Contains;
                    }
                    else
                    {
                        logisticsMode.Datas = null;
                    }
                    break;

                    #endregion

                    #region 使用此模式，绑定的值的类型。Datas:IsConditionNumber 1：包含 2：不包含 3：首字母为数字

                case FilterFieldType.HandlerContainsNumber:
                    var containsNumberMode = FilterItem as StringArrayTypeModel;
                    if (IsConditionNumber != null)
                    {
                        // Stored as a one-element list, so 3 becomes ["3"].
                        containsNumberMode.Datas = new List<string> { IsConditionNumber.ToString() };
                    }
                    else
                    {
                        containsNumberMode.Datas = null;
                    }
                    break;

                #endregion
                
                #region 物流状态

                case FilterFieldType.LogisticsStatus:
                    var packageStatusMode = FilterItem as StringArrayTypeModel;
                    // Each selected state is written by its enum name. No IsContains flag exists
                    // for this case.
                    if (SelectLogisticsStatus != null)
                    {
                        var pStatus = new List<string>();
                        foreach (var status in SelectLogisticsStatus)
                        {
                            pStatus.Add(status.ToString());
                        }
                        if (pStatus.Any())
                        {
                            packageStatusMode.Datas = pStatus;
                        }
                    }
                    else
                    {
                        packageStatusMode.Datas = null;
                    }
                    break;
                #endregion

                #region 使用此模式，绑定的值的类型。Datas:商品属性数组

                case FilterFieldType.CommodityCharacteristics:
                    var productAttrMode = FilterItem as StringArrayTypeModel;
                    // Each selected label is stored by its ToString, so the labels themselves are
                    // what Datas holds.
                    if (SelectCommodityCharacteristics != null)
                    {
                        var productAttrs = new List<string>();
                        foreach (var productAttr in SelectCommodityCharacteristics)
                        {
                            productAttrs.Add(productAttr.ToString());
                        }
                        if (productAttrs.Any())
                        {
                            productAttrMode.Datas = productAttrs;
                        }
                    }
                    else
                    {
                        productAttrMode.Datas = null;
                    }
                    break;

                #endregion

                    #region 使用此模式，绑定的值的类型。Datas:是否A+订单 True:是 False:否

                case FilterFieldType.IsAePlusOrder:
                    var isAePlusOrderMode = FilterItem as StringArrayTypeModel;
                    if (IsAePlusOrder != null)
                    {
                        // ToString on a bool? that has a value gives "True" or "False".
                        isAePlusOrderMode.Datas = new List<string> {IsAePlusOrder.ToString()};
                    }
                    else
                    {
                        isAePlusOrderMode.Datas = null;
                    }
                    break;
                    #endregion
                    #region 是否黑名单订单
                case FilterFieldType.BlackList:
                    var blackMode = FilterItem as StringArrayTypeModel;
                    if (BlackList != null)
                    {
                        blackMode.Datas = new List<string>() { BlackList.ToString() };
                    }
                    else
                    {
                        blackMode.Datas = null;
                    }
                    break;
                    #endregion
            }
        }

        #region 绑定属性

        /// <summary>
        /// [NonSerialized] applies only to fields, which is why the event below uses explicit
        /// accessors over this field. It keeps the handler list out of field-based serialization.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// Typed model produced by OrderFilterItemHelper. Cases cast it to StringArrayTypeModel,
        /// ContainsTypeModel, IntervalTypeModel or IntervalMaxTypeModel according to FilterType.
        /// </summary>
        private IOrderFilterInterface _filterItem;
        private FilterFieldType _filterType;
        /// <summary>
        /// Chosen shops. SetValue assigns a LINQ query here, and GetValue expects every item to be
        /// an OnlineShop.
        /// </summary>
        private IEnumerable _selectShops;
        private JSON.GTA.API.Contract.FilterConditionKinds _selectFilterCondition;
        private ObservableCollection<string> _multiSelectListByString;
        private LogisticsState[] _logisticsStatus;
        /// <summary>
        /// The range bounds are kept as text so the bound boxes can hold blank or partial input.
        /// GetValue parses them only when saving.
        /// </summary>
        private string _minValue;
        private string _maxValue;
        private ObservableCollection<OrderProductPropertyCollection> _productPropertyList;
        private ObservableCollection<MemberMark> _markList;
        private ObservableCollection<MemberAliLogisticsWay> _selectLogistics;
        private IEnumerable _orderStatus;
        private IEnumerable _selectCommodityCharacteristics;
        private IEnumerable _selectLogisticsStatus;
        private Int32? _isConditionNumber;
        private bool? _isAePlusOrder;
        private bool? _blackList;
        private IEnumerable _sendGoodsOperators;
        private ObservableCollection<CountryCode> _filterCountries;
        private string[] _postCodes;
        /// <summary>
        /// Created with the instance, so a handler can be attached to DelegatedEvents.Property
        /// without first assigning a holder.
        /// </summary>
        private DelegatedEvents _delegatedEvents = new DelegatedEvents();

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// 引发 PropertyChanged 事件。
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the delegate field is null, and nothing is raised.
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region public properties

        public IOrderFilterInterface FilterItem
        {
            get { return _filterItem; }
            set
            {
                // Setters raise PropertyChanged only when the new value differs by equality.
                // Assigning the same collection instance again sends no notification.
                if (_filterItem != value)
                {
                    _filterItem = value;
                    OnPropertyChanged("FilterItem");
                }
            }
        }

        public FilterFieldType FilterType
        {
            get { return _filterType; }
            set
            {
                if (_filterType != value)
                {
                    _filterType = value;
                    OnPropertyChanged("FilterType");
                }
            }
        }

        public IEnumerable SelectShops
        {
            get { return _selectShops; }
            set
            {
                if (_selectShops != value)
                {
                    _selectShops = value;
                    OnPropertyChanged("SelectShops");
                }
            }
        }
        public IEnumerable<OnlineShop> OnlineShops
        {
            get
            {
                // The pool of selectable shops: displayed, Ali-type and authorized shops from
                // AppContext. SelectShops holds the chosen subset.
                return
                    AppContext.AssociatedShops.Where(
                        s => s.IsDisplay && s.ShopType == ShopType.Ali && s.Authrized);
            }
        }

        /// <summary>
        /// Loaded from IsContains by SetValue and turned back into IsContains by GetValue. Only
        /// Contains maps to true, so any other enum value stores false.
        /// </summary>
        public JSON.GTA.API.Contract.FilterConditionKinds SelectFilterCondition
        {
            get { return _selectFilterCondition; }
            set
            {
                if (_selectFilterCondition != value)
                {
                    _selectFilterCondition = value;
                    OnPropertyChanged("SelectFilterCondition");
                }
            }
        }

        public ObservableCollection<string> MultiSelectListByString
        {
            get { return _multiSelectListByString; }
            set
            {
                if (_multiSelectListByString != value)
                {
                    _multiSelectListByString = value;
                    OnPropertyChanged("MultiSelectListByString");
                }
            }
        }

        public LogisticsState[] LogisticsStatus
        {
            get { return _logisticsStatus; }
            set
            {
                if (_logisticsStatus != value)
                {
                    _logisticsStatus = value;
                    OnPropertyChanged("LogisticsStatus");
                }
            }
        }

        public string MinValue
        {
            get { return _minValue; }
            set
            {
                if (_minValue != value)
                {
                    _minValue = value;
                    // Both names are raised so bindings on both boxes re-run the IDataErrorInfo
                    // check, whose result for one bound depends on the other.
                    OnPropertyChanged("MaxValue");
                    OnPropertyChanged("MinValue");
                }
            }
        }

        public string MaxValue
        {
            get { return _maxValue; }
            set
            {
                if (_maxValue != value)
                {
                    _maxValue = value;
                    OnPropertyChanged("MaxValue");
                    OnPropertyChanged("MinValue");
                }
            }
        }

        public ObservableCollection<OrderProductPropertyCollection> ProductPropertyList
        {
            get { return _productPropertyList; }
            private set
            {
                if (_productPropertyList != value)
                {
                    _productPropertyList = value;
                    OnPropertyChanged("ProductPropertyList");
                }
            }
        }

        public ObservableCollection<MemberMark> MarkList
        {
            get { return _markList; }
            private set
            {
                if (_markList != value)
                {
                    _markList = value;
                    OnPropertyChanged("MarkList");
                }
            }
        }

        public ObservableCollection<MemberAliLogisticsWay> SelectLogistics
        {
            get { return _selectLogistics; }
            set
            {
                if (_selectLogistics != value)
                {
                    _selectLogistics = value;
                    OnPropertyChanged("SelectLogistics");
                }
            }
        }

        public LogisticsState[] LogisticsStates
        {
            // Builds a new array of every LogisticsState value on each read.
            get { return System.Enum.GetValues(typeof (LogisticsState)).Cast<LogisticsState>().ToArray(); }
        }

        public IEnumerable OrderStatus
        {
            get { return _orderStatus; }
            set
            {
                if (_orderStatus != value)
                {
                    _orderStatus = value;
                    OnPropertyChanged("OrderStatus");
                }
            }
        }

        public IEnumerable SelectCommodityCharacteristics
        {
            get { return _selectCommodityCharacteristics; }
            set
            {
                if (_selectCommodityCharacteristics != value)
                {
                    _selectCommodityCharacteristics = value;
                    OnPropertyChanged("SelectCommodityCharacteristics");
                }
            }
        }

        public IEnumerable SelectLogisticsStatus
        {
            get { return _selectLogisticsStatus; }
            set
            {
                if (_selectLogisticsStatus != value)
                {
                    _selectLogisticsStatus = value;
                    OnPropertyChanged("SelectLogisticsStatus");
                }
            }
        }

        public string[] CommodityCharacteristics
        {
            // Fixed choice labels, and stored Datas entries for CommodityCharacteristics are these
            // label strings themselves. A new array is built on each read.
            get { return new string[] {"含电池", "纯电池", "化妆品(非液体)", "易碎品", "特货"}; }
        } 
        public Int32? IsConditionNumber
        {
            get { return _isConditionNumber; }
            set
            {
                if (_isConditionNumber!= value)
                {
                    this._isConditionNumber = value;
                    OnPropertyChanged("IsConditionNumber");
                }
            }
        }

        public bool? IsAePlusOrder
        {
            get { return _isAePlusOrder; }
            set
            {
                if (_isAePlusOrder != value)
                {
                    _isAePlusOrder = value;
                    OnPropertyChanged("IsAePlusOrder");
                }
            }
        }

        public bool? BlackList
        {
            get { return _blackList; }
            set
            {
                if (_blackList != value)
                {
                    _blackList = value;
                    OnPropertyChanged("BlackList");
                }
            }
        }

        public Array FilterConditionKinds
        {
            // This property shares its name with the enum type, so inside this class the bare name
            // binds to the property. That is why the enum is written with its full namespace
            // throughout the file.
            get { return System.Enum.GetValues(typeof (JSON.GTA.API.Contract.FilterConditionKinds)); }
        }

        public IEnumerable SendGoodsOperators
        {
            get { return _sendGoodsOperators; }
            set
            {
                if (_sendGoodsOperators != value)
                {
                    _sendGoodsOperators = value;
                    OnPropertyChanged("SendGoodsOperators");
                }
            }
        }

        public Dictionary<string, string> IsContainsNumberSelects
        {
            get
            {
                // Keys are display labels, and values are the strings that IsConditionNumber
                // converts from. A new dictionary is built on each read.
                return new Dictionary<string, string>
                {
                    {"包含数字", "1"},
                    {"不包含数字", "2"},
                    {"首字母为数字", "3"}
                };
            }
        } 
        public Dictionary<string, bool> IsAEPlusOrderSelects
        {
            get
            {
                // Maps display labels to the value IsAePlusOrder takes. A new dictionary is built
                // on each read.
                return new Dictionary<string, bool>
                {
                    {"AEPlus订单", true},
                    {"非AEPlus订单", false}
                };
            }
        }

        public Dictionary<string, bool> BlackListSelects
        {
            get
            {
                // Maps the yes/no labels to the value BlackList takes, the same way as
                // IsAEPlusOrderSelects.
                return new Dictionary<string, bool>
                {
                    {"是", true},
                    {"否", false}
                };
            }
        }

        public ObservableCollection<CountryCode> FilterCountries
        {
            get { return _filterCountries; }
            set
            {
                if (_filterCountries != value)
                {
                    _filterCountries = value;
                    OnPropertyChanged("FilterCountries");
                }
            }
        }

        public string[] PostCodes
        {
            get { return _postCodes; }
            set
            {
                if (_postCodes != value)
                {
                    _postCodes = value;
                    OnPropertyChanged("PostCodes");
                }
            }
        }

        public DelegatedEvents DelegatedEvents
        {
            get { return _delegatedEvents; }
            set
            {
                if (_delegatedEvents != value)
                {
                    _delegatedEvents = value;
                    OnPropertyChanged("DelegatedEvents");
                }
            }
        }

        #endregion

        #endregion


        #region 数据校验

        public string Error
        {
            get { return this.GetError(); }
        }

        public string this[string columnName]
        {
            get
            {
                if (columnName == "MinValue" || columnName == "MaxValue")
                {
                    // The bounds are compared only when both convert to non-zero, which matches
                    // the zero-as-blank rule. Min 80 with Max 50 gives the error; Min 80 with Max
                    // 0 gives none.
                    if (MinValue.ToDouble() != 0 && MaxValue.ToDouble() != 0 && MinValue.ToDouble() > MaxValue.ToDouble())
                    {
                        return "最小值不能大于最大值";
                    }
                }
                // An empty string tells the binding there is no error. Columns other than the two
                // bounds are never flagged.
                return string.Empty;
            }
        }

        #endregion
    }
}
