/*
 * Checks product text for prohibited words, strips reported words from a product, and pushes
 * individually edited product fields to the store's API. FindAeProductProhibitedWords gathers
 * subject, property and detail text and runs the local word check, the remote service check, or
 * both, as shop settings select. It throws one ProhibitedException carrying every hit, and
 * ClearWord takes such an exception's details and removes each word from the matching part of an
 * AliProduct. PublishForField walks a submit item's results in field order, sending category,
 * attribute, price and stock fields from the product object and other fields from a single
 * database row, and records a status and message on each result. The static IndexOf helpers give
 * whole-word and token matching, and GetWhiteWords fills WhiteWords and BannedWords for the
 * current shop.
 */
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;

namespace JSON.GTA.Ali.BLL
{
    public partial class Product : JSON.GTA.BLL.BaseBll
    {
        /// <summary>
        /// Removes each reported prohibited word from the part of the product its Kind names: Title
        /// edits every subject and then resets Subject, ProductProperties edits ordinary, custom
        /// and SKU property values, and Detail edits the per-locale detail sources. Other kinds are
        /// ignored. The product is changed in place, and its property collections are replaced by
        /// new read-only collections.
        /// </summary>
        public void ClearWord(AliProduct product, ProhibitedException ex)
        {
            foreach (var proh in ex.Details)
            {
                switch (proh.Kind)
                {
                    case ProhibitedKind.Title:

                        //解决sp-autoimprove没有主题的bug添加非空判断
                        if (product.SubjectList.IsEmptyAndGreaterThanZero())
                        {
                            // Each value is padded with a space on both sides and ' word ' is
                            // replaced by a single space, so only space-delimited occurrences
                            // match, including ones at the very start or end; e.g. 'red hot bag'
                            // with word 'hot' becomes ' red bag ' and then 'red bag' after Trim.
                            foreach (var subjectItem in product.SubjectList)
                            {
                                //不能用Replace（string.Empty）
                                if (!string.IsNullOrWhiteSpace(subjectItem.Value))
                                {
                                    var subject = subjectItem.Value.Trim();
                                    subjectItem.Value = JSON.GTA.Utilities.StringUtility.Replace(" " + subject + " ", " " + proh.PrimaryWord + " ", " ", true, true)?.Trim();
                                }

                                // The same replacement runs a second time on the already-cleaned
                                // value, so an occurrence that becomes space-delimited only after
                                // the first pass is removed too; a value emptied by the first pass
                                // is skipped here.
                                if (!string.IsNullOrWhiteSpace(subjectItem.Value))
                                {
                                    var subject = subjectItem.Value.Trim();
                                    subjectItem.Value = JSON.GTA.Utilities.StringUtility.Replace(" " + subject + " ", " " + proh.PrimaryWord + " ", " ", true, true)?.Trim();
                                }
                            }

                        }
                        // Subject is refreshed from the cleaned en_US entry so the single-language
                        // subject matches the list; this needs an en_US entry to exist, and it
                        // runs even when the list check above was false.
                        product.Subject = product.SubjectList.FirstOrDefault(f => f.Name == "en_US").Value;


                        // Every case ends with continue, so several entries of the same kind are
                        // applied one after another to the already-cleaned text.
                        continue;
                    case ProhibitedKind.ProductProperties:
                        if (product.PropertyList != null)
                        {
                            // Works on a copy because the loop enumerates the original collection;
                            // each matching property is removed and replaced by a new
                            // AliProductProperty with the same AttrId, so edited entries move to
                            // the end of the list.
                            List<AliProductProperty> newPropertyList = product.PropertyList.ToList();

                            foreach (var ppropertyItem in product.PropertyList)
                            {
                                // PrimaryWord is used as a regular-expression pattern here, so any
                                // regex metacharacters in it keep their regex meaning; matching
                                // ignores case and is not limited to whole words.
                                if (!string.IsNullOrWhiteSpace(ppropertyItem.AttrValue) && Regex.IsMatch(ppropertyItem.AttrValue, proh.PrimaryWord, RegexOptions.IgnoreCase))
                                {
                                    newPropertyList.Remove(ppropertyItem);
                                    //续速卖通正在修复的问题：清理敏感词自动替换触发失败的情况
                                    var newWord = Regex.Replace(ppropertyItem.AttrValue, proh.PrimaryWord, string.Empty, RegexOptions.IgnoreCase);
                                    // After the regex removal, StringUtility.Replace runs over the
                                    // result with the same word as a second cleaning pass; a blank
                                    // result skips that pass but still replaces the original
                                    // property.
                                    if (!string.IsNullOrWhiteSpace(newWord))
                                    {
                                        newWord = JSON.GTA.Utilities.StringUtility.Replace(newWord, proh.PrimaryWord, string.Empty, true);
                                    }
                                    newPropertyList.Add(new AliProductProperty(ppropertyItem.AttrId, newWord));

                                }
                            }

                            product.PropertyList = new ReadOnlyCollection<AliProductProperty>(newPropertyList);
                        }

                        if (product.CustomPropertyList != null)
                        {
                            // Custom properties are edited in place and all of them are re-added
                            // in their original order, so the new list only rewraps the same
                            // objects.
                            List<AliProductCustomProperty> newCustomPropertyList = new List<AliProductCustomProperty>();
                            foreach (var customPropertyItem in product.CustomPropertyList)
                            {
                                // Name and Value are cleaned independently, each only when it is
                                // non-blank and matches the pattern.
                                if (!string.IsNullOrWhiteSpace(customPropertyItem.Name) && Regex.IsMatch(customPropertyItem.Name, proh.PrimaryWord, RegexOptions.IgnoreCase))
                                {
                                    customPropertyItem.Name = Regex.Replace(customPropertyItem.Name, proh.PrimaryWord, string.Empty, RegexOptions.IgnoreCase);
                                }

                                if (!string.IsNullOrWhiteSpace(customPropertyItem.Value) && Regex.IsMatch(customPropertyItem.Value, proh.PrimaryWord, RegexOptions.IgnoreCase))
                                {
                                    customPropertyItem.Value = Regex.Replace(customPropertyItem.Value, proh.PrimaryWord, string.Empty, RegexOptions.IgnoreCase);
                                }

                                newCustomPropertyList.Add(customPropertyItem);
                            }

                            product.CustomPropertyList = new ReadOnlyCollection<AliProductCustomProperty>(newCustomPropertyList);
                        }

                        if (product.SkuPropertyList != null)
                        {
                            // As with ordinary properties a copy is edited, but a matching SKU
                            // property stays the same object with its CustomAttrValue cleaned, and
                            // is moved to the end of the list.
                            List<AliProductSkuProperty> newskuPropertyList = product.SkuPropertyList.ToList();
                            foreach (var skupropertyItem in product.SkuPropertyList)
                            {
                                if (!string.IsNullOrWhiteSpace(skupropertyItem.CustomAttrValue) && Regex.IsMatch(skupropertyItem.CustomAttrValue, proh.PrimaryWord, RegexOptions.IgnoreCase))
                                {
                                    newskuPropertyList.Remove(skupropertyItem);
                                    skupropertyItem.CustomAttrValue = Regex.Replace(skupropertyItem.CustomAttrValue, proh.PrimaryWord, string.Empty, RegexOptions.IgnoreCase);
                                    newskuPropertyList.Add(skupropertyItem);
                                }
                            }

                            product.SkuPropertyList = new ReadOnlyCollection<AliProductSkuProperty>(newskuPropertyList);
                        }
                        continue;
                    case ProhibitedKind.Detail:
                        // Detail cleaning is handed to DeTailLocale.Replace for the product's
                        // detail sources, with the same case-insensitive pattern and an empty
                        // replacement.
                        DeTailLocale.Replace(product.DetailSourceList, proh.PrimaryWord, string.Empty, RegexOptions.IgnoreCase);
                        continue;
                    default:
                        continue;
                }
            }
        }

