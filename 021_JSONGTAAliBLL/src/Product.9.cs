/*
 * Checks product prices against the shop's minimum price, runs prohibited-word searches on
 * products, uploads marketing images, and validates product data before publishing. Most
 * validators read a rule from ValidateRule for the Ali shop type and check only when it is
 * enabled. They return an error string, or null or empty when the data passes. ValidateProduct
 * merges their results into one multi-line text. System attribute validation binds the product's
 * properties onto the category's attribute tree, loading child attributes level by level. Price
 * and image checks throw, while prohibited-word checks report through ErrorMessage or dialogs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Exceptions;
using JSON.GTA.API.Contract;
using JSON.GTA.ComponentModel;
using JSON.GTA.Entity;
using JSON.GTA.Validate;
using System.Collections.ObjectModel;
using System.Windows.Threading;


using JSON.GTA.BLL;
using JSON.GTA.ValidateHandler;
using JSON.GTA.Caching;
using JSON.GTA.BasicLibrary;

namespace JSON.GTA.Ali.BLL
{
    public partial class Product : BaseBll
    {
        /// <summary>
        /// Runs NewMethod first. Price floors are enforced only when IsMinPrice is set, and any
        /// violation throws a plain Exception whose message names the floor.
        /// </summary>
        void CheckPrice(AliProduct product)
        {
            this.NewMethod(product);

            if (ShopSetting.IsMinPrice)
            {
                // A blank MinPrice gives a floor of 1, and "5.5" gives 5.5. Non-numeric text makes
                // double.Parse throw a FormatException, which propagates to the caller.
                double mixPrice = string.IsNullOrWhiteSpace(ShopSetting.MinPrice) ? 1 : double.Parse(ShopSetting.MinPrice);
                // When SKU prices exist, only they are compared and ProductPrice is ignored. With
                // a floor of 5 and SKU prices 6 and 4.9, the 4.9 SKU triggers the exception.
                if (product.HasSkuPriceList)
                {
                    if (product.SkuPriceList.Contains(p => p.SkuPrice < mixPrice))
                    {
                        throw new Exception(String.Format("产品的售价低于店铺设置的最低价预警：{0}", mixPrice));
                    }
                }
                else if (product.ProductPrice < mixPrice)
                {
                    throw new Exception(String.Format("产品的售价低于店铺设置的最低价预警：{0}", mixPrice));
                }

                #region 判断国家调价后的价格

                // Runs only after the base prices pass. CountryNames receives the quote type, the
                // configuration, product.MinPrice and the floor, and returns the countries whose
                // adjusted price falls below the floor. Distinct keeps repeated names out of the
                // message.
                if (product.NationalQuoteConfiguration != null)
                {
                    //获取调价后低于最低价的国家
                    List<string> countryNames = NationalQuoteConfiguration.CountryNames
                        (product.SelectNationalQuoteType
                        , product.NationalQuoteConfiguration
                        , product.MinPrice
                        , mixPrice);

                    if (countryNames.IsEmptyAndGreaterThanZero())
                    {
                        throw new Exception(String.Format("国家:{0}调价后,价格低于店铺设置的最低价预警：{1}", String.Join(",", countryNames.Distinct()), mixPrice));
                    }
                }

                #endregion
            }
        }

        /// <summary>
        /// Checks each product in turn, and isMultilin is passed straight to the word search.
        /// Prohibited-word hits are written to the product's ErrorMessage instead of being thrown.
        /// Other exceptions are shown to the user, and the loop continues with the next product.
        /// </summary>
        public void CheckProhibitedProcess(bool isMultilin, params AliProduct[] products)
        {
            foreach (AliProduct item in products)
            {
                try
                {
                    this.FindAeProductProhibitedWords(item, isMultilin);
                }
                catch (ProhibitedException ex)
                {
                    // Each hit becomes one indented line with bold markup. It holds the display
                    // name of the field kind, the matched word, and its types in quotes, joined
                    // with 、.
                    var messages = string.Join(Environment.NewLine, ex.Details.Select(i => string.Format("    “<B>{0}</B>”中包含违禁词“<B>{1}</B>”,违禁词的类型：<B>{2}</B>",
                        DisplayHelper.GetDisplayName(i.Kind), i.PrimaryWord, string.Join("、", i.Types.Select(t => "“" + DisplayHelper.GetDisplayName(t) + "”")))));

                    // In Filtration mode the words are stripped from the product by ClearWord, and
                    // the error text is cleared instead of reported.
                    if (ShopSetting.SelectTortActionType == TortActionType.Filtration)
                    {
                        this.ClearWord(item, ex);
                        item.ErrorMessage = String.Empty;
                        break;
                    }

                    // Callers must read ErrorMessage afterwards, because a found word never raises
                    // an exception out of this method.
                    item.ErrorMessage = messages;                    
                }
                catch (Exception ex)
                {
                    // ErrorMessage is left unchanged here, so a failed search is visible only
                    // through the message box.
                    UserInterfaceFactory.Message.ShowMessage(string.Format("查询侵权关键词时出错：{0}", ex.Message));

                   
                }

            }
        }

        /// <summary>
        /// Rebuilds MarketImages in the same order. Blank entries become null-valued models. Each
        /// other image is uploaded to OSS or to the photo bank depending on isUpToOss. On success
        /// the entry takes the returned URL; when the upload returns false, the original entry is
        /// kept.
        /// </summary>
        void UploadMarketImages(AliProduct product, bool isUpToOss = false, string folder = "", bool isUploadWebImgByOss = true, OssBucketName bucketName = OssBucketName.Image)
        {
            if (product.MarketImages.IsEmptyAndGreaterThanZero())
            {
                // Blank paths are left out of the size, format and photo-bank checks, but they are
                // still carried into the rebuilt list by the loop below.
                var upPaths = product.MarketImages.Select(o => o.Value).Where(w => !String.IsNullOrWhiteSpace(w));
                // validateGif never returns false; it throws on a GIF. A false result from
                // VerifyImageSize leaves MarketImages exactly as it was.
                if (VerifyImageSize(upPaths?.ToList()) && validateGif(upPaths))
                {
                    // Queried once for all paths, and the result is handed to every per-image
                    // upload call.
                    var photoBankUrls = _imageAPI.QueryPhotoBankImageByPaths(upPaths?.ToArray());
                    List<CommonModel> list = new List<CommonModel>();

                    foreach (var item in product.MarketImages)
                    {

                        if (String.IsNullOrWhiteSpace(item.Value))
                        {
                            list.Add(new CommonModel(item.Name, null));
                        }
                        else
                        {
                            string url = item.Value;
                            // Any upload exception is replaced by ImageUploadFailException. This
                            // aborts the whole loop before MarketImages is reassigned, so the
                            // product keeps its original list.
                            try
                            {

                                if (isUpToOss)
                                {
                                    // The URL is passed by ref. When the call returns true, url
                                    // holds the uploaded address used for the new model.
                                    if (TryUploadImageToOSS(ref url, photoBankUrls, folder, isUploadWebImgByOss,
                                        bucketName))
                                    {
                                        var model = new CommonModel(item.Name, url);
                                        list.Add(model);
                                    }
                                    else
                                    {
                                        list.Add(item);
                                    }

                                }
                                else
                                {
                                    if (TryUploadImage(ref url, photoBankUrls))
                                    {
                                        var model = new CommonModel(item.Name, url);
                                        list.Add(model);
                                    }
                                    else
                                    {
                                        list.Add(item);
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                throw new ImageUploadFailException("产品营销图片上传失败,请尝试重试或修改.");
                            }
                        }
                    }

                    // Assigned only after every image has been handled, so a partial list never
                    // replaces the original.
                    product.MarketImages = new ReadOnlyCollection<CommonModel>(list);
                }
            }
        }

        /// <summary>
        /// Compares extensions after ToUpper, so both "a.gif" and "b.GIF" throw. Paths without an
        /// extension pass.
        /// </summary>
        private bool validateGif(IEnumerable<string> imgs)
        {
            foreach (var item in imgs)
            {
                if (System.IO.Path.GetExtension(item).ToUpper() == ".GIF")
                {
                    throw new Exception("营销图不支持GIF格式图片");
                }
            }
            return true;
        }


        /// <summary>
        /// Collects every validator's messages into one string, one per line, starting with
        /// fullProduct.Error. AppendLine adds a line break even for a null Error, so a fully valid
        /// product still yields whitespace. Callers should therefore test the result as whitespace
        /// rather than as empty.
        /// </summary>
        public string ValidateProduct(AliProduct fullProduct)
        {
            StringBuilder builder = new StringBuilder();

            builder.AppendLine(fullProduct.Error);

            string msg = this.ValidateSystemAttr(fullProduct.CategoryId, fullProduct.PropertyList);
            if (!string.IsNullOrEmpty(msg))
            {
                builder.AppendLine(msg);
            }

            msg = this.ValidateFreight(fullProduct.FreightTemplateId);
            if (!string.IsNullOrEmpty(msg))
            {
                builder.AppendLine(msg);
            }

            msg = this.ValidatePromise(fullProduct.PromiseTemplateID);
            if (!string.IsNullOrEmpty(msg))
            {
                builder.AppendLine(msg);
            }

            // The null-conditional makes a null group list skip the check, just as an empty list
            // does.
            if (fullProduct.GroupIds?.Any() == true)
            {
                msg = this.ValidateGroup(fullProduct.GroupIds);
                if (!string.IsNullOrEmpty(msg))
                {
                    builder.AppendLine(msg);
                }
            }

            // These four helpers append to the builder directly instead of returning a message.
            this.ValidationCategory(fullProduct, builder);
            this.ValidationMainImages(fullProduct, builder);
            this.ValidationSKUCombination(fullProduct, builder);
            this.ValidationDetails(fullProduct, builder);

            return builder.ToString();
        }

        /// <summary>
        /// Checks the selected group IDs against the shop's product groups when the rule is enabled
        /// with DataValidity. It returns the first failure message or null, and any exception's
        /// message is returned as the validation error.
        /// </summary>
        public string ValidateGroup(IList<long> groupIds)
        {
            try
            {
                var freightTemplateRule = ValidateRule.GetRule(ShopType.Ali, PropertyType.ProudctGroup);
                string msg = null;
                if (freightTemplateRule != null && freightTemplateRule.IsEnable && freightTemplateRule.DataValidity)
                {
                    // Groups is shared state. It is fetched from the API only while it is empty,
                    // then reused on later calls, which is why the message asks the user to
                    // refresh groups.
                    if (Groups.Count() == 0)
                    {
                        Groups = this._productAPI.GetProductGroupList();
                    }
                    // Stops at the first invalid ID, so only one message is produced however many
                    // IDs fail.
                    foreach (var id in groupIds)
                    {
                        var childGroupts = Groups.Where(w => w.ChildGroups != null).Select(s => s.ChildGroups);

                        if (Groups != null && !Groups.Contains(s => s.Id == id))
                        {
                            msg = "产品分组中包含无效分组，请刷新分组后，重新选择有效的分组！";
                            break;
                        }
                        else if (childGroupts != null && childGroupts.Any())
                        {
                            foreach (var group in childGroupts)
                            {
                                if (!group.Contains(c => c.Id == id))
                                {
                                    msg = "产品分组中包含无效分组，请刷新分组后，重新选择有效的分组！";
                                    break;
                                }
                            }

                            if (!string.IsNullOrWhiteSpace(msg))
                            {
                                break;
                            }
                        }
                    }




                }

                return msg;
            }
            catch (Exception ex)
            {
                // API or lookup failures come back as ordinary message text, so ValidateProduct
                // reports them as validation errors.
                return ex.Message;
            }
        }

        /// <summary>
        /// Checks the chosen freight template against the cached templates of the current shop's
        /// FreightTemplateBLL instance. A null Datas skips the check. It returns null when the
        /// template is valid or the rule is off, and an exception's message on failure.
        /// </summary>
        public string ValidateFreight(long freightId)
        {
            try
            {
                var freightTemplateRule = ValidateRule.GetRule(ShopType.Ali, PropertyType.FreightTemplate);
                string msg = null;
                if (freightTemplateRule != null && freightTemplateRule.IsEnable && freightTemplateRule.DataValidity)
                {
                    var freightTemplates = FreightTemplateBLL.EnsureInstance(base.CurrentShop).Datas;
                    if (freightTemplates != null && !freightTemplates.Contains(s => s.ID == freightId))
                    {
                        msg = "当前运费模板无效，请刷新列表后重新选择一个有效的模板！";
                    }
                }
                return msg;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Works like ValidateFreight, but for service templates, matching the ID against OnineID.
        /// </summary>
        public string ValidatePromise(long promiseId)
        {
            try
            {
                var promiseTemplateRule = ValidateRule.GetRule(ShopType.Ali, PropertyType.PromiseTemplate);
                string msg = null;
                if (promiseTemplateRule != null && promiseTemplateRule.IsEnable && promiseTemplateRule.DataValidity)
                {
                    var promiseTemplate = PromiseTemplateBLL.EnsureInstance(base.CurrentShop).Datas;
                    if (promiseTemplate != null && !promiseTemplate.Contains(s => s.OnineID == promiseId))
                    {
                        msg = "当前服务模板无效，请刷新列表后重新选择一个有效的模板！";
                    }
                }
                return msg;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// A size of 0 means no chart is chosen and always passes. The category's charts are
        /// fetched from the API on every call. Unlike the other validators, an exception returns
        /// null, so a failed lookup counts as valid.
        /// </summary>
        public string ValidateSize(long size, long categoryId)
        {
            try
            {
                var sizeRule = ValidateRule.GetRule(ShopType.Ali, PropertyType.SizeTemplate);
                string msg = null;
                if (sizeRule != null && sizeRule.IsEnable && size != 0 && sizeRule.DataValidity)
                {
                    var sizeTemplates = this._productAPI.GetSizeChartInfoByCategoryId(categoryId);
                    if (!sizeTemplates.Contains(s => s.SizeChartId == size))
                    {
                        return "当前选择的尺码表无效，请刷新尺码表后重新选择一个正确的！";
                    }
                }
                return msg;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Loads the category's basic attributes and binds the product's properties onto them. It
        /// then collects missing required values when IsMust is set, and binding errors plus a
        /// count check when DataValidity is set. Messages are joined by newlines, giving an empty
        /// string when none arise.
        /// </summary>
        public string ValidateSystemAttr(long categoryId, ReadOnlyCollection<AliProductProperty> propertyList)
        {
            try
            {
                var rule = ValidateRule.GetRule(ShopType.Ali, PropertyType.SystemAttribute);
                List<string> msgs = new List<string>();
                if (rule != null && rule.IsEnable)
                {
                    // The query is lazy, but its source list is fetched once. Each later ToList
                    // yields the same attribute objects, so the bindings made by BindDatas are
                    // visible to the checks below.
                    var basicAttributes = CategoryBLL.GetProductAttributes(categoryId, false, true).Where(s => !(s is AliProductAttribute2ForSku));
                    BindDatas(categoryId, propertyList, basicAttributes.ToList());

                    if (rule.IsMust)
                    {
                        // Read returns the values bound to an attribute. A required attribute with
                        // nothing bound contributes its Error text.
                        var requireds = basicAttributes.Where(s => s.Required && !s.Read().Any());
                        if (requireds != null)
                        {
                            foreach (var required in requireds)
                            {
                                msgs.Add(required.Error);
                            }
                        }
                    }

                    if (rule.DataValidity && propertyList != null)
                    {
                        // Flattens the values read back from each top-level attribute into one
                        // list.
                        var allAttributes = ReadDatas(basicAttributes.ToList());

                        msgs.AddRange(basicAttributes
                            .Where(s => (s.AttributeShowTypeValue == AliProductAttributeShowTypes.check_box
                            || s.AttributeShowTypeValue == AliProductAttributeShowTypes.list_box
                            || s.AttributeShowTypeValue == AliProductAttributeShowTypes.list_box
                            || s.AttributeShowTypeValue == AliProductAttributeShowTypes.input_string)
                            && s.Read().Any() && !string.IsNullOrWhiteSpace(s.Error))
                            .Select(s => s.Error));

                        // If 5 properties were supplied but only 4 are read back from the
                        // attributes, the counts differ and the product is reported as holding
                        // invalid properties.
                        if (allAttributes.Count != propertyList.Count)
                        {
                            msgs.Add("包含无效属性，无法发布！");
                        }
                    }
                }
                return string.Join(Environment.NewLine, msgs);
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// A null attribute list yields an empty array rather than null.
        /// </summary>
        private IList<AliProductProperty> ReadDatas(List<AliProductAttribute2> attributes)
        {
            if (attributes != null)
            {
                List<AliProductProperty> datas = new List<AliProductProperty>();
                foreach (var attribute in attributes)
                {
                    datas.AddRange(attribute.Read());
                }
                return datas;
            }
            return new AliProductProperty[0];
        }

        /// <summary>
        /// Recursive. Each attribute is bound from the full property list. When Bind succeeds, the
        /// selected values that have sub-attributes get their child attributes loaded by path, and
        /// those children are bound the same way. A null or empty property list binds nothing.
        /// </summary>
        private void BindDatas(long categoryId, ReadOnlyCollection<AliProductProperty> propertyList, IList<AliProductAttribute2> basicAttributes)
        {
            if (propertyList != null && propertyList.Count > 0)
            {
                foreach (var basicAttribute in basicAttributes)
                {
                    if (basicAttribute.Bind(propertyList))
                    {
                        switch (basicAttribute.AttributeShowTypeValue)
                        {
                            case AliProductAttributeShowTypes.list_box:

                                var listBoxAttr = (AliProductAttribute2ForListBox)basicAttribute;

                                // List-box children are loaded only when IsLoaded is false.
                                // Group-table values below are reloaded whenever they have
                                // sub-attributes.
                                if (listBoxAttr.SelectedItem != null && listBoxAttr.SelectedItem.HasSubAttr && !listBoxAttr.SelectedItem.IsLoaded)
                                {
                                    listBoxAttr.SelectedItem.ChildAttributes = new ReadOnlyCollection<AliProductAttribute2>(CategoryBLL.GetProductAttributes(categoryId, GetPathList(listBoxAttr.SelectedItem), false, true));
                                    BindDatas(categoryId, propertyList, listBoxAttr.SelectedItem.ChildAttributes);
                                }

                                break;
                            case AliProductAttributeShowTypes.group_table:
                                var linksAttr = (AliProductAttribute2ForGroupTable)basicAttribute;
                                if (linksAttr.SelectedItems != null)
                                {
                                    foreach (var value in linksAttr.SelectedItems)
                                    {
                                        if (value.HasSubAttr)
                                        {
                                            value.ChildAttributes = new ReadOnlyCollection<AliProductAttribute2>(CategoryBLL.GetProductAttributes(categoryId, GetPathList(value), false, true));
                                            BindDatas(categoryId, propertyList, value.ChildAttributes);
                                        }
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Walks from a value up through ParentAttribute and ParentAttributeValue, inserting at the
        /// front so the result runs from the root. For example, root attribute 10 with value 100,
        /// whose child attribute 20 has value 200, gives [(10,100),(20,200)] for value 200. Every
        /// value reached must have a ParentAttribute.
        /// </summary>
        public List<KeyValuePair<long, long>> GetPathList(AliProductAttributeValue2 value)
        {
            List<KeyValuePair<long, long>> pairs = new List<KeyValuePair<long, long>>();

            AliProductAttributeValue2 current = value;
            while (current != null)
            {
                var parent = current.ParentAttribute;
                pairs.Insert(0, new KeyValuePair<long, long>(parent.Id, current.Id));
                current = parent.ParentAttributeValue;
            }
            return pairs;
        }

        /// <summary>
        /// The TortFields flags choose the sources. With both flags set, property names and values
        /// come first, then SKU custom values.
        /// </summary>
        string[] GetProhibitedForProperty(ReadOnlyCollection<AliProductProperty> propertyList, ReadOnlyCollection<AliProductCustomProperty> customPropertyList, ReadOnlyCollection<AliProductSkuProperty> skuProperty)
        {
            List<string> productProperties = new List<string>();

            if ((ShopSetting.TortFields & TortField.Property) > 0)
            {
                this.getPropertyList(propertyList, customPropertyList, productProperties);
            }
            if ((ShopSetting.TortFields & TortField.SkuProperty) > 0)
            {
                this.getSkuPropertyList(skuProperty, productProperties);
            }

            return productProperties.ToArray();
        }

        /// <summary>
        /// No duplicate check here, so a repeated SKU custom value appears more than once, unlike
        /// in getPropertyList.
        /// </summary>
        private void getSkuPropertyList(ReadOnlyCollection<AliProductSkuProperty> skuProperty, List<string> productProperties)
        {
            if (skuProperty != null)
            {
                foreach (var item in skuProperty)
                {
                    if (!string.IsNullOrWhiteSpace(item.CustomAttrValue))
                    {
                        productProperties.Add(item.CustomAttrValue);
                    }
                }
            }
        }

        private void getPropertyList(ReadOnlyCollection<AliProductProperty> propertyList, ReadOnlyCollection<AliProductCustomProperty> customPropertyList, List<string> productProperties)
        {
            if (propertyList != null)
            {
                foreach (var item in propertyList)
                {
                    // List.Contains uses default string equality, so "Red" and "red" are both
                    // kept.
                    if (!string.IsNullOrWhiteSpace(item.AttrValue) && !productProperties.Contains(item.AttrValue))
                    {
                        productProperties.Add(item.AttrValue);
                    }
                }
            }

            if (customPropertyList != null)
            {
                // Both the name and the value of each custom property are added as separate words
                // to check.
                foreach (var item in customPropertyList)
                {
                    if (!string.IsNullOrWhiteSpace(item.Name) && !productProperties.Contains(item.Name))
                    {
                        productProperties.Add(item.Name);
                    }
                    if (!string.IsNullOrWhiteSpace(item.Value) && !productProperties.Contains(item.Value))
                    {
                        productProperties.Add(item.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Interactive check of one product. It runs GetWhiteWords before the search with
        /// multilingual matching on, and reports a clean result in a message box. When words are
        /// found, a dialog offers Cancel or 清除 (clear).
        /// </summary>
        public void FindAeProductProhibitedWordss(AliProduct product)
        {
            try
            {
                GetWhiteWords();
                this.FindAeProductProhibitedWords(product, true);
                UserInterfaceFactory.Message.ShowMessage("查询侵权关键词：该产品不包含任何违禁词");
            }
            catch (ProhibitedException ex)
            {
                var messages = string.Join(Environment.NewLine, ex.Details.Select(i => string.Format("    “<B>{0}</B>”中包含违禁词“<B>{1}</B>”,违禁词的类型：<B>{2}</B>",
                    DisplayHelper.GetDisplayName(i.Kind), i.PrimaryWord, string.Join("、", i.Types.Select(t => "“" + DisplayHelper.GetDisplayName(t) + "”")))));

                var msg = string.Format("产品(ID:{0})中包含如下违禁词：\r\n{1}", product.ID, messages);
                if (UserInterfaceFactory.Message.ShowDialogWindow("警告", msg, new[] { LangForButton.Cancel, "清除" }, string.Empty, LangForButton.Cancel) == "清除")
                {
                    this.ClearWord(product, ex);
                    // A catch clause does not handle an exception thrown from a sibling catch
                    // clause. This "清除成功" exception therefore escapes the method, and callers
                    // receive it after the words are cleared.
                    throw new Exception("清除成功");
                }
            }
            catch (Exception ex)
            {
                // Failures in the whitelist load or the search are only shown to the user and are
                // not rethrown.
                UserInterfaceFactory.Message.ShowMessage(string.Format("查询侵权关键词时出错：{0}", ex.Message));
            }
        }
    }
}
