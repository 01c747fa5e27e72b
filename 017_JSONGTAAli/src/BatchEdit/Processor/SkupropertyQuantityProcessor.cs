/*
 * Edits the stock quantity of existing SKU price entries that match the attribute values selected
 * in the argument. Process asks GetSkuPropertyInfo to expand the selected values into every
 * combination, taking one value per attribute. An existing SKU matches when all value ids of some
 * combination are among its own. The chosen arithmetic is then applied in place to that SKU's
 * IpmSkuStock. TryGetOldValue lets generated combinations reuse price, code and stock from an
 * existing entry whose values overlap by subset.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using JSON.GTA.Ali.BatchEdit.Model;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    internal class SkupropertyQuantityProcessor : ProcessorBase<SkuPropertyInfo, ProductSkupropertyQuantityAttributeArgument>
    {
        private readonly OnlineShop _currentShop;
        /// <summary>
        /// Rejects a null shop up front, because GetArgumentDefault passes it into every default
        /// argument it builds.
        /// </summary>
        public SkupropertyQuantityProcessor(OnlineShop currentShop)
        {
            if (currentShop == null) throw new ArgumentNullException("currentShop");
            _currentShop = currentShop;
        }

        public override string DataTemplateKey
        {
            get { return "SkupropertyQuantityProcessor"; }
        }

        public override string Title
        {
            get { return "多条件修改库存数量"; }
        }

        protected override ProductSkupropertyQuantityAttributeArgument GetArgumentDefault()
        {
            return new ProductSkupropertyQuantityAttributeArgument(_currentShop);
        }

        /// <summary>
        /// Mutates and returns the same value instance. Nothing changes when the argument, the SKU
        /// price list or the attribute list is null, when the price list is empty, or when no
        /// attribute has a selection.
        /// </summary>
        protected override SkuPropertyInfo Process(SkuPropertyInfo value, ProductSkupropertyQuantityAttributeArgument argument)
        {
            var attArg = argument;
            if (attArg != null && value.SkuPriceList != null && value.SkuPriceList.Count > 0 && attArg.AttributeList != null)
            {
                var attList = argument.AttributeList.Where(t => t.SelectedCount > 0).ToList();
                if (attList != null && attList.Count > 0)
                {
                    // Only the property lists of the generated combinations are read below; their
                    // price and stock fields play no part in matching.
                    SkuPropertyInfo newSkuPropertyInfo = GetSkuPropertyInfo(argument);
                    foreach (var productSkuPrice in value.SkuPriceList)
                    {
                        bool isContinue = true;
                        // isContinue ends true when a candidate matched and the loop broke;
                        // otherwise it holds the result of the last candidate checked.
                        foreach (var skuPriceNew in newSkuPropertyInfo.SkuPriceList)
                        {
                            isContinue = true;
                            // A combination with more values than the SKU cannot be fully
                            // contained in it, so it is skipped without the value-by-value check.
                            if (skuPriceNew.SkuPropertyList.Count > productSkuPrice.SkuPropertyList.Count)
                            {
                                isContinue = false;
                                continue;
                            }
                            foreach (var skuPriceNewSkuProperty in skuPriceNew.SkuPropertyList)
                            {
                                // Matching is by AttrValueId only and the SKU may carry extra
                                // values, so a one-value combination matches every SKU that
                                // includes that value.
                                if (productSkuPrice.SkuPropertyList.FirstOrDefault(t => t.AttrValueId == skuPriceNewSkuProperty.AttrValueId) == null)
                                {
                                    isContinue = false;
                                }
                            }
                            if (isContinue)
                            {
                                break;
                            }
                        }
                        if (isContinue)
                        {
                            switch (argument.SelectNumberEdit)
                            {
                                case NumberEditType.Replace:
                                    productSkuPrice.IpmSkuStock = (long) argument.SkuQuantityVal.Value;
                                    break;
                                case NumberEditType.Plus:
                                    productSkuPrice.IpmSkuStock += argument.SkuQuantityVal.Value;
                                    break;
                                case NumberEditType.Minus:
                                    productSkuPrice.IpmSkuStock -= argument.SkuQuantityVal.Value;
                                    break;
                                case NumberEditType.Multiply:
                                    productSkuPrice.IpmSkuStock *= argument.SkuQuantityVal.Value;
                                    break;
                                case NumberEditType.Division:
                                    productSkuPrice.IpmSkuStock /= argument.SkuQuantityVal.Value;
                                    break;
                                case NumberEditType.PercentPlus:
                                    // The cast to long truncates the result: stock 50 with 10
                                    // gives 50 + 5.0 = 55, and with 15 gives 57.5, which is stored
                                    // as 57.
                                    productSkuPrice.IpmSkuStock = (long)(productSkuPrice.IpmSkuStock + productSkuPrice.IpmSkuStock * argument.SkuQuantityVal.Value / 100d);
                                    break;
                                case NumberEditType.PercentMinus:
                                    // Same truncation: stock 50 minus 15 percent is 42.5, stored
                                    // as 42.
                                    productSkuPrice.IpmSkuStock = (long)(productSkuPrice.IpmSkuStock - productSkuPrice.IpmSkuStock * argument.SkuQuantityVal.Value / 100d);
                                    break;
                                default:
                                    // Any other enum value stops processing with an exception
                                    // instead of leaving the stock unchanged.
                                    throw new ArgumentOutOfRangeException();
                            }
                        }
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// 获取选择的属性
        /// </summary>
        /// <param name="argument"></param>
        private SkuPropertyInfo GetSkuPropertyInfo(ProductSkupropertyQuantityAttributeArgument argument)
        {
            // skuPropertyList gathers every selected value in one flat list. attributesList keeps
            // one group per attribute that has a selection, in attribute order, and those groups
            // drive the combination build below.
            var skuPropertyList = new List<AliProductSkuProperty>();
            var attributesList = new List<List<AliProductSkuProperty>>();
            if (argument.AttributeList != null)
            {
                foreach (var productAttr in argument.AttributeList)
                {
                    if (productAttr.SelectedCount > 0)
                    {
                        var selCheckIdList = new List<long>();
                        if (productAttr.SelectedCount > 0)
                        {
                            foreach (var selItem in productAttr.SelectedItems)
                            {
                                selCheckIdList.Add(selItem.Id);
                            }
                        }
                        var proSkuValueList = new List<AliProductSkuProperty>();
                        // The cast requires each selected attribute to be an
                        // AliProductAttribute2WithChildren. Values are kept in the attribute's own
                        // order, not selection order, and selected ids that are absent from Values
                        // are dropped.
                        foreach (var provalue in ((AliProductAttribute2WithChildren)productAttr).Values)
                        {
                            if (selCheckIdList.Contains(provalue.Id))
                            {
                                var skuPrice = new AliProductSkuProperty(productAttr, provalue);
                                proSkuValueList.Add(skuPrice);
                            }
                        }
                        skuPropertyList.AddRange(proSkuValueList);

                        attributesList.Add(proSkuValueList);
                    }
                }
            }
            SkuPropertyInfo skuPropertyInfoNew = new SkuPropertyInfo(0, null, null, null, argument.SkuQuantityVal.Value,
                                                              0);
            var skuPriceList = new List<AliProductSkuPrice>();
            if (attributesList.Count > 0)
            {
                // sum[i] is the number of combinations formed by groups i through the end, with
                // the last slot set to 1. For group sizes 2 and 3 it is [6, 3, 1], so sum[0] is
                // the total count. Any empty group makes sum[0] zero, and no combinations are
                // built.
                int[] sum = new int[attributesList.Count + 1];
                sum[attributesList.Count] = 1;
                for (int i = attributesList.Count - 1; i >= 0; i--)
                {
                    sum[i] = sum[i + 1] * attributesList[i].Count;
                }
                for (int i = 0; i < sum[0]; i++)
                {
                    AliProductSkuProperty[] arr = new AliProductSkuProperty[attributesList.Count];
                    for (int j = 0; j < attributesList.Count; j++)
                    {
                        // Decodes i as a mixed-radix number. With sizes 2 and 3, i=4 picks
                        // (4%6)/3=1 from the first group and (4%3)/1=1 from the second; across i =
                        // 0..5 the last group varies fastest.
                        arr[j] = attributesList[j][(i % sum[j]) / sum[j + 1]];
                    }
                    var productSkuPrice = new AliProductSkuPrice(arr);
                    AliProductSkuPrice oldSkuPrice;
                    // Prefers the fields of a matching existing entry. Otherwise the highest
                    // existing price becomes the new entry's price, and failing that the product
                    // price.
                    if (TryGetOldValue(skuPropertyInfoNew.SkuPriceList, productSkuPrice.SkuPropertyList, out oldSkuPrice))
                    {
                        productSkuPrice.SkuPrice = oldSkuPrice.SkuPrice;
                        productSkuPrice.SkuCode = oldSkuPrice.SkuCode;
                        productSkuPrice.IpmSkuStock = oldSkuPrice.IpmSkuStock;
                    }
                    else if (skuPropertyInfoNew.SkuPriceList != null && skuPropertyInfoNew.SkuPriceList.Count > 0)
                    {
                        productSkuPrice.SkuPrice = skuPropertyInfoNew.SkuPriceList.Max(s => s.SkuPrice);
                    }
                    else
                    {
                        productSkuPrice.SkuPrice = skuPropertyInfoNew.ProductPrice;
                    }
                    skuPriceList.Add(productSkuPrice);
                }
                skuPropertyInfoNew.SkuPropertyList = new ReadOnlyCollection<AliProductSkuProperty>(skuPropertyList);
                skuPropertyInfoNew.SkuPriceList = new ReadOnlyCollection<AliProductSkuPrice>(skuPriceList);
            }
            else
            {
                // Both lists are null when no attribute has a selection; Process calls here only
                // after finding a selected attribute.
                skuPropertyInfoNew.SkuPropertyList = null;
                skuPropertyInfoNew.SkuPriceList = null;
            }
            return skuPropertyInfoNew;
        }

        /// <summary>
        /// Returns the first old entry that matches by AttrValueId, either because every new value
        /// is in it or because it has fewer values than the new list and all of them are in the new
        /// list. Null or empty input on either side gives false with a null result.
        /// </summary>
        private static bool TryGetOldValue(ReadOnlyCollection<AliProductSkuPrice> oldSkuPriceList, IList<AliProductSkuProperty> skuPropertyList, out AliProductSkuPrice result)
        {
            if (oldSkuPriceList != null && oldSkuPriceList.Count > 0 && skuPropertyList != null && skuPropertyList.Count > 0)
            {
                foreach (var skuPrice in oldSkuPriceList)
                {
                    var oldSkuPropertyList = skuPrice.SkuPropertyList;
                    // An entry is skipped only when both tests hold: it is not a smaller subset of
                    // the new values, and the new values are not all contained in it.
                    if (oldSkuPropertyList.Count >= skuPropertyList.Count || oldSkuPropertyList.Contains(s => !skuPropertyList.Contains(s2 => s2.AttrValueId == s.AttrValueId)))
                    {
                        if (skuPropertyList.Contains(s => !oldSkuPropertyList.Contains(s2 => s2.AttrValueId == s.AttrValueId)))
                        {
                            continue;
                        }
                    }

                    // The result keeps the old entry's value order and count, swapping in the new
                    // list's property object wherever the AttrValueId matches, so new values
                    // missing from a smaller old entry are not added.
                    IList<AliProductSkuProperty> tmpSkuPropertyList = new List<AliProductSkuProperty>();
                    foreach (var oldSkuProperty in skuPrice.SkuPropertyList)
                    {
                        AliProductSkuProperty tmpSkuProperty = skuPropertyList.FirstOrDefault(m => m.AttrValueId == oldSkuProperty.AttrValueId);
                        if (tmpSkuProperty != null)
                        {
                            tmpSkuPropertyList.Add(tmpSkuProperty);
                        }
                        else
                        {
                            tmpSkuPropertyList.Add(oldSkuProperty);
                        }
                    }
                    // Stock, price and code are copied so GetSkuPropertyInfo can carry them over
                    // to the regenerated combination.
                    result = new AliProductSkuPrice(tmpSkuPropertyList) { IpmSkuStock = skuPrice.IpmSkuStock, SkuPrice = skuPrice.SkuPrice, SkuCode = skuPrice.SkuCode };
                    return true;
                }
            }
            result = null;
            return false;
        }
    }
}