        /// <summary>
        /// Builds the text to check from the product: with isMultilin all subject values are joined
        /// with spaces, otherwise only Subject is used; property text comes from
        /// GetProhibitedForProperty and detail text from DeTailLocale.CharacterData. Throws
        /// ProhibitedException when any word is found.
        /// </summary>
        public void FindAeProductProhibitedWords(AliProduct product, bool isMultilin = true)
        {
            FindAeProductProhibitedWords(product.CategoryId,
                                         isMultilin ? string.Join(" ", product.SubjectList.Select(o => o.Value)) : product.Subject,
                                         GetProhibitedForProperty(product.PropertyList, product.CustomPropertyList, product.SkuPropertyList),
                                         DeTailLocale.CharacterData(product.DetailSourceList));
        }

        /// <summary>
        /// Any text argument may be null, since PublishForField passes only the part it is about to
        /// submit; categoryId is only forwarded to the service check.
        /// </summary>
        private void FindAeProductProhibitedWords(long categoryId, string subject, string[] productProperties, string detail)
        {
            // With TortActionType.NoCheck, neither the local check nor the service check runs, and
            // nothing is ever thrown.
            if (ShopSetting.SelectTortActionType == TortActionType.NoCheck)
            {
                return;
            }

            // Local hits come first in the combined list, followed by the service's hits.
            List<ProhibitedInfo> aliProhibitedInfos = new List<ProhibitedInfo>();

            // DetectionType.My selects the local word check; DetectionTypes being null or lacking
            // My skips it.
            if (ShopSetting.DetectionTypes?.Contains(Entity.DetectionType.My) == true)
            {
                aliProhibitedInfos = Localprohibitedwords(subject, productProperties, detail);
            }

            ProhibitedInfo[] serviceProhibitedInfos = new ProhibitedInfo[] { };
            // DetectionType.Smt selects the remote check through _productAPI; when it is off, the
            // empty array keeps the AddRange below harmless.
            if (ShopSetting.DetectionTypes?.Contains(Entity.DetectionType.Smt) == true)
            {
                serviceProhibitedInfos = _productAPI.FindAeProductProhibitedWords(categoryId, subject, productProperties, detail);
            }

            // Both checks finish before anything is thrown, so one exception carries every hit
            // from both sources, which is the list ClearWord walks.
            aliProhibitedInfos.AddRange(serviceProhibitedInfos);
            if (aliProhibitedInfos.ToArray() != null && aliProhibitedInfos.ToArray().Length > 0)
                throw new ProhibitedException(aliProhibitedInfos.ToArray());
        }

