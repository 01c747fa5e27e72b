using JSON.DataTableConverter;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.Libraries.ExcelTemplate;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Documents;
using JSON.GTA.Ali.Views;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using JSON.GTA.API.Contract;
using Hyperlink = System.Windows.Documents.Hyperlink;
using SelectImageType = JSON.GTA.Entity.SelectImageType;
using TemplateType = JSON.GTA.Ali.Entity.TemplateType;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// Product.xaml 的交互逻辑
    /// </summary>
    public partial class Product : UserControl
    {
        #region 初始化

        /// <summary>
        /// 刷新趋势词
        /// </summary>
        private void refresh_Trendingsearchs_Click(object sender, RoutedEventArgs e)
        {
            // The loading flag and message are cleared in the completion callback, which runs
            // whether or not the refresh succeeded.
            _viewModel.KeywordsIsLoadingData = true;
            _viewModel.KeywordsWaitMessage = "正在刷新....";
            ThreadProxy.Execute(() => _viewModel.KeywordsTrendingsearchsTake(), ob =>
            {
                _viewModel.KeywordsIsLoadingData = false;
                _viewModel.KeywordsWaitMessage = "";
            });
        }

        private void CloseProductReset_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.IsUpdateCurrency = false;
        }

        /// <summary>
        /// 问题跳转的行
        /// </summary>
        private void Error_Click(object sender, RoutedEventArgs e)
        {
            // Resetting to 无 first means that choosing the same error type again still changes the
            // property and fires its change handling.
            SetCurrentValue(productErrorTypeProperty, ProductErrorType.None);
            // The hyperlink Tag holds a "--" separated string whose first part is a
            // ProductErrorType name. Enum.Parse throws if that name is not a member.
            var v = ((sender as Hyperlink).Tag as string).Split(new string[] { "--" }, StringSplitOptions.RemoveEmptyEntries);

            var type = (ProductErrorType)Enum.Parse(typeof(ProductErrorType), v[0]);
            SetCurrentValue(productErrorTypeProperty, type);
        }

        private void popupError_LostFocus(object sender, RoutedEventArgs e)
        {
            _viewModel.IsOpenError = false;
        }

        #endregion


        #region 自动跳格
        /// <summary>
        /// textbox回车自动跳格
        /// </summary>
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                var s = false;
                var current = sender as TextBox;
                // Climbs three visual levels from the text box, the middle one cast as Grid, to
                // reach a container shared by the other rows. If the template nesting changes, the
                // search scope changes or the cast yields null.
                var parent5 = VisualTreeHelper.GetParent(VisualTreeHelper.GetParent(VisualTreeHelper.GetParent(current) as Grid));
                // Moves focus to the next text box after the current one that has the same Name,
                // which is the same column in the following row. On the last row nothing matches
                // and focus stays put.
                foreach (TextBox item in FindChildren<TextBox>(parent5))
                {
                    if (s && item.Name == current.Name)
                    {
                        item.Focus();
                        item.SelectionStart = item.Text.Length;
                        item.SelectAll();
                        // Clearing the flag stops the loop from moving focus again to a later row.
                        s = false;
                    }
                    else if (item == current)
                    {
                        s = true;
                    }

                }
            }
        }

        /// <summary>
        /// Same Enter-to-next-row behaviour as above, but the sender is a Border that wraps the
        /// text box. The tree is climbed from the Border and matching uses the inner TextBox.
        /// </summary>
        private void TextBox_PreviewKeyDown1(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                var s = false;
                var current = sender as Border;
                var currentData = current.Child as TextBox;
                var parent5 = VisualTreeHelper.GetParent(VisualTreeHelper.GetParent(VisualTreeHelper.GetParent(current) as Grid));
                foreach (TextBox item in FindChildren<TextBox>(parent5))
                {
                    if (s && item.Name == currentData.Name)
                    {
                        item.Focus();
                        item.SelectionStart = item.Text.Length;
                        item.SelectAll();
                        s = false;
                    }
                    else if (item == currentData)
                    {
                        s = true;
                    }

                }
            }
        }
        /// <summary>
        /// 寻找指定类型Child
        /// </summary>
        public IEnumerable<T> FindChildren<T>(DependencyObject parent) where T : class
        {
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);

                if (child is T)
                {
                    yield return (child as T);
                }
                // Depth-first, pre-order: a matching child is yielded before any matches inside
                // it, so the result follows visual-tree order. The walk is lazy and recurses
                // through every level of the subtree.
                foreach (var found in FindChildren<T>(child))
                {
                    yield return found;
                }
            }
        }
        #endregion

        #region 批量修改修改库存
        private void BatchEditIpmSkuStock(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            if (_viewModel.Value.SkuPriceList.IsEmptyAndGreaterThanZero())
            {
                // Row labels join each SKU's display attribute values with "-". Labels and stock
                // values are built in the same order as SkuPriceList, so returned values line up
                // with SKUs by position.
                var stocks = _viewModel.Value.SkuPriceList.Select(o => o.IpmSkuStock.ToString());
                var window = new BatchUpdate(_viewModel.Value.SkuPriceList.Select(s => string.Join("-", s.SkuPropertyList.Select(k => k.DisplayAttrValue))).ToList(), stocks.ToList(), true);
                if (window.ShowDialog() == true)
                {
                    var datas = window.ContentText;
                    var index = 0;
                    foreach (var item in _viewModel.Value.SkuPriceList)
                    {
                        // Returned values are applied by position. If the dialog returns fewer
                        // lines than there are SKUs, the leftover SKUs keep their stock and have
                        // SkuCode cleared instead.
                        if (datas.Count() > index)
                        {
                            // ToDecimal() returns a nullable and .Value throws on text that does
                            // not parse. A decimal such as 12.7 is truncated to 12 by the cast.
                            item.IpmSkuStock = (long)datas[index].ToDecimal().Value;
                            index++;
                        }
                        else
                        {
                            item.SkuCode = "";
                        }
                    }
                }
            }
        }

        #endregion

        #region 适用新国际供应链价格

        private void Application_Click(object sender, RoutedEventArgs e)
        {
            // Copying needs at least two selected countries: the source in the clicked link's Tag,
            // plus at least one target.
            if (_viewModel.Value.NationalQuoteConfiguration.SelectCountry?.Length > 1)
            {
                var item = sender as Hyperlink;
                var window = new ApplicationNationalQuote(_viewModel.Value.NationalQuoteConfiguration.SelectCountry, item.Tag.ToString());
                if (window.ShowDialog() == true)
                {
                    if (_viewModel.Value.SelectNationalQuoteType == NationalQuoteType.New)
                    {
                        // Source rows are the quotes of the clicked country, in the new-style
                        // quote list.
                        ObservableCollection<NewNationalQuoteConfigurationItem> sourceData = new ObservableCollection<NewNationalQuoteConfigurationItem>(_viewModel.Value.NationalQuoteConfiguration.NewNationalQuotes1.Where(i => i.CountryCode == item.Tag.ToString()));
                        foreach (var data in window.Datas)
                        {
                            ObservableCollection<NewNationalQuoteConfigurationItem> reads = new ObservableCollection<NewNationalQuoteConfigurationItem>(_viewModel.Value.NationalQuoteConfiguration.NewNationalQuotes1.Where(i => i.CountryCode == data.Value));
                            foreach (NewNationalQuoteConfigurationItem itemData in reads)
                            {
                                // A target row takes the source price only when all seven SKU
                                // property values match. Null properties match only null, and
                                // target rows with no match keep their price.
                                var sku = sourceData.FirstOrDefault(i => itemData.SkuProperty1?.AttributeValue == i.SkuProperty1?.AttributeValue &&
                                   itemData.SkuProperty2?.AttributeValue == i.SkuProperty2?.AttributeValue &&
                                   itemData.SkuProperty3?.AttributeValue == i.SkuProperty3?.AttributeValue &&
                                   itemData.SkuProperty4?.AttributeValue == i.SkuProperty4?.AttributeValue &&
                                   itemData.SkuProperty5?.AttributeValue == i.SkuProperty5?.AttributeValue &&
                                   itemData.SkuProperty6?.AttributeValue == i.SkuProperty6?.AttributeValue &&
                                   itemData.SkuProperty7?.AttributeValue == i.SkuProperty7?.AttributeValue);
                                if (sku != null)
                                {
                                    itemData.QuotePrice = sku.QuotePrice;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Same copy logic applied to the old-style quote list.
                        ObservableCollection<NewNationalQuoteConfigurationItem> sourceData = new ObservableCollection<NewNationalQuoteConfigurationItem>(_viewModel.Value.NationalQuoteConfiguration.OldNationalQuotes1.Where(i => i.CountryCode == item.Tag.ToString()));
                        foreach (var data in window.Datas)
                        {
                            ObservableCollection<NewNationalQuoteConfigurationItem> reads = new ObservableCollection<NewNationalQuoteConfigurationItem>(_viewModel.Value.NationalQuoteConfiguration.OldNationalQuotes1.Where(i => i.CountryCode == data.Value));
                            foreach (NewNationalQuoteConfigurationItem itemData in reads)
                            {
                                var sku = sourceData.FirstOrDefault(i => itemData.SkuProperty1?.AttributeValue == i.SkuProperty1?.AttributeValue &&
                                  itemData.SkuProperty2?.AttributeValue == i.SkuProperty2?.AttributeValue &&
                                  itemData.SkuProperty3?.AttributeValue == i.SkuProperty3?.AttributeValue &&
                                  itemData.SkuProperty4?.AttributeValue == i.SkuProperty4?.AttributeValue &&
                                  itemData.SkuProperty5?.AttributeValue == i.SkuProperty5?.AttributeValue &&
                                  itemData.SkuProperty6?.AttributeValue == i.SkuProperty6?.AttributeValue &&
                                  itemData.SkuProperty7?.AttributeValue == i.SkuProperty7?.AttributeValue);
                                if (sku != null)
                                {
                                    itemData.QuotePrice = sku.QuotePrice;
                                }
                            }
                        }
                    }


                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("可应用国家为空");
            }
        }
        #endregion
        #region 生成标题

        private void SelfActionSubject_Click(object sender, RoutedEventArgs e)
        {
            // Product-attribute words depend on the chosen category, so a category has to be
            // picked first.
            if (_viewModel.Value.CategoryId <= 0)
            {
                MessageBoxHelper.ConfirmYesNo("自动生成标题需先在产品属性中选择类目！", null);
                return;
            }
            _viewModel.IsShowProgress = true;
            ThreadProxy.Execute(() =>
                    {
                        // If no saved setting exists, all four sources are used.
                        var setting = SelfActionSubjectSetting.GetSubjectSettingTypes();
                        string title = string.Empty;
                        // A single Random instance is created per run, so each retry of the loop
                        // draws a fresh sequence.
                        Random random = new Random();
                        if (setting == null)
                        {
                            setting = new SubjectSettingType[] { SubjectSettingType.Brand, SubjectSettingType.TrendingSearch, SubjectSettingType.InWord,
                                SubjectSettingType.ProductAttribute};
                        }
                        var titleQuery = 0;
                        while (true)
                        {
                            if (setting.Contains(SubjectSettingType.TrendingSearch) && _viewModel.Trendingsearchs.Count > 0)
                            {
                                var temps = _viewModel.Trendingsearchs;
                                if (_viewModel.IsLanguagesEn)
                                {
                                    // When English is selected only "EN" keywords are kept; the
                                    // filtered list may be empty, and then nothing is added.
                                    temps = temps.Where(o => o.Languages == "EN").ToList();
                                }
                                var radom1 = new List<int>();
                                // Visits every keyword once in random order by rejection sampling:
                                // indexes already used are redrawn. Stops at the first keyword
                                // that would take the title past 40 characters.
                                while (radom1.Count != temps.Count)
                                {
                                    int index = random.Next(0, temps.Count);
                                    if (!radom1.Contains(index))
                                    {
                                        var temp = temps[index];
                                        radom1.Add(index);
                                        if ((title.Length + temp.Keyword.Length) > 40)
                                        {
                                            break;
                                        }
                                        title = $"{title}{temp.Keyword} ";
                                    }
                                }
                            }

                            if (setting.Contains(SubjectSettingType.InWord) && _viewModel.SoaringWords.Count > 0)
                            {
                                var temps = _viewModel.SoaringWords;
                                if (_viewModel.IsLanguagesEn)
                                {
                                    temps = temps.Where(o => o.Languages == "EN").ToList();
                                }
                                var radom1 = new List<int>();
                                while (radom1.Count != temps.Count)
                                {
                                    int index = random.Next(0, temps.Count);
                                    if (!radom1.Contains(index))
                                    {
                                        radom1.Add(index);
                                        var temp = temps[index];
                                        // Soaring words keep being added while the title stays
                                        // within 70 characters. A word that is too long is
                                        // skipped, and the loop stops early only once the title is
                                        // already over 60 characters.
                                        if ((title.Length + temp.Keyword.Length) <= 70)
                                        {
                                            title = $"{title}{temp.Keyword} ";
                                        }
                                        else if (title.Length > 60)
                                        {
                                            break;
                                        }
                                    }

                                }
                            }

                            if (setting.Contains(SubjectSettingType.Brand))
                            {
                                // Attribute id 2 is treated as the brand. Its English name is put
                                // first, so it can push the title past the 40/70 limits used
                                // above.
                                var brand = _viewModel.Value.PropertyList.FirstOrDefault(o => o.AttrId == 2);
                                if (brand != null)
                                {
                                    title = $"{_viewModel.Value.PropertyList.FirstOrDefault(o => o.AttrId == 2).AttributeValue.Names.NameEn} {title}";
                                }
                            }

                            if (setting.Contains(SubjectSettingType.ProductAttribute) && _viewModel.Value.PropertyList.IsEmptyAndGreaterThanZero())
                            {
                                foreach (var property in _viewModel.BasicAttributes.OrderByDescending(o => o.Required))
                                {
                                    var porinfo = _viewModel.Value.PropertyList.FirstOrDefault(o => o.AttrId == property.Id);
                                    // Brand (id 2) is excluded because it was already added in
                                    // front. Required attributes come first, so they are preferred
                                    // while the 128-character limit still has room.
                                    if (porinfo != null && porinfo.AttrId != 2 && porinfo.AttributeValue != null)
                                    {
                                        if ((title.Length + porinfo.AttributeValue.Names.NameEn.Length) < 128)
                                        {
                                            title = $"{title}{porinfo.AttributeValue.Names.NameEn} ";
                                        }
                                    }
                                }
                            }

                            // The loop ends on any non-empty title. If the title is empty it also
                            // ends, because no existing subject trims to an empty string.
                            // Otherwise it retries, and throws after the fourth failed attempt.
                            if (!string.IsNullOrEmpty(title) || _viewModel._bll.SummaryProducts.FirstOrDefault(o => o.Subject?.Trim() == title?.Trim()) == null)
                            {
                                break;
                            }

                            if (titleQuery >= 3)
                            {
                                throw new Exception("生成失败,请重试");
                            }
                            titleQuery++;
                        }
                        return title;
                    }
                    , o =>
                    {
                        _viewModel.IsShowProgress = false;
                        // Runs when the background work finishes. Errors, including the retry
                        // exception, are shown as messages instead of setting the subject.
                        if (o.HasError)
                        {
                            MessageBoxHelper.ShowMessage(o.Error.Message);
                            return;
                        }
                        _viewModel.Value.Subject = o.Result?.ToString();
                    }
                    );
        }

        #endregion

        #region 生成标题相关设置
        private void SelfActionSubjectSetting_Click(object sender, RoutedEventArgs e)
        {
            var setting = new Ali.Controls.SelfActionSubjectSetting();
            setting.ShowDialog();
        }
        #endregion


        #region 图片裁图功能
        private void AddImage_Click(object sender, ImageUrisEventArgs e)
        {
            var wind = new ControlLibrary.NewAddImages(_viewModel.Value.GetImages, CurrentShop, 1, SelectImageType.OnlineBank);
            if (wind.ShowDialog() == true)
            {
                e.Images = wind.ImageUrls;
            }
        }
        private void AddImage_Click(object sender, RoutedEventArgs e)
        {
            var wind = new ControlLibrary.NewAddImages(_viewModel.Value.GetImages, CurrentShop, 1, SelectImageType.OnlineBank);
            if (wind.ShowDialog() == true)
            {
                // The Tag is an object array whose first item is the qualification being edited.
                // Only the first chosen image is stored, and it is null if none was chosen.
                var temp = (sender as Hyperlink).Tag as object[];
                (temp[0] as CategoryQualification).Value = wind.ImageUrls.FirstOrDefault();
            }
        }
        #endregion

        private void EditPropertyTemplate_Executed(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AliProductSysAttrEdit);
            var templateName = (string)((Hyperlink)sender).DataContext;
            var window = new ProductSysAttr(_viewModel, false, templateName);
            if (window.ShowDialog() == true)
            {
                MessageBoxHelper.ShowMessage("保存成功");
            }
        }

        private void AttrNameEdit_Executed(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.AliProductCustomEdit);
            var shop = (string)((Hyperlink)sender).DataContext;
            var cc = new ProductCustomAttr(_viewModel, shop, isImage: false);
            if (cc.ShowDialog() == true)
            {
                _viewModel.Refresh(TemplateType.目的国模板);
            }
        }

        #region 旧版区域调价模板显示隐藏
        private void IsShowHide_Click(object sender, RoutedEventArgs e)
        {
            var result = ShowHideConfig.ShowDialog<GtaTemplateInfo>("显示或隐藏旧版区域调价模板", _viewModel.productBasis.OldNationalTemps, _viewModel.productBasis.OldNationalTempsData, Window.GetWindow(this), false);
            if (result != null)
            {
                // Visible templates are saved as a JSON array of their ids.
                SettingBLL.CreateInstance().SaveSetting(SettingKeys.OldNationalTempsShowHide, JsonConvert.SerializeObject(result.Select(o => o.Id).ToArray()));
                InitTemplateItems();
            }
        }

        public void InitTemplateItems()
        {
            var setting = SettingBLL.CreateInstance().GetSetting(SettingKeys.OldNationalTempsShowHide);
            string[] readDatas = null;
            int[] readDatasi = null;
            if (!string.IsNullOrWhiteSpace(setting))
            {
                try
                {
                    // Current settings store int ids. If int parsing fails, the value is read as
                    // an array of template names. If that also fails, the exception escapes.
                    readDatasi = JsonConvert.DeserializeObject<int[]>(setting);
                }
                catch
                {
                    readDatas = JsonConvert.DeserializeObject<string[]>(setting);
                }
            }
            // Name-based data is checked first and filters by Name. Id-based data filters by Id.
            if (readDatas.IsEmptyAndGreaterThanZero())
            {
                _viewModel.productBasis.OldNationalTempsData = new ObservableCollection<GtaTemplateInfo>(_viewModel.productBasis.OldNationalTemps.Where(m => CollectionExt.Contains(readDatas, p => p == m.Name)).ToArray());
                return;
            }
            if (readDatasi.IsEmptyAndGreaterThanZero())
            {
                _viewModel.productBasis.OldNationalTempsData = new ObservableCollection<GtaTemplateInfo>(_viewModel.productBasis.OldNationalTemps.Where(m => CollectionExt.Contains(readDatasi, p => p == m.Id)).ToArray());
                return;
            }
            // If nothing is saved, or the saved list is empty, all old templates are shown.
            _viewModel.productBasis.OldNationalTempsData = new ObservableCollection<GtaTemplateInfo>(_viewModel.productBasis.OldNationalTemps);
        }
        #endregion

    }
}
