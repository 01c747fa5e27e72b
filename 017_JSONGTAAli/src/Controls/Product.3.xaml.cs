/*
 * Event handlers for a product editing control that read and change the product held in
 * _viewModel.Value. Saving region quotes as a template turns the selected quote list into a
 * template and opens it in a country-price dialog. Marketing images fill two named slots, "1" and
 * "2", in MarketImages; a chosen picture is measured and stored directly or sent through a crop
 * dialog first. Other handlers copy or save menu item values, open settings or help, and run title
 * diagnosis or image translation on a background thread. Those two background calls show a
 * progress flag until a callback clears it.
 */
using System;
using System.Collections.Generic;
using JSON.GTA.BLL;
using JSON.GTA.Caching;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BasicLibrary.MelroDex.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Ali.Views;
using JSON.GTA.Controls;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Documents;
using JSON.GTA.Utilities;
using SelectImageType = JSON.GTA.Entity.SelectImageType;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ali.ViewModel;
using System.Collections.ObjectModel;
using JSON.GTA.Ali.API;
using System.ComponentModel;
using GTA.Collect.Model;
using JSON.GTA.ControlLibrary.MelroDex;
using JSON.GTA.BasicLibrary;
using JSON.GTA.MelroDex;
using System.Drawing;
using System.Linq;
using Newtonsoft.Json;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// Product.xaml 的交互逻辑
    /// </summary>
    public partial class Product : System.Windows.Controls.UserControl, IDisposable
    {

        private void SaveAsTemplate_Click(object sender, RoutedEventArgs e)
        {
            // The use of this action is recorded before anything is checked, so it is counted even
            // when saving fails.
            FunctionRecord.Current.Record(GtaFunctions.AliSkuEditorSaveAsTemplate);

            ObservableCollection<NewNationalQuoteConfigurationItem> currentNationalQuotes = null;
            // SelectNationalQuoteType picks which of the two quote lists is turned into a
            // template; any value other than New uses OldNationalQuotes.
            if (_viewModel.Value.SelectNationalQuoteType == NationalQuoteType.New)
            {
                currentNationalQuotes = _viewModel.Value.NationalQuoteConfiguration.NewNationalQuotes;
            }
            else
            {
                currentNationalQuotes = _viewModel.Value.NationalQuoteConfiguration.OldNationalQuotes;
            }

            // When IsEmptyAndGreaterThanZero is false for the chosen list, nothing is built and
            // only the failure message below is shown.
            if (currentNationalQuotes.IsEmptyAndGreaterThanZero())
            {
                // The link's Tag picks the template form: the literal "old" builds a country-only
                // template, and any other tag builds the category-attribute form in the else
                // branch.
                string templateType = (sender as Hyperlink).Tag.ToString(); //old 为通用模板 new 为新模板

                try
                {
                    var template = new NewNationQuoteTemplate { ConfigurationType = _viewModel.Value.NationalQuoteConfiguration.ConfigurationType, IsConverPrice = true };
                    if (templateType == "old")
                    {
                        var values = new List<NationQuoteAttrTemplate>();
                        // One template attribute lists every supported country as a value, keyed
                        // by the fixed CountryAttrId; prices are filled in per country below.
                        var countryValues = new NationQuoteAttrTemplate { AttributeId = NewNationQuoteTemplate.CountryAttrId, AttributeName = "国家", AttributeValues = NationalQuoteConfigurationSettings.Current.SupportCountries.Select(c => new NationQuoteAttrValueTeml { ValueName = c }).ToList() };
                        foreach (var item in countryValues.AttributeValues)
                        {
                            // Countries with no quote rows keep whatever Price the new value
                            // object starts with.
                            var enumerable = currentNationalQuotes.Where(o => o.CountryCode == item.ValueName);
                            if (enumerable.Count() > 0)
                            {

                                var maxCount = 0;

                                // Each country gets the price used by the most of its rows, and a
                                // tie goes to the lower price. Example: prices 10, 10, 12, 12, 15
                                // give groups 10(2), 12(2), 15(1); 10 sets the maximum to 2, 12
                                // ties but is not below 10, so 10 stays. On the first group
                                // maxCount is 0, so that group is always taken.
                                foreach (var groups in enumerable.GroupBy(o => o.QuotePrice))
                                {

                                    if (groups.Count() > maxCount || (groups.Count() == maxCount && groups.Key.ToDouble() < item.Price.ToDouble()))
                                    {
                                        maxCount = groups.Count();
                                        item.Price = groups.Key;
                                    }
                                }
                            }
                        }
                        values.Add(countryValues);
                        template.Attrs = values.ToArray();
                        // The template is shown modally in EditCountryPrice along with the view
                        // model and shop; the code after this depends on that window closing.
                        var editWindow = new EditCountryPrice(_viewModel, template, CurrentShop);
                        editWindow.ShowDialog();
                    }
                    else
                    {
                        // In the category form, each quote row becomes a template item of its
                        // country plus its SKU property pairs, priced at the row's QuotePrice.
                        template.CategoryId = _viewModel.Value.CategoryId;
                        template.IsSelectCategory = true;
                        List<NewNationQuoteAttrTemplate> newItems = new List<NewNationQuoteAttrTemplate>();
                        // Collects "attributeId:value" keys for every country and SKU property
                        // seen, and is used later to mark which values are checked.
                        List<string> skuPropertyIdList = new List<string>();

                        foreach (var item in currentNationalQuotes)
                        {

                            List<NationQuoteAttrPropertyValue> values = new List<NationQuoteAttrPropertyValue>();
                            values.Add(new NationQuoteAttrPropertyValue()
                            {
                                AttributeId = NewNationQuoteTemplate.CountryAttrId,
                                ValueName = item.CountryCode
                            });
                            // Country keys use the country code as the value, e.g.
                            // "<CountryAttrId>:US", which is the same format the country check at
                            // the marking step looks for.
                            skuPropertyIdList.Add(string.Format("{0}:{1}", NewNationQuoteTemplate.CountryAttrId, item.CountryCode));
                            if (!string.IsNullOrWhiteSpace(item.SkuPropertyIds))
                            {
                                // SkuPropertyIds holds one "attrId:valueId" pair per line
                                // separated by CRLF; blank lines are skipped.
                                if (item.SkuPropertyIds.SplitExt("\r\n").Where(i => !string.IsNullOrWhiteSpace(i)).IsEmptyAndGreaterThanZero())
                                {
                                    foreach (var skuPropertyItem in item.SkuPropertyIds.SplitExt("\r\n").Where(i => !string.IsNullOrWhiteSpace(i)))
                                    {
                                        // A line without a colon makes the index [1] throw; the
                                        // exception reaches the catch below and its message is
                                        // shown.
                                        var attrKey = skuPropertyItem.Split(':')[0];

                                        var valueKey = skuPropertyItem.Split(':')[1];
                                        skuPropertyIdList.Add(skuPropertyItem);
                                        // IDs that do not parse as numbers become 0 through
                                        // GetValueOrDefault. Names stay empty here and are filled
                                        // in from the category attributes later.
                                        values.Add(new NationQuoteAttrPropertyValue()
                                        {
                                            AttributeId = attrKey.ToInt64().GetValueOrDefault(),
                                            ValueId = valueKey.ToInt64().GetValueOrDefault()
                                        });
                                    }
                                }
                            }
                            newItems.Add(new NewNationQuoteAttrTemplate()
                            {

                                Values = values.ToArray(),
                                Price = item.QuotePrice

                            });

                        }
                        var attributes = new NationQuoteAttrTemplate[0];
                        var countryValues = new NationQuoteAttrTemplate { AttributeId = NewNationQuoteTemplate.CountryAttrId, AttributeName = "国家", AttributeValues = NationalQuoteConfigurationSettings.Current.SupportCountries.Select(c => new NationQuoteAttrValueTeml { ValueName = c }).ToList() };
                        // Loads the category's child attributes for the current shop, keeps only
                        // AliProductAttribute2ForSku entries, and maps each value's Chinese name.
                        // This replaces the empty array set just above.
                        attributes = (from i in API.ProductCategoryQmApi.CreaceInstance(CurrentShop).GetChildAttributesResultByPostCateIdAndPath(_viewModel.Value.CategoryId).OfType<AliProductAttribute2ForSku>().ToArray()
                                      select new NationQuoteAttrTemplate { AttributeId = i.Id, AttributeName = i.DisplayName, AttributeValues = i.Values.Select(v => new NationQuoteAttrValueTeml { ValueId = v.Id, ValueName = v.Names[LanguageKinds.zh] }).ToList() }).ToArray();

                        // The country attribute is placed first, ahead of the category attributes,
                        // in the list shown by the dialog.
                        var attributesTemp = new List<NationQuoteAttrTemplate>();
                        attributesTemp.Add(countryValues);
                        attributesTemp.AddRange(attributes);
                        foreach (var attr in attributesTemp)
                        {
                            foreach (var valueItem in attr.AttributeValues)
                            {
                                // Country values match on their name, because country keys were
                                // built from country codes and not from value IDs.
                                if (attr.AttributeId == NewNationQuoteTemplate.CountryAttrId)
                                {
                                    if (skuPropertyIdList.Contains(string.Format("{0}:{1}", NewNationQuoteTemplate.CountryAttrId, valueItem.ValueName)))
                                    {
                                        valueItem.IsChecked = true;
                                    }
                                }
                                else
                                {
                                    // Other attributes match on "attributeId:valueId". On a match
                                    // the value is checked, and every template item holding the
                                    // same attribute and value ID is given the readable attribute
                                    // and value names.
                                    if (skuPropertyIdList.Contains(string.Format("{0}:{1}", attr.AttributeId, valueItem.ValueId)))
                                    {
                                        valueItem.IsChecked = true;
                                        foreach (var item in newItems)
                                        {
                                            foreach (var valueItem2 in item.Values)
                                            {
                                                if (valueItem2.AttributeId == attr.AttributeId)
                                                {
                                                    if (valueItem.ValueId == valueItem2.ValueId)
                                                    {
                                                        valueItem2.AttributeName = attr.AttributeName;
                                                        valueItem2.ValueName = valueItem.ValueName;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                            }
                        }

                        // NewAttrs carries the per-row priced combinations, and Attrs carries
                        // every selectable attribute with its checked flags.
                        template.NewAttrs = newItems.ToArray();
                        template.Attrs = attributesTemp.ToArray();
                        var editWindow = new NewEditCountryPrice(_viewModel, template, CurrentShop);

                        editWindow.ShowDialog();
                    }

                }
                catch (Exception ex)
                {
                    // Any failure while building or showing either template, including the
                    // category attribute request, ends here and only its message is shown.
                    MessageBoxHelper.ShowMessage(ex.Message);
                }

            }
            else
            {

                MessageBoxHelper.ShowMessage("另存为失败", "区域调价为空");


            }
        }



        private void ImageSaveAs_Click(object sender, RoutedEventArgs e)
        {

            FunctionRecord.Current.Record(GtaFunctions.AliSkuEditorImageSaveAs);

            // The menu item's Tag carries the image address; a null Tag is passed on as null.
            ImageUtility.SaveAs((sender as MenuItem).Tag?.ToString());
        }

        private void CopyText_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AliSkuEditorCopyText);

            // The text to copy comes from the menu item's Tag.
            ClipboardUtility.SetText((sender as MenuItem).Tag?.ToString());
        }

        private void Add_picture_Click(object sender, RoutedEventArgs e)
        {
            // The button Tag is the zero-based slot number as text; AddImages shifts it to the
            // slot name.
            string ImageType = ((System.Windows.Controls.Button)sender).Tag.ToString();
            try
            {

                AddImages(SelectImageType.Local, ImageType);

            }
            catch (Exception)
            {
                throw;
            }
        }


        private void Add_picture1_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string ImageType = ((System.Windows.Controls.Button)sender).Tag.ToString();
                // Online selection goes through the same AddImages path as local files, with only
                // the source type changed.
                AddImages(SelectImageType.Online, ImageType);

            }
            catch (Exception)
            {
                throw;
            }
        }

        private void Add_picture3_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                string ImageType = ((System.Windows.Controls.Button)sender).Tag.ToString();
                // OnlineBank images come back as plain strings, unlike the other sources that
                // return Uris.
                AddImages(SelectImageType.OnlineBank, ImageType);

            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// 选择图片
        /// </summary>
        /// <param name="type"></param>

        private void AddImages(SelectImageType type, string ImageType)
        {
            // Converts the zero-based tag to the slot name used in MarketImages: "0" becomes "1"
            // and "1" becomes "2". A non-numeric tag throws here.
            ImageType = (Convert.ToInt32(ImageType) + 1).ToString();
            var e = new SelectImageUriEventArgs(AppContext.CurrentShop, (ControlLibrary.SelectImageType)type);
            if (type == SelectImageType.OnlineBank)
            {
                string[] images;
                // For the image bank, each returned address is handed to AddMainImagesImg inside
                // this branch.
                e.Cancel = !ImageManage.SelectOnlineImages(e.CurrentShop, out images, false);
                if (!e.Cancel)
                {
                    for (int i = 0; i < images.Length; i++)
                    {
                        AddMainImagesImg(images[i], type, ImageType);
                    }
                }
            }
            else
            {
                IEnumerable<Uri> images;
                if (type == SelectImageType.Local)
                {
                    // Local images come from a file picker; when it returns false the selection
                    // counts as cancelled and nothing is added.
                    e.Cancel = !SelectImageHelper.SelectLocalImages(out images, true, true, true);
                }
                else
                {
                    e.Cancel = !SelectImageHelper.SelectOnlineImages(out images);
                }
                e.Images = images;
            }

            // Every selected Uri goes through AddMainImagesImg, which checks size per image, so
            // choosing several images can open several crop dialogs in turn.
            if (!e.Cancel && e.Images != null)
            {
                foreach (var image in e.Images)
                {
                    AddMainImagesImg(image.AbsoluteUri, type, ImageType);
                }
            }
        }

        private void AddMainImagesImg(string absoluteUri, SelectImageType type, string ImageType)
        {
            // This placeholder is replaced by the measured size below.
            var subimgItem = new MobileDetailForImageItem();
            // Makes sure slots "1" and "2" both exist before one is written: an empty list gets
            // two blank slots. A one-item list is rebuilt with both names, and a value saved under
            // either name is kept.
            if (!_viewModel.Value.MarketImages.IsEmptyAndGreaterThanZero())
            {
                var images = new List<CommonModel>();
                images.Add(new CommonModel("1", null));
                images.Add(new CommonModel("2", null));
                _viewModel.Value.MarketImages = new ReadOnlyCollection<CommonModel>(images);
            }
            else if (_viewModel.Value.MarketImages.Count() == 1)
            {
                var images = new List<CommonModel>();
                images.Add(new CommonModel("1", _viewModel.Value.MarketImages.FirstOrDefault(o => o.Name == "1")?.Value));
                images.Add(new CommonModel("2", _viewModel.Value.MarketImages.FirstOrDefault(o => o.Name == "2")?.Value));
                _viewModel.Value.MarketImages = new ReadOnlyCollection<CommonModel>(images);
            }

            subimgItem = MobileDetailForImageItem.GetImageSize(new Uri(absoluteUri), type);
            // Slot "2" takes a square image at least 800 wide as it is; slot "1" takes exactly a
            // 3:4 width-to-height ratio at least 750 wide. Example: 750x1000 gives 750.0/1000.0 =
            // 0.75, so it is stored straight into slot "1".
            if ((ImageType == "2" && (subimgItem.Height == subimgItem.Width && subimgItem.Width >= 800)))
            {
                _viewModel.Value.MarketImages.FirstOrDefault(o => o.Name == "2").Value = absoluteUri;
                return;
            }
            else if ((ImageType == "1" && ((double)subimgItem.Width / (double)subimgItem.Height == 0.75 && subimgItem.Width >= 750)))
            {
                _viewModel.Value.MarketImages.FirstOrDefault(o => o.Name == "1").Value = absoluteUri;
                return;
            }

            // Images that fail the check open the batch editor with the target size, 800x800 for
            // slot "2" or 750x1000 for slot "1"; for any other slot name the size is left null.
            ImgSizeInfo imgSizeInfo = null;
            if (ImageType == "2")
            {
                imgSizeInfo = new ImgSizeInfo() { Width = 800, Height = 800 };
            }
            else if (ImageType == "1")
            {
                imgSizeInfo = new ImgSizeInfo() { Width = 750, Height = 1000 };
            }
            var BatchEditImage = new BatchEditImage(new List<EditImageInfoModel>() { new EditImageInfoModel(absoluteUri, false) }, true, imgSizeInfo);
            if (BatchEditImage.ShowDialog() == true)
            {
                {
                    string imgUrl;
                    // The edited image is looked up by the original address; the edited result is
                    // measured again before it is stored, with the same rules as above.
                    if (BatchEditImage.ImgResult != null && BatchEditImage.ImgResult.IsEmptyAndGreaterThanZero() && BatchEditImage.ImgResult.TryGetValue(absoluteUri, out imgUrl))
                    {
                        subimgItem = MobileDetailForImageItem.GetImageSize(new Uri(imgUrl), type);
                        if ((ImageType == "2" && (subimgItem.Height == subimgItem.Width && subimgItem.Width >= 800)))
                        {
                            _viewModel.Value.MarketImages.FirstOrDefault(o => o.Name == "2").Value = imgUrl;
                            return;
                        }
                        else if ((ImageType == "1" && ((double)subimgItem.Width / (double)subimgItem.Height == 0.75 && subimgItem.Width >= 750)))
                        {
                            _viewModel.Value.MarketImages.FirstOrDefault(o => o.Name == "1").Value = imgUrl;
                            return;
                        }


                        // Shown when the edited image still fails the size rule. When no result is
                        // found for the address, nothing is stored and no message appears.
                        MessageBoxHelper.ShowMessage("所选的图片不符合需要的尺寸");

                    }
                }

            }
            else
            {
                // Closing the editor without confirming also shows the size message, and the slot
                // keeps its old value.
                MessageBoxHelper.ShowMessage("所选的图片不符合需要的尺寸");
            }


        }


        private void Delete_picture_Click(object sender, RoutedEventArgs e)
        {
            // Removes both slots at once by clearing the whole collection, and only when it
            // currently holds items.
            if (_viewModel.Value.MarketImages.IsEmptyAndGreaterThanZero())
            {
                _viewModel.Value.MarketImages = null;
            }
        }

        private void EditSubject_Click(object sender, RoutedEventArgs e)
        {
            var EditSubject = new Views.EditSubject(_viewModel.Value);
            EditSubject.ShowDialog();
        }

        private void WhiteImage_Click(object sender, RoutedEventArgs e)
        {
            var name = (sender as Hyperlink).Tag.ToString();
            // The copy shares the same CommonModel objects, so changing Value below changes the
            // items of the current collection too. A new collection is still assigned at the end
            // so the property is set again.
            var items = new List<CommonModel>(_viewModel.Value.MarketImages);
            foreach (var item in items)
            {
                if (item.Name == name)
                {
                    var images = new PicturesOfWhite(new List<ImagesData>() { new ImagesData(item.Value) });
                    if (images.ShowDialog() == true)
                    {
                        var entity = images.Datas.FirstOrDefault(o => o.ImageUrl == item.Value);
                        // The white-background result replaces the slot only when it has a
                        // non-blank OpaqueUrl and is typed PhotographedImage; otherwise the
                        // original address stays.
                        if (entity != null && !entity.OpaqueUrl.IsNullOrWhiteSpace() && entity.Type == global::GTA.AliTranslate.SdkModel.ImageTpye.PhotographedImage)
                        {
                            item.Value = entity.OpaqueUrl;
                        }
                    }


                }
            }


            _viewModel.Value.MarketImages = new ReadOnlyCollection<CommonModel>(items);
        }

        private void Delete2_Click(object sender, RoutedEventArgs e)
        {
            // The link Tag names the slot to clear. The slot itself stays in the list with a null
            // Value, so the two-slot layout is kept.
            var name = (sender as Hyperlink).Tag.ToString();
            var items = new List<CommonModel>(_viewModel.Value.MarketImages);
            foreach (var item in items)
            {
                if (item.Name == name)
                {
                    item.Value = null;
                }
            }

            _viewModel.Value.MarketImages = new ReadOnlyCollection<CommonModel>(items);
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Opens the language settings dialog for the translation engine setting key.
            var LanguagesConfiguration = new Views.LanguagesConfiguration(SettingKeys.TranslationEngine);
            LanguagesConfiguration.ShowDialog();
        }

        private void Hyperlinks_Click(object sender, RoutedEventArgs e)
        {

        }





        private void OpenExplain_Click(object sender, RoutedEventArgs e)
        {
            // Opens the external help page for image rules in the default browser.
            WebUtility.OpenUrl("https://sell.aliexpress.com/zh/__pc/post_image_127468002.htm?spm=5261.product_publish.0.0.531654b2Zwgya0");
        }



        private void SubjectOptimize_Click(object sender, RoutedEventArgs e)
        {
            // The translation setting is read as an enum, and FreeOfCharge is used when it cannot
            // be read. Title diagnosis only runs for any other value.
            var setting = SettingBLL.CreateInstance().GetSetting(SettingKeys.IsTranslationEngine);

            if (setting.ToEmun<TranslationConfiguration>(TranslationConfiguration.FreeOfCharge) != TranslationConfiguration.FreeOfCharge)
            {
                // The progress flag is set before the background call starts; CallbackMethodTitle
                // receives the DiagnosisTitle result from BatchTitleDiagnosis.
                _viewModel.IsShowProgress = true;
                ThreadProxy.Execute<AliProduct, DiagnosisTitle>(_viewModel.BatchTitleDiagnosis, _viewModel.Value, CallbackMethodTitle);
            }
            else
            {
                MessageBoxHelper.ShowMessage("标题优化仅限付费用户使用。");
            }

        }

        private void _editor_TranslateImages(object sender, EventArgs e)
        {
        }

        public void AlitranslateImages(AliProduct Product)
        {

        }

        public void AlitranslateImage(ImageUriEventArgs e, AliProduct Product, OnlineShop CurrentShop)
        {

        }

        public void AlitranslateTitle(ProductViewModel _viewModel)
        {

        }

        /// <summary>
        /// Shared completion callback for background calls: it always hides progress first, then
        /// shows the error message if the call failed.
        /// </summary>
        private void CallbackMethod(ThreadProxyCallbackResult obj)
        {
            _viewModel.IsShowProgress = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
        }

        private void _editor_TranslateImage(object sender, ImageUriEventArgs e)
        {
            _viewModel.IsShowProgress = true;
            // Runs AlitranslateImage off the UI thread with the event args, current product and
            // shop, and CallbackMethod clears the progress flag that was set just above.
            ThreadProxy.Execute<ImageUriEventArgs, AliProduct, OnlineShop>(AlitranslateImage, e, _viewModel.Value, CurrentShop, CallbackMethod);
        }




    }
}