        /// <summary>
        /// 白名单
        /// </summary>
        private string[] WhiteWords
        {
            get;
            set;
        }

        /// <summary>
        /// 获取白名单
        /// </summary>
        public void GetWhiteWords()
        {
            // Both lists are fetched anew on each call and replace earlier values; white words are
            // queried by the current shop's ShopId and only each entry's Word text is kept.
            var words = JSON.GTA.ApiClient.GetProhibitedClient().GetWhiteWordsByShop(base.CurrentShop.ShopId);
            WhiteWords = words.Select(s => s.Word).ToArray();
            //获取共享的黑白名单
            var cs = JSON.GTA.BLL.SettingBLL.CreateInstance();
            // The shared banned-word list comes from the setting service; if the query returns
            // null, BannedWords becomes null rather than an empty list.
            this.BannedWords = cs.QueryServerWordcquiredata()?.ToList();
        }

        /// <summary>
        /// 违禁词数据
        /// </summary>
        private List<string> BannedWords
        {
            get;
            set;
        }

        /// <summary>
        /// Finds findText in source from postion and returns its index, or -1 when there is none.
        /// With fullWord a hit is rejected when it runs into a neighbouring character: its first
        /// character and the one before it are both accepted by VerifyCharacter, or its last
        /// character and the one after it are; the search then resumes one position further.
        /// </summary>
        public static int IndexOf(string source, string findText, int postion, bool ignoreCase, bool fullWord)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            // For example, if VerifyCharacter accepts letters, finding 'car' in 'cargo car' with
            // fullWord first hits index 0, is rejected because 'g' follows, resumes at 1 and
            // returns 6.
            int index = postion, findIndex = -1;
            while (true)
            {
                findIndex = -1;
                if (ignoreCase)
                {
                    findIndex = source.IndexOf(findText, index, StringComparison.OrdinalIgnoreCase);
                }
                else
                {
                    // Without ignoreCase this string.IndexOf overload compares using the current
                    // culture, while the ignoreCase path above is ordinal.
                    findIndex = source.IndexOf(findText, index);
                }

                // findText must be non-empty here because its first and last characters are read;
                // a hit at the start or end of source has no neighbour on that side and passes
                // that half of the test.
                if (findIndex != -1 && fullWord && ((VerifyCharacter(findText[0]) && findIndex != 0 && VerifyCharacter(source[findIndex - 1])) || (VerifyCharacter(findText[findText.Length - 1]) && (findIndex + findText.Length != source.Length) && VerifyCharacter(source[findIndex + findText.Length]))))
                {
                    // Advancing by one rather than by findText's length lets overlapping later
                    // hits still be found.
                    index = findIndex + 1;
                    continue;
                }
                break;
            }

