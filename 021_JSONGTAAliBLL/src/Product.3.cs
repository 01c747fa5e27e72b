/*
 * Saves an incoming product into local storage and then refreshes the shared in-memory product
 * list and its duplicate marks. EnsureLocalLatest first rejects bad quote data and trims languages
 * that are not enabled. It then matches the product to a stored record by online id or local id
 * and adjusts its state. It removes repeated images, reformats HTML details, saves the images, the
 * product and the mapping file, and replaces the product's summary entry in SummaryProducts.
 * SelectRepeatProducts then recomputes duplicate marks over that whole list, with
 * BatchRemoveRepeatMark clearing the old marks first. The savingProduct set is shared state: an
 * online id is added under a lock and removed in the finally block.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Caching;
using JSON.GTA.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;

namespace JSON.GTA.Ali.BLL
{
    public partial class Product : BaseBll
    {
        /// <summary>
        /// 确保本地产品是最新。
        /// </summary>
        /// <param name="product">亚里巴巴产品</param>
        /// <param name="isFromSync">是否从同步来了</param>
        /// <param name="changeState">是否改变状态。FromSynce后的单项也应为false</param>
        public bool EnsureLocalLatest(AliProduct product, bool isFromSync = false, bool changeState = true, bool isDownloadImage = false, DownLoadWatermark[] downLoadImageWay = null, bool isFileExists = false, bool isBatchSave = false)
        {
           

            // A null product is reported as not saved, and nothing is touched.
            if (product == null) { return false; }

            try
            {
                // Substitutes a one-element array, whose single slot holds the type's default
                // value, so the image saving further down always receives a non-null array.
                if (downLoadImageWay == null) { downLoadImageWay = new DownLoadWatermark[1]; }
                // Quote errors are only checked when the product uses the new quote type or a
                // template configuration. The New type reads errors from NewNationalQuotes and the
                // other case reads OldNationalQuotes.
                if (product.SelectNationalQuoteType == NationalQuoteType.New || product.NationalQuoteConfiguration?.ConfigurationType == NationalQuoteConfigurationType.TemplateConfiguration)
                {
                    if (product.NationalQuoteConfiguration?.NewNationalQuotes1 != null && product.NationalQuoteConfiguration.NewNationalQuotes1.Any())
                    {
                        List<string> errorCollection = new List<string>();
                        if (product.SelectNationalQuoteType == NationalQuoteType.New)
                        {
                            foreach (var item in product.NationalQuoteConfiguration.NewNationalQuotes)
                            {
                                if (!string.IsNullOrWhiteSpace(item.Error))
                                {
                                    errorCollection.Add(item.Error);
                                }
                            }
                        }
                        else
                        {
                            foreach (var item in product.NationalQuoteConfiguration.OldNationalQuotes)
                            {
                                if (!string.IsNullOrWhiteSpace(item.Error))
                                {
                                    errorCollection.Add(item.Error);
                                }
                            }
                        }
                        // All distinct error texts are joined with CRLF into one exception, so
                        // nothing is saved and the caller sees every problem at once.
                        if (errorCollection.Any())
                        {
                            throw new Exception(string.Join("\r\n", errorCollection.Distinct()));
                        }
                    }
                }

                // The subject language shown is reset to en_US on every save.
                product.SelectSubjectLang = Locale.en_US;
                #region 清理未开启的主题语言和详描语言

                // Entries are removed from a copy because the list being enumerated cannot change
                // during the loop. A subject is kept only when its Name matches the text of an
                // enabled subject language.
                if (product.SubjectList != null && product.SubjectList.Any())  //清理未启用的主题语言
                {
                    Locale[] arrLocales = AliSettingKeysBLL.Ensureinstance(SettingKeys.SubjectLanguage).Datas;
                    List<CommonModel> subject = product.SubjectList != null ? product.SubjectList.ToList() : null;
                    foreach (var item in product.SubjectList)
                    {
                        if (!arrLocales.Contains(c => c.ToString() == item.Name))
                        {
                            subject.Remove(item);
                        }
                    }
                    product.SubjectList = new ReadOnlyCollection<CommonModel>(subject);
                }
                // The detail languages are filtered the same way, matching each entry's LocaleType
                // against the enabled detail languages.
                if (product.DetailSourceList != null && product.DetailSourceList.Any())  //清理未启用的详描语言
                {
                    Locale[] arrLocales = AliSettingKeysBLL.Ensureinstance(SettingKeys.DetailLanguage).Datas;
                    List<DeTailLocale> source = product.DetailSourceList != null ? product.DetailSourceList.ToList() : null;
                    foreach (var item in product.DetailSourceList)
                    {
                        if (!arrLocales.Contains(c => c.ToString() == item.LocaleType.ToString()))
                        {
                            source.Remove(item);
                        }
                    }
                    product.DetailSourceList = new ReadOnlyCollection<DeTailLocale>(source);
                }
                #endregion
                // Records that this online id is being saved. The finally block removes the id
                // again whether the save succeeds or throws.
                lock (savingProduct)
                {
                    if (product.ProductId != null)
                    {
                        if (!savingProduct.Contains(product.ProductId.Value))
                        {
                            savingProduct.Add(product.ProductId.Value);
                        }
                        else if (product.ProductId != null && !savingProduct.Contains(product.ProductId.Value))
                        {
                            return true;
                        }
                    }
                }
                // The stored record is found by online id first and by local id only when that
                // finds nothing. A product already uploaded therefore matches its stored copy even
                // if the local ids differ.
                AliProduct local = null;
                if (product.ProductId != null)
                {
                    local = GetProductByOnlineIDForDAL(product.ProductId.Value, true);
                }
                if (local == null)
                {
                    local = GetProductByLocalIdForDAL(product.ID, true);
                }

                //update


                if (local != null && local.ID != 0)
                {
                    // State rules when a stored record exists. An online product in state None
                    // that is edited locally (not from a sync) becomes Changed. An online product
                    // in state Other becomes Changed. A product with no online id in state Other
                    // goes back to None. Each of these happens only when changeState is true.
                    if (product.ProductId != null && product.LocalState == LocalState.None && !isFromSync)
                    {
                        if (product.ProductId != null && changeState)
                        {
                            product.LocalState = LocalState.Changed;
                        }
                    }
                    else if (product.ProductId != null && product.LocalState == LocalState.Other && changeState)
                    {
                        product.LocalState = LocalState.Changed;
                    }
                    else if (product.ProductId == null && product.LocalState == LocalState.Other && changeState)
                    {
                        product.LocalState = LocalState.None;
                    }


                    // Taking the stored record's local id makes the save below overwrite that
                    // record instead of adding a new one.
                    product.ID = local.ID;
                    if (isFromSync)
                    {
                        // On a sync, blank declared weight and trade names in the stored reference
                        // are filled from the incoming product. The two references are then
                        // reconciled through Copy, and the stored SourceList is kept when one
                        // exists.
                        if (!local.ProductRefrence.DeclareWeight.HasValue) { local.ProductRefrence.DeclareWeight = product.ProductRefrence.DeclareWeight; }
                        if (string.IsNullOrWhiteSpace(local.ProductRefrence.TradeName)) { local.ProductRefrence.TradeName = product.ProductRefrence.TradeName; }
                        if (string.IsNullOrWhiteSpace(local.ProductRefrence.TradeNameCN)) { local.ProductRefrence.TradeNameCN = product.ProductRefrence.TradeNameCN; }

                        product.ProductRefrence.Copy(local.ProductRefrence);
                        if (local.SourceList != null) { product.SourceList = local.SourceList; }
                    }
                    else
                    {
                        product.UpdateTime = DateTime.Now;
                    }


                }
                else//insert
                {
                    // New records get the next local id. A product that does not come from a sync
                    // has its online id and online state cleared, so it is treated as local only.
                    product.ID = GetNextProductLoaclId();
                    if (!isFromSync)
                    {
                        product.ProductId = null;
                        product.OnlineState = null;
                    }
                }
                if (string.IsNullOrWhiteSpace(product.ProductIdentity))
                {
                    // A missing identity gets a new GUID without dashes, which is 32 hex
                    // characters.
                    product.ProductIdentity = Guid.NewGuid().ToString().Replace("-", "").Trim();
                }
                product.CategoryName = CategoryBLL.GetCategoryName(product.CategoryId);
                // Brand comes from the category property with id 2 and the place of origin from
                // ProductPlaceId. Model is taken from the attribute with AttrId 3, or stays null
                // when there is no property list.
                product.Brand = CategoryBLL.GetPropertyValue(product.CategoryId, 2, product.PropertyList);
                product.ProductPlace = CategoryBLL.GetPropertyValue(product.CategoryId, ProductPlaceId, product.PropertyList);
                product.Model = product.PropertyList != null ? product.PropertyList.FirstOrDefault(o => o.AttrId == 3)?.AttrValue : null;

                #region 图片

                List<string> arrImage = new List<string>();

                if (product.Images != null)
                {
                    // When isFileExists is true, images are de-duplicated only if
                    // ValidationImageExists accepts the URIs. Otherwise the image list is left as
                    // it is.
                    List<string> IU = product.Images.Where(w => !string.IsNullOrWhiteSpace(w.ImageUri)).Select(s => s.ImageUri)?.ToList();
                    if (!isFileExists || ValidationImageExists(IU))
                    {
                        // Works on a copy so that items can be removed while the original array is
                        // indexed. For example, images with URIs a, b, a give a list with one
                        // entry for a and one for b. Null entries are skipped but stay in the
                        // list.
                        List<AliProductImage> results = product.Images.ToList();
                        for (int i = 0; i < product.Images.Length; i++)
                        {
                            if (product.Images[i] != null)
                            {
                                var findRecord = arrImage.FirstOrDefault(o => string.Equals(o, product.Images[i].ImageUri));
                                if (findRecord != null)
                                {
                                    results.Remove(product.Images[i]);
                                    continue;
                                }
                                else
                                {
                                    arrImage.Add(product.Images[i].ImageUri);
                                }
                            }
                        }

                        product.Images = results.ToArray();
                    }

                }

                #endregion

                // Only HTML-type web details are changed. Their Contents is rewritten through
                // _htmlFormat before the save.
                if (product.DetailSourceList.IsEmptyAndGreaterThanZero())
                {
                    foreach (var item in product.DetailSourceList)
                    {
                        if (item.WebDetail.IsEmptyAndGreaterThanZero())
                        {
                            foreach (var serverDetail in item.WebDetail)
                            {
                                if (serverDetail is ProductDetailNewForHtml)
                                {
                                    (serverDetail as ProductDetailNewForHtml).Contents = _htmlFormat.Format((serverDetail as ProductDetailNewForHtml).Contents);
                                }
                            }

                        }
                    }
                }

                // Images are saved before the product record, then the mapping file is written.
                // The order keeps each step working on the product as just prepared.
                SaveAllImage(product, isDownloadImage, downLoadImageWay, isFileExists, isBatchSave);

                bool result = _productDAL.Save(product);


                SaveMappingFile(product);

                product.UpdateTime = DateTime.Now;

                //客户端显示列表更改
                AliProductItem aliProductItem = new AliProductItem();
                // Builds a fresh summary item from the saved product. InsertOrReplaceForThread
                // then replaces the matching entry in the shared list, using
                // AliProductItem.Compare to find it.
                aliProductItem.UpdateProperty(product);

                SummaryProducts.InsertOrReplaceForThread(aliProductItem, AliProductItem.Compare);

                if (product.ProductId != null) { RefreshRefrenceMemory(product.ProductId.Value, product.ProductRefrence); }

                // Duplicate marks are recomputed over the whole summary list, which now includes
                // this product's current subject.
                SelectRepeatProducts();
                if (product.Marks != null)
                {
                    // Only products carrying one of these five mark SeqIds trigger the diagnosis
                    // retrieval. The counters start at zero and are passed by reference, so
                    // retrieveProduct can update them.
                    if (product.Marks.Contains(m => m.SeqId == 288304) || product.Marks.Contains(m => m.SeqId == 288303) || product.Marks.Contains(m => m.SeqId == 288305) || product.Marks.Contains(m => m.SeqId == 288337) || product.Marks.Contains(m => m.SeqId == 288338))
                    {
                        int FregintTotalCount = 0;
                        int NoPassedTotalCount = 0;
                        int NoRemindTotalCount = 0;
                        int PassedTotalCount = 0;
                        int FrequentOperationCount = 0;
                        int ProductIdentifyCount = 0; 
                        retrieveProduct(AliDiagnosisType.RetrieveProduct, ref FregintTotalCount,ref NoPassedTotalCount,ref NoRemindTotalCount,ref PassedTotalCount,ref FrequentOperationCount,ref ProductIdentifyCount, product);
                    }
                }

                return result;
            }
            catch
            {
                // Rethrows unchanged. The finally block still releases the product id.
                throw;
            }
            finally { if (product.ProductId != null) { savingProduct.Remove(product.ProductId.Value); } }

        }

        /// <summary>
        /// Takes a snapshot of the summary list, so the loops below do not run over the live
        /// collection.
        /// </summary>
        public void SelectRepeatProducts()
        {
            AliProductItem[] _aliProductItems = SummaryProducts.ToArray();
            //是否给客户端开启了自动查重功能
            if (!ShopSetting.AutoRepeatProduct) { return; }
            #region 清除重复标
            // Old repeat marks (SeqId 8) are cleared from every item first. The marks then reflect
            // only the duplicate groups found in this pass.
            BatchRemoveRepeatMark(_aliProductItems);
            #endregion


            if (_aliProductItems.IsEmptyAndGreaterThanZero())
            {
                // Items that have a subject and are not deleted are grouped by trimmed subject.
                // Only groups with more than one item count as duplicates.
                var _grous = _aliProductItems.Where(m => !string.IsNullOrWhiteSpace(m.Subject) && m.LocalState != LocalState.Delete)
                                             .GroupBy(m => m.Subject.Trim())
                                             .Where(m => m.Count() > 1);
                if (_grous != null && _grous.Count() > 0)
                {
                    foreach (var _group in _grous)
                    {
                        // Sorting by local id makes the oldest item the default one to keep.
                        var queue = _group.OrderBy(s => s.ID).ToList(); //先进先处理
                        //以有替换ProductID为主，
                        if (queue.Select(s => s.ProductId != null).Distinct().Count() > 1)
                        {
                            var hasReplace = queue.Where(s => s.ProductId != null);
                            if (hasReplace.Count() >= 1) { queue.Remove(hasReplace.ElementAt(0)); }
                        }
                        else
                        {
                            queue.RemoveAt(0);
                        }

                        foreach (var aliProduct in queue)
                        {
                            // Looks up the product mark definition with SeqId 8. If it is not
                            // defined, no item gets a mark.
                            var marks = JSON.GTA.BLL.MarkBLL.Instance.Items.ToArray()
                                .FirstOrDefault(m => m.MType == MarkType.ProductMark && m.SeqId == 8);

                            var oldMarks = new List<JSON.GTA.API.Contract.MemberMark>();
                            if (aliProduct.Marks != null)
                            {
                                oldMarks = new List<JSON.GTA.API.Contract.MemberMark>(aliProduct.Marks);
                            }

                            // The repeat mark is put at the front of the item's marks, and a new
                            // MarkCollection replaces the old one. Items that already carry the
                            // mark are left alone.
                            if (!oldMarks.Any(m => m.SeqId == 8) && marks != null)
                            {
                                oldMarks.Insert(0, marks);
                                aliProduct.Marks = new MarkCollection(oldMarks);
                            }

                        }
                    }
                }
            }

        }

        /// <summary>
        /// 批量清除重复商品标记；清除的时候，所有的类型都会被清除
        /// </summary>
        private void BatchRemoveRepeatMark(AliProductItem[] aliProductItems)
        {
            // Only items whose marks include SeqId 8 are rebuilt. Every SeqId 8 entry is removed,
            // and all other marks keep their order.
            if (aliProductItems != null && aliProductItems.Count() > 0)
            {

                var _grous = aliProductItems
                    .Where(m => m.Marks != null && m.Marks.Any(p => p.SeqId == 8))?.ToArray();
                if (_grous != null)
                {
                    if (_grous.Any())
                    {
                        foreach (var aliProduct in _grous)
                        {
                            List<JSON.GTA.API.Contract.MemberMark> oldMarks = new List<JSON.GTA.API.Contract.MemberMark>(aliProduct.Marks);

                            //如果当前的产品有此重复标，则全局清除此推荐标
                            oldMarks.RemoveAll(p => p.SeqId == 8);

                            aliProduct.Marks = new MarkCollection(oldMarks);
                        }
                    }
                }
            }
        }

    }

}
