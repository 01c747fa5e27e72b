/*
 * Edits the discount price of each SKU of a product that matches some combination of the attribute
 * values selected in the argument. Process builds the combinations through GetSkuPropertyInfo,
 * tests every existing SKU price against them and changes SkuDiscountPrice in place on the
 * matches, using the argument's edit type and amount. GetSkuPropertyInfo forms the full cross
 * product of the selected values per attribute. TryGetOldValue looks for an existing price entry
 * that fits a combination so its price, code and stock can be carried over.
 */
using System;
using System.Collections.Generic;
using JSON.GTA.Ali.BatchEdit.Model;
using JSON.GTA.BatchEditBase;
using System.Linq;
using JSON.GTA.Entity;
using System.Collections.ObjectModel;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    /// <summary>
    /// 多条件日常促销价修改
    /// </summary>
    class SkupropertyPromotionPriceProcessor : ProcessorBase<SkuPropertyInfo, ProductSkupropertyPriceAttributeArgument>
    {
        /// <summary>
        /// Shop handed to every default argument this processor creates.
        /// </summary>
        private readonly OnlineShop _currentShop;

        public SkupropertyPromotionPriceProcessor(OnlineShop currentShop) {
            if (currentShop == null) throw new ArgumentNullException("currentShop");
            _currentShop = currentShop;
        }

        public override string DataTemplateKey {
            get { return "SkupropertyPriceProcessor"; }
        }

        public override string Title {
            get { return "多条件日常促销价修改"; }
        }

        protected override ProductSkupropertyPriceAttributeArgument GetArgumentDefault() {
            return new ProductSkupropertyPriceAttributeArgument(_currentShop);
        }

        /// <summary>
        /// Returns the object it was given, changed in place; it is left untouched when the
        /// argument, its attribute list or the SKU price list is missing or empty, or no attribute
        /// has a selected value.
        /// </summary>
        protected override SkuPropertyInfo Process(SkuPropertyInfo value, ProductSkupropertyPriceAttributeArgument argument) {
            var aliProductSkupropertyPriceAttributeArgument = argument;
            if (aliProductSkupropertyPriceAttributeArgument != null && value.SkuPriceList != null && value.SkuPriceList.Count > 0 && aliProductSkupropertyPriceAttributeArgument.AttributeList != null) {
                List<AliProductAttribute2ForSku> _selectList = aliProductSkupropertyPriceAttributeArgument.AttributeList.Where(t => t.SelectedCount > 0).ToList();
                if (_selectList != null && _selectList.Count > 0) {
                    var _newSkuPropertyInfo = GetSkuPropertyInfo(argument);

                    // An old SKU matches when some combination has no more properties than it and
                    // each of the combination's value ids occurs among its own. With Red selected
                    // for color and L and M for size, {Red, L, plus one more value} matches {Red,
                    // L}, while {Blue, L} matches none.
                    foreach (var _oldSkuPrice in value.SkuPriceList) {
                        bool isFind = true;
                        foreach (var _newSkuPrice in _newSkuPropertyInfo.SkuPriceList) {
                            isFind = true;
                            if (_newSkuPrice.SkuPropertyList.Count > _oldSkuPrice.SkuPropertyList.Count) {
                                isFind = false;
                            } else {
                                foreach (var skuPriceNewSkuProperty in _newSkuPrice.SkuPropertyList) {
                                    if (_oldSkuPrice.SkuPropertyList.FirstOrDefault(t => t.AttrValueId == skuPriceNewSkuProperty.AttrValueId) == null) {
                                        isFind = false;
                                    }
                                }
                                // The first full match ends the search with isFind true; otherwise
                                // isFind holds the result of the last combination tested.
                                if (isFind) {
                                    break;
                                }
                            }
                        }
                        if (isFind) {
                            // SkuPriceVal is read through .Value, so it must hold a value whenever
                            // a SKU matches.
                            switch (argument.SelectNumberEdit) {
                                case NumberEditType.Replace:
                                    _oldSkuPrice.SkuDiscountPrice = aliProductSkupropertyPriceAttributeArgument.SkuPriceVal.Value;
                                    break;

                                case NumberEditType.Plus:
                                    _oldSkuPrice.SkuDiscountPrice += aliProductSkupropertyPriceAttributeArgument.SkuPriceVal.Value;
                                    break;

                                case NumberEditType.Minus:
                                    _oldSkuPrice.SkuDiscountPrice -= aliProductSkupropertyPriceAttributeArgument.SkuPriceVal.Value;
                                    break;

                                case NumberEditType.Multiply:
                                    _oldSkuPrice.SkuDiscountPrice = (_oldSkuPrice.SkuDiscountPrice * aliProductSkupropertyPriceAttributeArgument.SkuPriceVal.Value);
                                    break;

                                case NumberEditType.Division:
                                    _oldSkuPrice.SkuDiscountPrice = (_oldSkuPrice.SkuDiscountPrice / aliProductSkupropertyPriceAttributeArgument.SkuPriceVal.Value);
                                    break;

                                // With a price of 200 and an amount of 10, PercentPlus gives 200 +
                                // 20 = 220 and PercentMinus gives 180.
                                case NumberEditType.PercentPlus:
                                    _oldSkuPrice.SkuDiscountPrice = _oldSkuPrice.SkuDiscountPrice + (_oldSkuPrice.SkuDiscountPrice * aliProductSkupropertyPriceAttributeArgument.SkuPriceVal.Value / 100);
                                    break;

                                case NumberEditType.PercentMinus:
                                    _oldSkuPrice.SkuDiscountPrice = _oldSkuPrice.SkuDiscountPrice - (_oldSkuPrice.SkuDiscountPrice * aliProductSkupropertyPriceAttributeArgument.SkuPriceVal.Value / 100);
                                    break;

                                // An edit type without a case throws rather than leaving the price
                                // unchanged.
                                default:
                                    throw new ArgumentOutOfRangeException();
                            }
                        }
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Builds one list per attribute with selected values, holding a SKU property for each
        /// selected value in the order of the attribute's Values, not the order of selection;
        /// attrList collects them all flat. With no such attribute both result lists are null.
        /// </summary>
        private SkuPropertyInfo GetSkuPropertyInfo(ProductSkupropertyPriceAttributeArgument argument) {
            var attrList = new List<AliProductSkuProperty>();
            var propList = new List<List<AliProductSkuProperty>>();
            if (argument.AttributeList != null) {
                foreach (var attribute in argument.AttributeList) {
                    if (attribute.SelectedCount > 0) {
                            var selectSkuAttributeIdList = new List<long>();
                            if (attribute.SelectedCount > 0) {
                                foreach (var aliProductAttributeValue2 in attribute.SelectedItems) {
                                    selectSkuAttributeIdList.Add(aliProductAttributeValue2.Id);
                                }
                            }

                            var skuAttrValuesList = new List<AliProductSkuProperty>();
                            foreach (var attributeValue in attribute.Values) {
                                if (selectSkuAttributeIdList.Contains(attributeValue.Id)) {
                                    var skuAttribute = new AliProductSkuProperty(attribute, attributeValue);
                                    skuAttrValuesList.Add(skuAttribute);
                                }
                            }
                            attrList.AddRange(skuAttrValuesList);
                            propList.Add(skuAttrValuesList);
                    }
                }
            }

            var _skuPropertyInfo = new SkuPropertyInfo(0, null, null, null, argument.SkuPriceVal.Value, 0);
            var _skuPriceList = new List<AliProductSkuPrice>();
            if (propList.Count > 0) {
                // combinations[i] is the product of the value counts from attribute i to the last,
                // with a trailing 1, so combinations[0] is the number of combinations: counts 2
                // and 3 give [6, 3, 1].
                var combinations = new int[propList.Count + 1];
                combinations[propList.Count] = 1;
                for (int i = propList.Count - 1; i >= 0; i--) {
                    combinations[i] = combinations[i + 1] * propList[i].Count;
                }
                for (int i = 0; i < combinations[0]; i++) {
                    var _values = new AliProductSkuProperty[propList.Count];
                    for (int j = 0; j < propList.Count; j++) {
                        // Decodes i as a mixed-radix number with the last attribute varying
                        // fastest: for counts 2 and 3 and i = 4, attribute 0 takes 4 % 6 / 3 = 1
                        // and attribute 1 takes 4 % 3 / 1 = 1. An empty value list makes the count
                        // zero and yields no combinations.
                        _values[j] = propList[j][i % combinations[j] / combinations[j + 1]];
                    }
                    var _newSkuPrice = new AliProductSkuPrice(_values);
                    AliProductSkuPrice _oldSkuPrice;
                    // A fitting existing entry supplies discount price, code and stock; failing
                    // that, the highest existing discount price is used, and with no existing
                    // entries the info object's ProductPrice.
                    if (TryGetOldValue(_skuPropertyInfo.SkuPriceList, _newSkuPrice.SkuPropertyList, out _oldSkuPrice)) {
                        _newSkuPrice.SkuDiscountPrice = _oldSkuPrice.SkuDiscountPrice;
                        _newSkuPrice.SkuCode = _oldSkuPrice.SkuCode;
                        _newSkuPrice.IpmSkuStock = _oldSkuPrice.IpmSkuStock;
                    } else if (_skuPropertyInfo.SkuPriceList != null && _skuPropertyInfo.SkuPriceList.Count > 0) {
                        _newSkuPrice.SkuDiscountPrice = _skuPropertyInfo.SkuPriceList.Max(s => s.SkuDiscountPrice);
                    } else {
                        _newSkuPrice.SkuDiscountPrice = _skuPropertyInfo.ProductPrice;
                    }


                    _skuPriceList.Add(_newSkuPrice);
                }
                _skuPropertyInfo.SkuPropertyList = new ReadOnlyCollection<AliProductSkuProperty>(attrList);
                _skuPropertyInfo.SkuPriceList = new ReadOnlyCollection<AliProductSkuPrice>(_skuPriceList);
            } else {
                _skuPropertyInfo.SkuPropertyList = null;
                _skuPropertyInfo.SkuPriceList = null;
            }

            return _skuPropertyInfo;
        }

        /// <summary>
        /// Returns a copy built from the first entry of oldSkuPriceList that fits skuPropertyList,
        /// or false when either list is null or empty or no entry fits.
        /// </summary>
        private static bool TryGetOldValue(ReadOnlyCollection<AliProductSkuPrice> oldSkuPriceList, IList<AliProductSkuProperty> skuPropertyList, out AliProductSkuPrice result) {
            if (oldSkuPriceList != null && oldSkuPriceList.Count > 0 && skuPropertyList != null && skuPropertyList.Count > 0) {
                foreach (var skuPrice in oldSkuPriceList) {
                    var oldSkuPropertyList = skuPrice.SkuPropertyList;
                    // An old entry is skipped only when it has at least as many properties as the
                    // new list or holds a value absent from it, and the new list also holds a
                    // value absent from the old one. For new {Red, L}, old {Red, L} fits, old
                    // {Red, M} is skipped, and old {Red} fits because it is shorter and holds
                    // nothing outside the new list.
                    if ((oldSkuPropertyList.Count >= skuPropertyList.Count) || oldSkuPropertyList.Contains(s => !skuPropertyList.Contains(s2 => s2.AttrValueId == s.AttrValueId))) {
                        if (skuPropertyList.Contains(s => !oldSkuPropertyList.Contains(s2 => s2.AttrValueId == s.AttrValueId))) {
                            continue;
                        }
                    }

                    // The result keeps the old entry's property order and count, but uses the new
                    // list's property object wherever the value ids match.
                    IList<AliProductSkuProperty> _propList = new List<AliProductSkuProperty>();
                    foreach (var skuProperty in skuPrice.SkuPropertyList) {
                        var _findItem = skuPropertyList.FirstOrDefault(m => m.AttrValueId == skuProperty.AttrValueId);
                        if (_findItem != null) {
                            _propList.Add(_findItem);
                        } else {
                            _propList.Add(skuProperty);
                        }
                    }
                    result = new AliProductSkuPrice(_propList) {
                        IpmSkuStock = skuPrice.IpmSkuStock,
                        SkuDiscountPrice = skuPrice.SkuDiscountPrice,
                        SkuCode = skuPrice.SkuCode
                    };
                    return true;
                }
            }
            result = null;
            return false;
        }
    }
}