            return findIndex;
        }

        /// <summary>
        /// Returns true when source, split on spaces, periods, hyphens and underscores, has a token
        /// equal to findText ignoring case; e.g. 'red-car.model' contains 'car' but not 'cars'. A
        /// findText holding one of those separators never matches, and a source made only of
        /// separators yields no tokens and false.
        /// </summary>
        public static bool IndexOf(string source, string findText)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            string[] str = source.Split(new string[] { " ", ".", "-", "_" }, StringSplitOptions.RemoveEmptyEntries);

            return (str != null && str.Any())
                ? str.Count(c => c.Equals(findText, StringComparison.OrdinalIgnoreCase)) > 0 : false;
        }

        /// <summary>
        /// True when c occurs in Characters; the five-argument IndexOf uses it to decide which
        /// neighbouring characters count as part of a word.
        /// </summary>
        private static bool VerifyCharacter(char c)
        {
            return (Characters.IndexOf(c) != -1) ? true : false;
        }

        /// <summary>
        /// Resubmits the fields of a product that have not yet succeeded and returns true if at
        /// least one field was submitted successfully in this call. Each result gets its own Status
        /// and Message; an exception from one field, including a ProhibitedException from a word
        /// check, fails only that field and the loop goes on. Passing theBannedWord as true skips
        /// every prohibited-word check.
        /// </summary>
        public bool PublishForField(JSON.GTA.Ali.Entity.ProductSubmitItem item, bool theBannedWord)
        {
            bool bIsSubmited = false;
            #region 修改
            if (item != null && item.Results != null && item.Results.Length > 0)
            {
                // Only results not yet successful seed the field list; if all have succeeded,
                // nothing is done and false is returned.
                var fieldNames = item.Results.Where(r => r.Status != SubmitStatus.Success).Select(r => r.Field).ToArray();
                if (fieldNames.Length > 0)
                {
                    // fields tracks which of these still need the database row in the second
                    // phase; fields handled directly from the product are removed from it as they
                    // are processed.
                    List<JSON.GTA.Ali.Entity.Field> fields = new List<JSON.GTA.Ali.Entity.Field>(fieldNames);
                    // This first pass visits every result in Field.Index order, including ones
                    // already successful, but acts only on the category, attribute, price and
                    // stock fields.
                    foreach (var submitResult in item.Results.OrderBy(i => i.Field.Index).ToArray())
                    {
                        try
                        {
                            //验证店铺与产品的币种必须一致
                            if (submitResult.Field.SmtName == "categoryId" || submitResult.Field.SmtName == "productCategoryAttributes" || submitResult.Field.SmtName == "PRODUCT_PRICE")
                            {
                                // A currency mismatch with the shop fails category, attribute and
                                // price fields before any API call, and continue skips the rest of
                                // this result.
                                if (item.Product.Currency != base.CurrentShop.Currency)
                                {
                                    submitResult.Status = SubmitStatus.Fail;
                                    submitResult.Message = "当前产品货币单位与店铺单位不一致";
                                    continue;
                                }
                            }
                            if (submitResult.Field.SmtName == "categoryId" || submitResult.Field.SmtName == "productCategoryAttributes")
                            {
                                fields.Remove(submitResult.Field);
                                _productDAL.GetProductSkuPrice(item.Product, submitResult.Field);
                                if (!theBannedWord)
                                {
                                    // Only property text is checked here; a hit throws before the
                                    // image upload and attribute edit, and the catch below fails
                                    // this field.
                                    FindAeProductProhibitedWords(item.Product.CategoryId, null, GetProhibitedForProperty(item.Product.PropertyList, item.Product.CustomPropertyList, item.Product.SkuPropertyList), null);
                                }
                                UploadSkuImages(item.Product);
                                if (_productAPI.EditProductAttr(item.Product, submitResult.Field))
                                {
                                    submitResult.Message = string.Empty;
                                    submitResult.Status = SubmitStatus.Success;
                                    bIsSubmited = true;
                                }
                                else
                                {
                                    submitResult.Status = SubmitStatus.Fail;
                                    submitResult.Message = Lang.ApiUnknownExceptionMessage;
                                }
                                //更新类目属性，则先获取并修改SKU价格
                            }
                            else if (submitResult.Field.SmtName == "IpmSkuStock" || submitResult.Field.SmtName == "PRODUCT_PRICE")
                            {
                                fields.Remove(submitResult.Field);
                                var skuOptions = new List<AliProductSkuOption>();
                                // One option is built per SKU price row; a product without SKU
                                // price rows is sent as a single option using the product-level
                                // price, discount price, SKU code and stock, with no SKU
                                // properties.
                                if (item.Product.SkuPriceList?.Any() == true)
                                {
                                    foreach (var skuPrice in item.Product.SkuPriceList)
                                    {
                                        // The option image is the first SKU property image that
                                        // has a URI, falling back to the product's main image.
                                        var image = skuPrice.SkuPropertyList.FirstOrDefault(s => !string.IsNullOrWhiteSpace(s.CustomImage?.ImageUri))?.CustomImage?.ImageUri;
                                        if (string.IsNullOrWhiteSpace(image))
                                        {
                                            image = item.Product.Image;
                                        }
                                        // Stock is cast to int, and ProductId must have a value; a
                                        // missing id throws and the catch fails the field.
                                        skuOptions.Add(new AliProductSkuOption(item.Product.ProductId.Value, item.Product.Subject, image, item.Product.CategoryId, skuPrice.SkuPropertyList.ToArray(), skuPrice.SkuPrice, skuPrice.SkuDiscountPrice, skuPrice.SkuCode, (int)skuPrice.IpmSkuStock));
                                    }

                                }
                                else
                                {
                                    skuOptions.Add(new AliProductSkuOption(item.Product.ProductId.Value, item.Product.Subject, item.Product.Image, item.Product.CategoryId, null, item.Product.ProductPrice, item.Product.DiscountPrice, item.Product.SkuCode, (int)item.Product.IpmSkuStock));
                                }
                                if (submitResult.Field.SmtName == "IpmSkuStock")
                                {
                                    // Stock for all options goes out in a single call.
                                    if (_productAPI.EditSKUStocks(item.Product.ProductId.Value, skuOptions.ToArray()))
                                    {
                                        submitResult.Message = string.Empty;
                                        submitResult.Status = SubmitStatus.Success;
                                        bIsSubmited = true;
                                    }
                                    else
                                    {
                                        submitResult.Status = SubmitStatus.Fail;
                                        submitResult.Message = Lang.ApiUnknownExceptionMessage;
                                    }
                                }
                                else if (submitResult.Field.SmtName == "PRODUCT_PRICE")
                                {
                                    // Prices go out one option per call; every option is attempted
                                    // even after a failure, and any single failure fails the whole
                                    // field.
                                    var isSkuPrice = true;
                                    foreach (var skuOption in skuOptions)
                                    {
                                        if (!_productAPI.EditSKUPrices(item.Product.ProductId.Value, skuOption))
                                        {
                                            isSkuPrice = false;
                                        }
                                    }
                                    if (isSkuPrice)
                                    {
                                        submitResult.Message = string.Empty;
                                        submitResult.Status = SubmitStatus.Success;
                                        bIsSubmited = true;
                                    }
                                    else
                                    {
                                        submitResult.Status = SubmitStatus.Fail;
                                        submitResult.Message = Lang.ApiUnknownExceptionMessage;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // The exception text becomes the field's message, so a prohibited-word
                            // hit is reported on the field it blocked.
                            submitResult.Status = SubmitStatus.Fail;
                            submitResult.Message = ex.Message;
                        }
                    }

                    // Second phase: the remaining fields are read from the product's database row;
                    // if the query returns anything other than exactly one row, these results keep
                    // their earlier status and message.
                    if (fields.Count > 0)
                    {
                        fieldNames = fields.ToArray();
                        using (var table = _productDAL.GetDataForFiled(item.Product.ID, fieldNames))
                        {
                            if (table.Rows.Count == 1)
                            {
                                // This pass again visits all results in Field.Index order;
                                // currency fields are only re-checked for a mismatch, and the
                                // others are processed only while not yet successful.
                                foreach (var submitResult in item.Results.OrderBy(i => i.Field.Index).ToArray())
                                {
                                    if (submitResult.Field.SmtName == "categoryId" || submitResult.Field.SmtName == "productCategoryAttributes" || submitResult.Field.SmtName == "PRODUCT_PRICE")
                                    {
                                        if (item.Product.Currency != base.CurrentShop.Currency)
                                        {
                                            submitResult.Status = SubmitStatus.Fail;
                                            submitResult.Message = "当前产品货币单位与店铺单位不一致";
                                        }
                                    }
                                    else
                                    {
                                        if (submitResult.Status != SubmitStatus.Success)
                                        {
                                            try
                                            {
                                                // obj is the raw column value named by the field's
                                                // DBName, and DBName picks the branch below,
                                                // compared ignoring case.
                                                var obj = table.Rows[0][submitResult.Field.DBName];

                                                if (string.Compare(submitResult.Field.DBName, "GroupIds", true) == 0)
                                                {
                                                    // GroupIds holds a comma-separated list; parts that
                                                    // are not valid longs are dropped, e.g. '12,x,34'
                                                    // gives 12 and 34. With no valid id the field fails
                                                    // and no API call is made.
                                                    var ids = new List<long>();
                                                    var value = (obj == null ? string.Empty : obj.ToString());
                                                    if (!string.IsNullOrWhiteSpace(value))
                                                    {
                                                        long id;
                                                        foreach (var it in value.Split(','))
                                                        {
                                                            if (long.TryParse(it, out id))
                                                                ids.Add(id);
                                                        }
                                                    }
                                                    if (!ids.Any())
                                                    {
                                                        submitResult.Message = Lang.MustSelectAGroup;
                                                        submitResult.Status = SubmitStatus.Fail;
                                                    }
                                                    else
                                                    {
                                                        // The return value of SetProductGroupIds is not
                                                        // inspected; success is recorded once the call
                                                        // returns without throwing.
                                                        _productAPI.SetProductGroupIds(item.Product.ProductId.Value, new ReadOnlyCollection<long>(ids));
                                                        submitResult.Message = string.Empty;
                                                        submitResult.Status = SubmitStatus.Success;
                                                        bIsSubmited = true;
                                                    }
                                                }
                                                else if (string.Compare(submitResult.Field.DBName, "SizeChartId", true) == 0)
                                                {
                                                    long sizeChartId;
                                                    // The size chart id must parse and be positive; a
                                                    // null column makes ToString throw, and the catch
                                                    // fails the field.
                                                    if (long.TryParse(obj.ToString(), out sizeChartId) && sizeChartId > 0)
                                                    {
                                                        if (_productAPI.EditSizeChartId(item.Product.ProductId.Value, sizeChartId))
                                                        {
                                                            submitResult.Message = string.Empty;
                                                            submitResult.Status = SubmitStatus.Success;
                                                            bIsSubmited = true;
                                                            // continue skips the failure handling below once the
                                                            // edit succeeds.
                                                            continue;
                                                        }
                                                    }
                                                    submitResult.Status = SubmitStatus.Fail;
                                                    // A failed parse leaves sizeChartId at 0, so a
                                                    // missing or non-positive id gets the
                                                    // choose-template message, while a valid id whose
                                                    // edit failed gets the generic API message.
                                                    if (sizeChartId <= 0)
                                                        submitResult.Message = "选择尺码模版后再发布";
                                                    else
                                                        submitResult.Message = Lang.ApiUnknownExceptionMessage;
                                                }
                                                else if (string.Compare(submitResult.Field.DBName, "SubjectList", true) == 0)
                                                {
                                                    // The word check runs on the raw JSON text of the
                                                    // column, before it is parsed.
                                                    if (!theBannedWord)
                                                    {
                                                        if (!String.IsNullOrEmpty(obj?.ToString()))
                                                            FindAeProductProhibitedWords(item.Product.CategoryId, obj.ToString(), null, null);
                                                    }
                                                    // The column holds a JSON array of name/value pairs
                                                    // keyed by locale name.
                                                    var subjectList = Newtonsoft.Json.JsonConvert.DeserializeObject<ReadOnlyCollection<CommonModel>>(obj?.ToString());
                                                    var submitErrors = new List<string>();
                                                    // Only locales configured under SettingKeys.Subjects
                                                    // are sent, each in its own call; a locale without a
                                                    // non-empty entry is skipped, and a failing locale
                                                    // is recorded without stopping the others.
                                                    foreach (var locale in AliSettingKeysBLL.Ensureinstance(SettingKeys.Subjects).Datas)
                                                    {
                                                        var subject = subjectList.FirstOrDefault(o => o.Name == locale.ToString() && !string.IsNullOrEmpty(o.Value));
                                                        if (subject == null)
                                                            continue;
                                                        try
                                                        {
                                                            _productAPI.EditMultilingual(null, subject, locale, item.Product.ProductId);
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            submitErrors.Add(string.Format("语种:{0},错误:{1}", locale.GetDisplayName(), ex.Message));
                                                        }
                                                    }

                                                    // When IsEmptyAndGreaterThanZero holds for the
                                                    // collected errors, they are joined one per line
                                                    // into the failure message; otherwise the field
                                                    // succeeds, even when no locale was sent.
                                                    if (submitErrors.IsEmptyAndGreaterThanZero())
                                                    {
                                                        submitResult.Message = string.Join("\r\n", submitErrors);
                                                        submitResult.Status = SubmitStatus.Fail;
                                                    }
                                                    else
                                                    {
                                                        submitResult.Message = string.Empty;
                                                        submitResult.Status = SubmitStatus.Success;
                                                        bIsSubmited = true;
                                                    }
                                                }
                                                else if (string.Compare(submitResult.Field.DBName, "DetailSourceList", true) == 0)
                                                {
                                                    var urlViryCodes = new Dictionary<string, string>();//URL VIRTUAL CODES
                                                    // Detail images are uploaded before the word check
                                                    // and the per-locale edits.
                                                    UploadDetailSourceListImages(item.Product, urlViryCodes);
                                                    if (!theBannedWord)
                                                    {
                                                        if (!String.IsNullOrEmpty(obj?.ToString()))
                                                            FindAeProductProhibitedWords(item.Product.CategoryId, null, null, obj.ToString());
                                                    }
                                                    // The locale texts sent come from the product's
                                                    // DetailSourceList, not from the database column,
                                                    // which is only used for the word check.
                                                    var deTails = item.Product.DetailSourceList;
                                                    var submitErrors = new List<string>();
                                                    foreach (var locale in AliSettingKeysBLL.Ensureinstance(SettingKeys.DetailSourceLists).Datas)
                                                    {
                                                        var deTail = deTails.FirstOrDefault(o => o.LocaleType == locale);
                                                        // A configured locale missing from the product is
                                                        // sent as an empty DeTailLocale rather than skipped,
                                                        // so every configured locale gets a call.
                                                        if (deTail == null)
                                                            deTail = new DeTailLocale { };
                                                        try
                                                        {
                                                            _productAPI.EditMultilingual(deTail, null, locale, item.Product.ProductId);
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            submitErrors.Add(string.Format("语种:{0},错误:{1}", locale.GetDisplayName(), ex.Message));
                                                        }
                                                    }

                                                    if (submitErrors.IsEmptyAndGreaterThanZero())
                                                    {
                                                        submitResult.Message = string.Join("\r\n", submitErrors);
                                                        submitResult.Status = SubmitStatus.Fail;
                                                    }
                                                    else
                                                    {
                                                        submitResult.Message = string.Empty;
                                                        submitResult.Status = SubmitStatus.Success;
                                                        bIsSubmited = true;
                                                    }
                                                }
                                                else
                                                {
                                                    // All other fields are sent as one string through
                                                    // EditSimpleProductFiled under the field's SmtName;
                                                    // a null column becomes an empty string.
                                                    var value = obj == null ? string.Empty : obj.ToString();

                                                    if (string.Compare(submitResult.Field.DBName, "ReduceStrategy", true) == 0)
                                                    {
                                                        // ReduceStrategy maps '1' to place_order_withhold
                                                        // and every other value, including an empty one, to
                                                        // payment_success_deduct.
                                                        value = value == "1" ? AliReduceStrategy.place_order_withhold.ToString() : AliReduceStrategy.payment_success_deduct.ToString();
                                                    }
                                                    else if (string.Compare(submitResult.Field.DBName, "SUBJECT", true) == 0)
                                                    {
                                                        if (!theBannedWord)
                                                        {
                                                            FindAeProductProhibitedWords(item.Product.CategoryId, value, null, null);
                                                        }
                                                    }
                                                    else if (string.Compare(submitResult.Field.DBName, "DETAIL", true) == 0)
                                                    {
                                                        //image
                                                        UploadDescriptionImages(item.Product);
                                                        // For DETAIL the database value is replaced by the
                                                        // product's Detail after its images are uploaded,
                                                        // and that text is what gets checked and sent.
                                                        value = item.Product.Detail;

                                                        if (!theBannedWord)
                                                        {
                                                            FindAeProductProhibitedWords(item.Product.CategoryId, null, null, value);
                                                        }
                                                    }
                                                    else if (string.Compare(submitResult.Field.DBName, "ImageURLs", true) == 0)
                                                    {
                                                        UploadProductImages(item.Product);
                                                        // ImageURLs is sent as the uploaded images' URIs
                                                        // joined with semicolons.
                                                        value = string.Join(";", item.Product.Images.Select(s => s.ImageUri));
                                                    }
                                                    if (_productAPI.EditSimpleProductFiled(item.Product.ProductId.Value, submitResult.Field.SmtName, value))
                                                    {
                                                        if (string.Compare(submitResult.Field.DBName, "DETAIL", true) == 0)
                                                        {
                                                            try
                                                            {
                                                                // Linking the product to marketing modules happens
                                                                // only after a successful DETAIL edit, and any
                                                                // exception from it is swallowed so it cannot fail
                                                                // the field.
                                                                MarketingModuleBLL.CreateInstances(base.CurrentShop).AddProductRelation(item.Product);/*关联营销产品分类*/
                                                            }
                                                            catch { }
                                                        }
                                                        submitResult.Message = string.Empty;
                                                        submitResult.Status = SubmitStatus.Success;
                                                        bIsSubmited = true;
                                                    }
                                                    else
                                                    {
                                                        submitResult.Status = SubmitStatus.Fail;
                                                        submitResult.Message = Lang.ApiUnknownExceptionMessage;
                                                    }

                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                submitResult.Status = SubmitStatus.Fail;
                                                submitResult.Message = ex.Message;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            #endregion
            // True when at least one field reached Success during this call; results that were
            // already successful beforehand do not count.
            return bIsSubmited;
        }
    }
}
