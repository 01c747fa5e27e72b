/*
 * Fills customs declaration data onto order lines, runs English title diagnosis for products,
 * publishes a product through the shop API, and validates products before publishing. GetDeclare
 * reads the shop's declare settings and a declare record per line, decides whether declared values
 * are spread from the order's pay amount, and writes names, values, weight, goods flags and
 * customs or inventory fields onto each order product. Publish checks the store limit or audit
 * status, validates, uploads detail, market, qualification, product and SKU images through one
 * shared dictionary of already-uploaded keys, and calls the API. After a successful call it
 * updates car models, groups, size chart, video, marketing relations and marks, folding partial
 * failures into ErrorMessage and LocalState. NewMethod rebuilds the national quote lists and
 * carries earlier quote prices over by SKU property key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.Ali.API;
using System.Collections.ObjectModel;
using System.Text;
using System.IO;
using System.Configuration;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Utilities;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.BasicLibrary;
using JSON.GTA.Exceptions;
using System.Threading;
using JSON.GTA.CaptureData.AIMapping;
using JSON.GTA.CaptureData;

namespace JSON.GTA.Ali.BLL
{
    public partial class Product : BaseBll
    {
        #region 导出报关表事件
        /// <summary>
        /// With isCost set, the loop only writes UnitCost from each declare record and leaves
        /// names, values, weight and flags untouched.
        /// </summary>
        public static void GetDeclare(AliOrder order, bool isCost = false)
        {
            // Declare settings are read per shop, so the same order data can give different
            // results in different shops.
            var setter = SettingBLL.CreateInstance().GetDeclareSetter(order.CurrentShop);
            bool isNecessary = false;
            // SBSNoEU spreads the pay amount for every destination. The other modes only do so for
            // EU country codes: SBSEU always, and FBA only when a line is marked I_TAXED or
            // U_TAXED.
            if (setter.DecalreEUWay == JSON.GTA.Entity.DeclareSetterInfo.DecalreTexedType.SBSNoEU)
            {
                isNecessary = true;
            }
            else if (AppContext.EUCountryCode.Contains(s => s == order.CountryCode))
            {
                if (setter.DecalreEUWay == JSON.GTA.Entity.DeclareSetterInfo.DecalreTexedType.SBSEU)
                {
                    isNecessary = true;
                }
                else if (setter.DecalreEUWay == JSON.GTA.Entity.DeclareSetterInfo.DecalreTexedType.FBA)
                {
                    if (order.OrderProducts.Contains(s => s.AlreadyTaxed == AlreadyTaxedType.I_TAXED || s.AlreadyTaxed == AlreadyTaxedType.U_TAXED))
                        isNecessary = true;
                }
            }
            // The shop setting for this country can force the pay-amount spread even when the
            // declare mode did not.
            if (((AliShopSetting)order.CurrentShop.Setting).PayAmountSubmitConvrt(order.CountryCode))
                isNecessary = true;
            var currentOrderPayAmount = order.PayAmount;
            // Order total of quantity times unit price, used as the denominator when the pay
            // amount is shared out between lines.
            var currentProductAmount = order.OrderProducts.Sum(o => o.Quantity * o.ProductUnitPrice);
            foreach (var itemProduct in order.OrderProducts)
            {
                // Each line gets its declare record by shop, product ID and store code, read as
                // the setter directs.
                var devlare = GetDeclare(order.CurrentShop, itemProduct.ProductID, setter, itemProduct.StoreCode);

                itemProduct.UnitCost = devlare.CostPrice.ToDouble(0);
                if (!isCost)
                {
                    // The placeholders [数量] and [商家编码] in the template are replaced with the line
                    // quantity and store code.
                    if (!string.IsNullOrWhiteSpace(devlare.TradeName))
                        itemProduct.ENDeclareName = devlare.TradeName.Replace("[数量]", itemProduct.Quantity.ToString()).Replace("[商家编码]", itemProduct.StoreCode);
                    if (!string.IsNullOrWhiteSpace(devlare.TradeNameCN))
                        itemProduct.CHDeclareName = devlare.TradeNameCN.Replace("[数量]", itemProduct.Quantity.ToString()).Replace("[商家编码]", itemProduct.StoreCode);

                    if (isNecessary)
                    {
                        // Gives the line its share of the pay amount per unit. Example: A at 10 x
                        // 2 and B at 30 x 1 give a total of 50; with a pay amount of 40, A gets
                        // 10*2/50*40/2 = 8 and B gets 30/50*40 = 24, which adds back to 40.
                        var declareValue = Math.Round(itemProduct.ProductUnitPrice * itemProduct.Quantity / currentProductAmount * currentOrderPayAmount / itemProduct.Quantity, 2);
                        // A share of zero or less becomes 0.01 without conversion. Otherwise the
                        // share is converted from the order currency, and a converted result of
                        // zero or less is again raised to 0.01.
                        itemProduct.DeclaredValue = declareValue <= 0 ? 0.01 : RateHelper.Current.GetRateConverPrice(declareValue, order.CurrencyCode);
                        if (itemProduct.DeclaredValue <= 0)
                        {
                            itemProduct.DeclaredValue = 0.01;
                        }                        
                    }
                    else
                        itemProduct.DeclaredValue = devlare.DeclarePrice != null && devlare.DeclarePrice > 0 ? devlare.DeclarePrice.Value :(itemProduct.DeclaredValue!=0? itemProduct.DeclaredValue: RateHelper.Current.GetRateConverPrice(itemProduct.ProductUnitPrice, order.CurrencyCode));
                    // Weight is replaced only by a positive record weight, so an existing weight
                    // survives an empty record.
                    itemProduct.DeclaredWeight = devlare.DeclareWeight != null && devlare.DeclareWeight > 0 ? devlare.DeclareWeight : itemProduct.DeclaredWeight;
                    itemProduct.IsBattery = devlare.IsBattery;
                    itemProduct.IsLiquid = devlare.IsLiquid;
                    itemProduct.IsPureBattery = devlare.IsPureBattery;
                    itemProduct.IsBreakable = devlare.IsBreakable;
                    itemProduct.ContainsSpecialGoods = devlare.ContainsSpecialGoods;
                    itemProduct.CustomsCode = devlare.HsCode;
                    // Inventory reading replaces the HsCode set just above with the record's
                    // CustomsCode and copies the inventory location and property fields.
                    if (setter.DecalreReadWay == DeclareSetterInfo.DecalreReadType.Inventory)
                    {
                        itemProduct.CustomsCode = devlare.CustomsCode;
                        itemProduct.InventoryName = devlare.InventoryName;
                        itemProduct.InventoryPositions = devlare.InventoryPositions;
                        itemProduct.InventoryProperties = devlare.InventoryProperties;
                        itemProduct.InventoryRemark = devlare.InventoryRemark;
                    }
                    // Category names are the last fallback, used only when both declare names are
                    // still blank and the line has a category; they come from the cached category
                    // list.
                    if (itemProduct.CategoryId > 0 && string.IsNullOrWhiteSpace(itemProduct.CHDeclareName) && string.IsNullOrWhiteSpace(itemProduct.ENDeclareName))
                    {
                        var category = DALFactory.EnsureInstance.CreateProductCategoryDAL(order.CurrentShop).GetCategoryCacheList().FirstOrDefault(c => c.ID == itemProduct.CategoryId);
                        if (category != null)
                        {
                            itemProduct.ENDeclareName = category.EnName;
                            itemProduct.CHDeclareName = category.CnName;
                        }
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// 批量诊断
        /// </summary>
        /// <param name="products"></param>
        /// <param name="arg2"></param>
        public void BatchTitleDiagnosis(AliProductItem[] products, JSON.GTA.Tasks.GTATask arg2)
        {
            // Each product is diagnosed, then its summary cache entry is replaced, then the result
            // is saved, so the cache and the store stay in step item by item.
            foreach (var item in products)
            {
                // The task is optional and is only used to report progress.
                if (arg2 != null)
                {
                    arg2.Message = "正在诊断标题:" + item.Subject;
                }
                // Diagnosis is always done in English against AppContext.CurrentShop, not against
                // a shop taken from the item.
                item.TitleDiagnosis = AlitranslateBLL.CreateInstance().Diagnosistitle(item.Subject, item.CategoryId, LanguagesEnum.English, AppContext.CurrentShop);
                SummaryProducts.InsertOrReplaceForThread(item, AliProductItem.Compare);
                this._productDAL.UpdateTitleDiagnosis(item.ID, item.TitleDiagnosis);
            }
            if (arg2 != null)
            {
                arg2.Message = "全部诊断完成";
            }
        }
        /// <summary>
        /// 批量诊断
        /// </summary>
        /// <param name="item"></param>
        public JSON.GTA.BasicLibrary.MelroDex.Entity.DiagnosisTitle BatchTitleDiagnosis(AliProductItem item)
        {

            // Single-item form of the batch loop without progress reporting; it returns the
            // diagnosis it stored.
            item.TitleDiagnosis = AlitranslateBLL.CreateInstance().Diagnosistitle(item.Subject, item.CategoryId, LanguagesEnum.English, AppContext.CurrentShop);
            SummaryProducts.InsertOrReplaceForThread(item, AliProductItem.Compare);
            this._productDAL.UpdateTitleDiagnosis(item.ID, item.TitleDiagnosis);
            return item.TitleDiagnosis;
        }
        /// <summary>
        /// 发布
        /// </summary>
        /// <param name="product">产品</param>
        /// <param name="publishCurrencyError">针对币种错误给与是否继续发布</param>
        /// <returns></returns>
        public bool Publish(AliProduct product, PublishCurrencyError publishCurrencyError, bool isMultilin = false)
        {
            if (product == null)
            {
                throw new ArgumentNullException("product");
            }
            var success = false;
            var currency = 0;
            // The loop leaves by the return or by a rethrow; continue is reached only on the
            // currency-mismatch retry in the catch.
            while (true)
            {
                try
                {
                    // A product without ProductId is new, so the store quota is checked. Example:
                    // with a limit of 3000, 1000 authorised plus 2000 online passes, but 2001
                    // online throws.
                    if (product.ProductId == null)
                    {
                        var curSellerProfileInfo = SdkAliLogin.GetSellerProfile(CurrentShop.ShopIdentity);
                        if (curSellerProfileInfo != null)
                        {
                            var limitStoreProductNumber = curSellerProfileInfo.LimitStoreProductNumber.ToInt32(0);
                            if (limitStoreProductNumber <
                                curSellerProfileInfo.AuthStoreProductNumber.ToInt32(0) +
                                curSellerProfileInfo.OnlineStoreProductNumber.ToInt32(0))
                            {
                                throw new Exception(string.Format("店铺产品数量已达上限{0}个！", limitStoreProductNumber));
                            }
                        }
                    }
                    else
                    {
                        // An existing product is refused while its online status is exactly
                        // "auditing".
                        var status = this._productAPI.Findaeproductstatusbyid(product.ProductId.Value);
                        if (!string.IsNullOrWhiteSpace(status) && status.Equals("auditing"))
                        {
                            throw new Exception("审核中产品不允许发布！");
                        }
                    }
                    // ValidateProduct returns a message instead of throwing, so a non-empty result
                    // is turned into an exception here. CheckPrice and ValidationLanguages below
                    // may throw on their own.
                    var validationred = ValidateProduct(product);
                    if (!string.IsNullOrWhiteSpace(validationred))
                    {
                        throw new Exception(validationred);
                    }
                    CheckPrice(product);
                    ValidationLanguages(product);

                    // One dictionary of image key to uploaded value is shared by every upload step
                    // below, so an image used in several places is uploaded once. Detail images go
                    // first, so later steps can reuse their keys.
                    Dictionary<string, string> uploadImageDic = new Dictionary<string, string>();
                    UploadDetailSourceListImages(product, uploadImageDic); // 详情图片上传

                    #region 更新主数据缩略图片
                    UploadMarketImages(product, bucketName: JSON.GTA.Entity.OssBucketName.aliexpressbusiness);
                    #endregion
                    #region 处理资质相关员数据
                    if (product.QualificationStruct.IsEmptyAndGreaterThanZero())
                    {
                        var index = 0;
                        foreach (var qualification in product.QualificationStruct)
                        {
                            if (qualification.Type == CategoryQualificationsType.image)
                            {
                                if (!string.IsNullOrWhiteSpace(qualification.Value))
                                {
                                    // PDF qualification files are left as they are; only images
                                    // are uploaded.
                                    if (Path.GetExtension(qualification.Value) != ".pdf")
                                    {
                                        var key = GetImageKey(qualification.Value);
                                        if (uploadImageDic != null)
                                        {
                                            string value;
                                            // An already-uploaded key is reused. Otherwise a temp
                                            // image is uploaded under a name built from the
                                            // product ID and index, and the result is recorded for
                                            // later steps.
                                            if (uploadImageDic.TryGetValue(key, out value))
                                            {
                                                qualification.Value = value;
                                            }
                                            else
                                            {
                                                qualification.Value = UploadTempImage(qualification.Value, product.ProductId, index + 1, string.Format("QualificationStruct_{0}_{1}", product.ID, index), key);
                                                uploadImageDic.Add(key, qualification.Value);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    #endregion
                    UploadProductImages(product, uploadImageDic);
                    UploadSkuImages(product, uploadImageDic);
                    // Taken before the API call, so it shows whether the product existed online
                    // before this publish.
                    var isModify = product.ProductId != null;
                    try
                    {
                        // The capture mapping is saved only after a successful publish; API
                        // exceptions go on to the outer catch, which records them on the product.
                        success = _productAPI.PublishNew(product, isMultilin);
                        if (success && product.CaptureMappingInfo != null)
                        {
                            MappingManager.SaveMapping(product.CaptureMappingInfo);
                        }
                    }
                    catch (AliApiException ex)
                    {
                        throw ex;
                    }
                    if (success)
                    {
                        // Car models are synced by Afid difference. Example: online {a,b} and
                        // local {b,c} give delete [a] and add [c]. Any exception here only appends
                        // to ErrorMessage and leaves the publish successful.
                        if (CategoryBLL.IsCarCascade(product.CategoryId) && product.CarCascadeDatas != null)
                        {
                            try
                            {
                                var onlineCarData = CategoryBLL.CarmodelFindListByProductId(product.ProductId.Value);
                                var addCarData = new List<string>();
                                var delCarData = new List<string>();
                                if (onlineCarData.IsEmptyAndGreaterThanZero())
                                {
                                    foreach (var item in onlineCarData)
                                    {
                                        if (!product.CarCascadeDatas.Contains(i => i.Afid == item.Afid))
                                        {
                                            delCarData.Add(item.Afid);
                                        }
                                    }
                                }

                                if (product.CarCascadeDatas.IsEmptyAndGreaterThanZero())
                                {
                                    foreach (var item in product.CarCascadeDatas)
                                    {
                                        if (!onlineCarData.Contains(i => i.Afid == item.Afid))
                                        {
                                            addCarData.Add(item.Afid);
                                        }
                                    }
                                }

                                if (CategoryBLL.CarmodelUpdateProductCarInfo(product.ProductId, addCarData.ToArray(),
                                    delCarData.ToArray()))
                                {
                                    throw new Exception("");
                                }
                            }
                            catch (Exception ex)
                            {
                                product.ErrorMessage += "发布产品成功，车型库更新失败" + ex.Message;
                            }
                        }

                        // Both updates run even if the first fails, so each result decides its own
                        // message below.
                        var saveGroupStatus = UploadProductGroups(product);
                        var saveSizeStatus = UploadSizeChar(product); //保存尺寸模版


                        // Both failing, or either one failing, marks the product PublishFail with
                        // a matching message. Both succeeding clears ErrorMessage, which also
                        // drops any car-model message appended above, and resets the state to
                        // None.
                        if (!saveGroupStatus && !saveSizeStatus)
                        {
                            product.ErrorMessage += "发布产品成功，但分组和尺寸模版更新失败";
                            product.LocalState = LocalState.PublishFail;

                        }
                        else
                        {
                            if (!saveGroupStatus)
                            {
                                product.ErrorMessage += RSBll.PublishProductSuccessButGroupFail;
                                product.LocalState = LocalState.PublishFail;
                            }
                            else if (!saveSizeStatus)
                            {
                                product.ErrorMessage += "发布产品成功，但尺寸模版更新失败";
                                product.LocalState = LocalState.PublishFail;
                            }
                            else
                            {
                                product.ErrorMessage = string.Empty;
                                product.LocalState = LocalState.None;
                            }
                        }
                        // A video failure replaces ErrorMessage but leaves LocalState, so it does
                        // not change the return value.
                        if (!string.IsNullOrEmpty(product.VideoUrl))
                        {
                            var msg1 = UploadVideo(product.VideoUrl, product.ProductId);
                            if (!string.IsNullOrWhiteSpace(msg1))
                            {
                                product.ErrorMessage = "发布产品成功，但视频更新失败,失败原因:" + msg1;
                            }
                        }
                        //关系映射
                        string mesErr = string.Empty;
                        // Both relation calls always run; a failure in the second replaces the
                        // message from the first. A relation failure is appended when the product
                        // already failed, otherwise it becomes the only message and marks it
                        // PublishFail.
                        try
                        {
                            if (!MarketingModuleBLL.CreateInstances(base.CurrentShop).AddProductRelation(product))
                            {
                                mesErr = RSBll.MarketingFailMessage;
                            }
                        }
                        catch (Exception ex)
                        {
                            mesErr = RSBll.MarketingFailMessage + " " + ex.Message;
                        }
                        try
                        {
                            if (!MarketingModuleBLL.CreateInstances(base.CurrentShop).AddProductRelationNew(product))
                            {
                                mesErr = RSBll.MarketingFailMessage;
                            }
                        }
                        catch (Exception ex)
                        {
                            mesErr = RSBll.MarketingFailMessage + " " + ex.Message;
                        }
                        if (!string.IsNullOrEmpty(mesErr))
                        {
                            if (product.LocalState == LocalState.PublishFail)
                            {
                                product.ErrorMessage = product.ErrorMessage
                                                       + Environment.NewLine + mesErr;
                            }
                            else
                            {
                                product.LocalState = LocalState.PublishFail;
                                product.ErrorMessage = mesErr;
                            }
                        }
                        // Marks and custom info are sent only for products created by this
                        // publish; a custom-info failure is ignored.
                        if (!isModify)
                        {
                            if (product.Marks != null && product.Marks.Any())
                            {
                                var item = new AliProductItem();
                                item.UpdateProperty(product);
                                AddMarkService(new[] { item }, new List<MemberMark>(item.Marks)?.ToArray());
                            }
                            try
                            {
                            UploadCustomInfoToServer(product);
                            }
                            catch { }
                        }
                    }
                    else
                    {
                        // A false result from the API without an exception also counts as a failed
                        // publish.
                        product.LocalState = LocalState.PublishFail;
                        product.ErrorMessage = RSBll.PublishProductFail;
                    }
                    // True unless a step marked PublishFail, so a product can be online while this
                    // still returns false.
                    return product.LocalState != LocalState.PublishFail;
                }
                catch (Exception ex)
                {
                    // Every failure is written to the product before the retry check. A currency
                    // mismatch retries the whole publish only if the callback agrees, and the
                    // counter allows at most one retry; any other error is rethrown.
                    product.LocalState = LocalState.PublishFail;
                    product.ErrorMessage = ex.Message;
                    if (ex.Message.Contains("The currency of the submission does not match the currency of the seller.") && currency < 1 && publishCurrencyError(ex.Message, product, this) == true)
                    {
                        currency += 1;
                        continue;
                    }
                    throw;
                }
                finally
                {
                    // Runs on every exit, including the retry's continue. Local images are deleted
                    // only when the API call itself succeeded.
                    EnsureLocalLatest(product, false);
                    if (success) DeleteLocalImage(product.ID);
                }
            }
        }

        /// <summary>
        /// Returns the API message, which the caller treats as an error when it is not blank.
        /// </summary>
        private string UploadVideo(string VideoUrl, long? ProductId)
        {
            var failCount = 0;
            var auditCount = 1;
            var msg = string.Empty;
            while (true)
            {
                try
                {
                    msg = this._productAPI.UgcProductVideoUpload(VideoUrl, ProductId);
                }
                catch
                {
                    // Exceptions are retried three times with waits of 1, 3 and 5 seconds from
                    // (failCount*2+1)*1000. After the fourth failure msg keeps its earlier value,
                    // which is empty unless a previous call returned.
                    if (failCount < 3)
                    {
                        Thread.Sleep((failCount * 2 + 1) * 1000);
                        failCount++;
                        continue;
                    }
                    failCount++;
                }
                // "product in audit pending" is polled once a second. Calls 1 to 3 pending raise
                // auditCount to 4, so a fourth pending reply ends the loop and is returned as the
                // message.
                if (msg != "product in audit pending" || auditCount > 3)
                {
                    break;
                }
                Thread.Sleep(1000);
                auditCount++;
            }

            return msg;
        }

        #region 验证(发布)
        public void ValidationDetails(AliProduct product, StringBuilder error)
        {

            if (product.DetailSourceList.IsEmptyAndGreaterThanZero())
            {
                foreach (var detail in product.DetailSourceList)
                {
                    // Each detail locale is measured after conversion to a string; a null result
                    // skips the check.
                    if (ProductDetailNew.ToConvertString(detail.WebDetail, true)?.Length > 100000)
                    {
                        error.AppendLine("详情描述：" + detail.LocaleType.GetDisplayName() + " 语种字符长度不能超过100000");
                    }
                }
            }
        }

        public void ValidationSKUCombination(AliProduct product, StringBuilder error)
        {
            List<string> liststrkey = new List<string>();
            if (product.SkuPriceList.IsEmptyAndGreaterThanZero())
            {
                foreach (var detail in product.SkuPriceList)
                {
                    if (detail.SkuPropertyList.IsEmptyAndGreaterThanZero())
                    {
                        // The key sorts properties by AttrId, so the same combination in any order
                        // gives one key. Example: (2,7) and (1,3) both give "1:3;2:7".
                        var attrValueIds =
                            string.Join(";",
                                detail.SkuPropertyList.OrderBy(o => o.AttrId)
                                    .Select(o => o.AttrId + ":" + o.AttrValueId));

                        // Each repeat adds its own error line, so three identical combinations
                        // give two lines.
                        if (liststrkey.Contains(attrValueIds))
                        {
                            error.AppendLine("规格组合重复");
                        }
                        else
                        {
                            liststrkey.Add(attrValueIds);
                        }
                    }
                }
            }
        }

        public void ValidationMainImages(AliProduct product, StringBuilder error)
        {
            // An error is added when no image with a non-blank ImageUri is found.
            if (!(product.Images?.Where(o => !string.IsNullOrWhiteSpace(o.ImageUri))).IsEmptyAndGreaterThanZero())
            {
                error.AppendLine("主图不能为空");
            }
        }

        /// <summary>
        /// Unlike the other checks, this one throws instead of appending. It runs only when Locale
        /// is a defined enum value and needs both a subject and a detail in that locale; a null
        /// DetailSourceList also throws.
        /// </summary>
        public void ValidationLanguages(AliProduct product)
        {
            if (Enum.IsDefined(typeof(Locale), product.Locale))
            {
                if (!product.SubjectList.Contains(o => o.Name == product.Locale.ToString()))
                {
                    throw new Exception($"标题语种未包括初始语种-{product.Locale.GetDisplayName()}");
                }

                if (product.DetailSourceList?.Contains(o => o.LocaleType == product.Locale) != true)
                {
                    throw new Exception($"详情描述语种未包括初始语种-{product.Locale.GetDisplayName()}");
                }
            }
        }

        public void ValidationCategory(AliProduct product, StringBuilder error)
        {
            // A zero category throws at once. An unknown category only appends CategoryError, so
            // other checks can still report.
            if (product.CategoryId != 0L)
            {
                if (!this._productDAL.GetCategory(product.CategoryId))
                {
                    error.AppendLine(Product.CategoryError);
                    return;
                }
            }
            else
            {
                throw new Exception("类目不能为空");
            }
        }

        /// <summary>
        /// Uploads raw video bytes under the given key and returns the API's result.
        /// </summary>
        public bool Video(byte[] Datas, string key)
        {
            return this._productAPI.UgcProductVideoUpload(Datas, key);
        }

        public void NewMethod(AliProduct fullProduct)
        {
            // The old lists are copied before SetNational rebuilds both collections from the
            // selected countries, SKU list and product price.
            var beforeNewItem = fullProduct.NationalQuoteConfiguration.NewNationalQuotes.ToArray();
            var beforeOldItem = fullProduct.NationalQuoteConfiguration.OldNationalQuotes.ToArray();

            fullProduct.NationalQuoteConfiguration.NewNationalQuotes = new ObservableCollection<NewNationalQuoteConfigurationItem>();
            fullProduct.NationalQuoteConfiguration.OldNationalQuotes = new ObservableCollection<NewNationalQuoteConfigurationItem>();
            NationalQuoteConfiguration.SetNational(fullProduct.NationalQuoteConfiguration, fullProduct.NationalQuoteConfiguration.SelectCountry, fullProduct.SkuPriceList, fullProduct.ProductPrice);

            Dictionary<string, string> beforeNew = new Dictionary<string, string>();
            Dictionary<string, string> beforeOld = new Dictionary<string, string>();

            // Where SKU property keys repeat, the first quote price wins.
            foreach (var item in beforeNewItem)
            {
                if (!beforeNew.ContainsKey(item.SkuPropertys))
                {
                    beforeNew.Add(item.SkuPropertys, item.QuotePrice);
                }
            }
            foreach (var item in beforeOldItem)
            {
                if (!beforeOld.ContainsKey(item.SkuPropertys))
                {
                    beforeOld.Add(item.SkuPropertys, item.QuotePrice);
                }
            }
            // Prices are restored only when the earlier list had entries. Rebuilt rows whose SKU
            // key did not exist before get a null price, and rows from a previously empty list
            // keep what SetNational produced.
            if (beforeOldItem != null && beforeOldItem.Any() && fullProduct.NationalQuoteConfiguration.OldNationalQuotes != null)
            {
                foreach (var item in fullProduct.NationalQuoteConfiguration.OldNationalQuotes)
                {
                    string q = null;
                    if (beforeOld.TryGetValue(item.SkuPropertys, out q))
                    {
                        item.QuotePrice = q;
                    }
                    else
                    {
                        item.QuotePrice = null;
                    }
                }
            }
            if (beforeNewItem != null && beforeNewItem.Any() && fullProduct.NationalQuoteConfiguration.NewNationalQuotes != null)
            {
                foreach (var item in fullProduct.NationalQuoteConfiguration.NewNationalQuotes)
                {
                    string q = null;
                    if (beforeNew.TryGetValue(item.SkuPropertys, out q))
                    {
                        item.QuotePrice = q;
                    }
                    else
                    {
                        item.QuotePrice = null;
                    }
                }
            }
        }


        #endregion
    }
}
