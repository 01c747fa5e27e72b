/*
 * Exports and imports regional price quotes of the product being edited as tab-separated clipboard
 * text, and handles the editing page's other dialogs: template picking, video IDs, batch price
 * changes, translation and detail-page template blocks. Copy writes one column per country and,
 * when the product has SKUs, one row per SKU keyed by its attribute-value IDs. StickyTemplateExcel
 * reads that same layout back, matching rows by those IDs and columns by each country's Chinese
 * name. Most handlers read or change the product held in _viewModel.Value. The paste handler runs
 * the parse through ThreadProxy, with CallbackMethod taking the completion.
 */
using GTA.AliTranslate.SdkModel;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.Ali.Views;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.ControlLibrary.MarketingModuleNew;
using JSON.GTA.DetailsTemplate;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using TemplateType = JSON.GTA.DetailsTemplate.TemplateType;
using JSON.Trackers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using VideoInfo = JSON.GTA.Ali.Entity.VideoInfo;

namespace JSON.GTA.Ali.Controls
{
    public partial class Product : IDisposable
    {
        /// <summary>
        /// 绑定复制功能
        /// </summary>
        /// <param name="NationalQuoteConfiguration"></param>
        /// <param name="SkuPriceList"></param>
        /// <returns></returns>
        public string Copy(NationalQuoteConfiguration NationalQuoteConfiguration, ReadOnlyCollection<AliProductSkuPrice> SkuPriceList)//
        {
            #region 区域调价数据导出

            // Export happens only when this check on NewNationalQuotes1 passes; otherwise the
            // method throws instead of returning an empty string.
            if (NationalQuoteConfiguration.NewNationalQuotes1.IsEmptyAndGreaterThanZero())
            {
                //先将列表数据排序
                var NationalQuotes = NationalQuoteConfiguration.NewNationalQuotes1;
                // Any SortDirection other than these two exact strings keeps the collection's own
                // order.
                if (NationalQuoteConfiguration.SortDirection == "Ascending")
                {
                    NationalQuotes = new ObservableCollection<NewNationalQuoteConfigurationItem>(NationalQuoteConfiguration.NewNationalQuotes1.OrderBy(x => x.CountryCode));
                }
                else if (NationalQuoteConfiguration.SortDirection == "Descending")
                {
                    NationalQuotes = new ObservableCollection<NewNationalQuoteConfigurationItem>(NationalQuoteConfiguration.NewNationalQuotes1.OrderByDescending(x => x.CountryCode));

                }
                StringBuilder sb = new StringBuilder();
                // Country columns follow the first appearance of each code in the sorted list, so
                // quotes for US, FR, US give the columns US, FR. The header and every row use this
                // order.
                string[] country = NationalQuotes.Select(o => o.CountryCode).Distinct().ToArray();

                if (SkuPriceList.IsEmptyAndGreaterThanZero())
                {
                    // StickyTemplateExcel looks for this exact header text to decide whether the
                    // pasted text has an ID column.
                    sb.Append("规格属性ID（有规格属性则必填）\t");
                    sb.Append("规格名字");
                    foreach (string item in country)
                    {
                        // Headings are the Chinese country names, and the paste side finds each
                        // country's column by the same name.
                        sb.Append("\t" + CountryCodeBll.EnsureInstance()[item].CnName);
                    }
                    foreach (var item in SkuPriceList)
                    {
                        List<string> skuPropertyValues = new List<string>();
                        List<string> SkuPropertyIds = new List<string>();
                        List<string> attrs = new List<string>();//skuproperty的id和名称 attr
                        // Each property is kept in three forms. For AttrId 14 and AttrValueId 29,
                        // the cell text is "14：29\r\n" with a full-width colon, the match key is
                        // "14:29", and the display name has quotes, tabs and line breaks removed
                        // so it cannot end the quoted cell or the row.
                        foreach (AliProductSkuProperty skuPropertyValue in item.SkuPropertyList)
                        {
                            skuPropertyValues.Add(string.Format("{0}：{1}\r\n", skuPropertyValue.AttrId, skuPropertyValue.AttrValueId));
                            SkuPropertyIds.Add(string.Format("{0}:{1}", skuPropertyValue.AttrId, skuPropertyValue.AttrValueId));
                            attrs.Add(string.Format("{0}：{1}", skuPropertyValue.Attr, skuPropertyValue.AttrValue.ToString().Replace("\"", "").Replace("\t", "").Replace("\n", "").Replace("\r", "")));

                        }
                        // 判断该属性是否存在于调价数据中，如果不存在于调价数据中，则不导出该sku的数据

                        bool isExists = false;//标志位判断 调价模板中是否包含该属性 
                        // A SKU is exported only if some quote item's SkuPropertys contains every
                        // one of its match keys. A SKU with no properties has no keys, so the
                        // first quote item already counts as a match.
                        foreach (var item2 in NationalQuotes)
                        {
                            bool isinfor = false;
                            foreach (var str in SkuPropertyIds)
                            {
                                if (!item2.SkuPropertys.Contains(str))
                                {
                                    isinfor = true;
                                }
                            }

                            if (!isinfor)
                            {
                                isExists = true;
                                break;
                            }

                        }
                        if (isExists == false) continue;//如果包含该属性，则继续往下执行
                        sb.Append("\r\n");
                        // The values already end in "\r\n", so joining with "\n" gives cell text
                        // such as "14：29\r\n\n200：5\r\n". The quotes keep these embedded breaks
                        // inside one cell.
                        sb.Append("\"" + string.Join("\n", skuPropertyValues) + "\"");
                        sb.Append("\t");
                        sb.Append("\"" + string.Join("\n", attrs) + "\""); //编辑且有规格模式，导出的价格中包含规格属性的ID
                        // For each country, the first quote item whose SkuPropertyIds lines hold
                        // all the SKU's keys gives the price. If none matches, no cell is written
                        // for that country.
                        foreach (string item1 in country)
                        {
                            foreach (NewNationalQuoteConfigurationItem item2 in NationalQuotes.Where(o => o.CountryCode.Equals(item1)))
                            {
                                bool isinfor = false;
                                foreach (string str in SkuPropertyIds)
                                {
                                    if (!item2.SkuPropertyIds.SplitExt("\r\n").Contains(str))
                                    {
                                        isinfor = true;
                                    }
                                }
                                if (isinfor) continue;
                                sb.Append("\t" + item2.QuotePrice);
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // Without SKUs the output is two lines: the country names, then the prices.
                    // The price line walks every quote item in sorted order, not one per distinct
                    // country.
                    foreach (string item in country)
                    {
                        sb.Append(CountryCodeBll.EnsureInstance()[item].CnName + "\t");
                    }
                    sb.Append("\r\n");
                    foreach (var item in NationalQuotes)
                    {
                        sb.Append(item.QuotePrice + "\t");
                    }
                }
                return sb.ToString();
            }
            else
            {
                // Reached when the check on NewNationalQuotes1 above fails.
                throw new Exception("导出数据为空!");
            }


            #endregion
        }
        /// <summary>
        /// 粘贴
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StickyTemplateExcel_Click(object sender, RoutedEventArgs e)//
        {
            #region 区域调价数据导入--粘贴
            // The dialog collects the pasted text. On confirmation the progress flag is set and
            // the parse runs through ThreadProxy with the text and the current product, and
            // CallbackMethod receives the completion.
            var viewByClipboard = new StickyShowDialog();
            if (viewByClipboard.ShowDialog() == true)
            {
                _viewModel.IsShowProgress = true;
                ThreadProxy.Execute<string, AliProduct>(StickyTemplateExcel, viewByClipboard.TextContent, _viewModel.Value, CallbackMethod, null);
            }
            #endregion
        }
        /// <summary>
        /// 区域调价数据导入--粘贴
        /// </summary>
        /// <param name="TextContent"></param>
        /// <param name="Value"></param>
        public void StickyTemplateExcel(string TextContent, AliProduct Value)//
        {

            // head holds the cells of the first line; body holds one list of cells for each later
            // line.
            List<string> head = new List<string>();
            List<List<string>> body = new List<List<string>>();
            try
            {
                var text = TextContent;
                // Copy ends each ID value with "\r\n", including the last one before the closing
                // quote and tab. These two replacements turn those breaks into "\n", so splitting
                // on "\r\n" below does not cut a quoted ID cell across rows.
                if (text.Contains("\r\n\"\t"))
                {
                    text = text.Replace("\r\n\"\t", "\n\"\t");
                }
                if (text.Contains("\r\n\n"))
                {
                    text = text.Replace("\r\n\n", "\n\n");
                }
                // Empty lines are dropped, so the first non-empty line is always taken as the
                // header.
                var data = text.Trim().SplitExt("\r\n").Where(o => !string.IsNullOrEmpty(o)).ToArray();

                for (int i = 0; i < data.Length; i++)
                {
                    if (i == 0)
                    {
                        // Each line is trimmed before it is split on tabs, so cell positions count
                        // from the first non-blank character.
                        foreach (string item in data[i].Trim().Split('\t'))
                        {
                            head.Add(item);
                        }
                    }
                    else
                    {
                        List<string> tem = new List<string>();
                        foreach (string item in data[i].Trim().Split('\t'))
                        {
                            tem.Add(item);
                        }
                        body.Add(tem);
                    }
                }
                #region 获取粘贴的路径发布  
                ObservableCollection<NewNationalQuoteConfigurationItem> nationalQuote = null;
                // The target list follows SelectNationalQuoteType (Old or New), while Copy reads
                // NewNationalQuotes1.
                if (Value.SelectNationalQuoteType == NationalQuoteType.Old)
                {
                    nationalQuote = Value.NationalQuoteConfiguration.OldNationalQuotes;
                }
                else
                {
                    nationalQuote = Value.NationalQuoteConfiguration.NewNationalQuotes;
                }

                //判断是否包含属性ID,如果编辑页面规格属性有数据，并且粘贴板中找不到"规格属性ID",则弹出提示：规格属性id为空，导入粘贴板数据失败
                if (!head.Contains("规格属性ID（有规格属性则必填）") && (Value.SkuPriceList.IsEmptyAndGreaterThanZero()))
                {
                    MessageBoxHelper.ShowMessage("规格属性ID为空,导入失败");
                    return;
                }

                #region 获取粘贴的路径发布

                if (Value.SkuPriceList.IsEmptyAndGreaterThanZero())//如果有规格属性
                {


                    // For each quote item, the rows are scanned in order. A row matches when every
                    // line of its ID cell, with quotes removed and full-width colons turned into
                    // ASCII ones, appears among the item's SkuPropertyIds lines. Rows with a blank
                    // ID cell never match.
                    foreach (var item in nationalQuote)
                    {
                        #region 循环数据
                        foreach (var items in body)
                        {

                            bool going = false;
                            if (!string.IsNullOrWhiteSpace(items[0]))
                            {
                                foreach (var iddata in items[0].Replace("\"", "").Split('\n'))
                                {
                                    if (!item.SkuPropertyIds.SplitExt("\r\n").Contains(iddata.Replace("：", ":")))
                                    {
                                        going = true;
                                    }
                                }
                            }
                            else
                            {
                                going = true;
                            }
                            if (going) continue;





                            #region 调价数据
                            //body[n] 因为第一个是规格属性ID
                            var level = (head.IndexOf(o => CountryCodeBll.EnsureInstance()[item.CountryCode].CnName == o));
                            // Column 0 is the ID column, so only an index above zero is accepted.
                            // A country missing from the header gives no positive index, and the
                            // row is passed over. In Copy's layout, index 1 is the name column and
                            // prices start at 2.
                            if (level > 0)
                            {
                                // A row too short to reach the country's column clears the price.
                                // For example, a row of 3 cells with the country at index 3 sets
                                // null. Either way only the first matching row is used.
                                if (items.Count >= level + 1)
                                {
                                    string price = items[level];
                                    item.QuotePrice = price?.Trim();
                                    break;
                                }
                                else
                                {
                                    item.QuotePrice = null;
                                    break;
                                }

                            } 
                            #endregion

                        }
                        #endregion
                    }
                }
                else
                {

                    // Without SKUs exactly one data row is required, which matches the two-line
                    // output of Copy.
                    if(body.Count()==1)
                    foreach (var item in nationalQuote)
                    {


                        #region 获取价格

                            // A country not found in the header gives -1. Count is never below 0,
                            // so the indexer is then called with -1, throws, and the catch below
                            // reports the import as failed.
                            var level = (head.IndexOf(o => CountryCodeBll.EnsureInstance()[item.CountryCode].CnName == o));

                            if (body[0].Count() >= level + 1)
                            {
                                string price = body[0][level];
                                item.QuotePrice = price?.Trim();
                            }
                            else
                            {
                                item.QuotePrice = null;
                            }

                       
                        #endregion
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage("导入失败，导入的数据与当前区域调价列表格式不一致！");
                        return;
                    }



                }
                #endregion
                // Shown only after every quote item has been processed.
                MessageBoxHelper.ShowMessage("导入成功!");
                #endregion

            }
            catch (Exception ex)
            {
                // Any exception during parsing or assignment ends here with its message. Prices
                // already assigned before the exception stay as they are.
                MessageBoxHelper.ShowMessage("导入失败", $"异常:{ex.Message}");
            }
        }
        #region 速卖通模板

        #region 物流模板      
        /// <summary>
        /// 选择模版后自动应用模版
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UseTemplate_Click(object sender, ExecutedRoutedEventArgs e)
        {

            #region 01 引用/应用模版数据
            // The usage is recorded before the confirmation, so it is recorded even when the user
            // declines. The command parameter is the template name given to InputProductBasisData.
            FunctionRecord.Current.Record(GtaFunctions.InputTemplateName);
            string content = e.Parameter as string;
            if (MessageBoxHelper.ConfirmYesNo($"确认引用{content}模版！"))
            {
                _viewModel.InputProductBasisData(_viewModel.Value, content);
            }
            #endregion
        }

        /// <summary>
        /// Clearing the selection lets choosing the same name again still count as a selection
        /// change.
        /// </summary>
        private void TemplateName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (sender as ComboBox).SelectedIndex = -1;
        }
        #endregion

        #endregion

        #region 操作函数
        /// <summary>
        /// 上传视频
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VideoIDUpload_Click(object sender, RoutedEventArgs e)
        {
            // The dialog starts from the current video entries.
            var view = new VideoID(_viewModel.Value.VideoInfos);
          
            if (view.ShowDialog() == true)
            {
                // On confirmation, the first existing entry gets the new ID and poster URL. With
                // no entries, a single-entry array replaces the list. VideoUrl is cleared in both
                // cases.
                if (_viewModel.Value.VideoInfos.IsEmptyAndGreaterThanZero())
                {
                    _viewModel.Value.VideoInfos.FirstOrDefault().MediaId = view.ID;
                    _viewModel.Value.VideoInfos.FirstOrDefault().PosterUrl = view.Url;
                }
                else
                {
                    _viewModel.Value.VideoInfos = new VideoInfo[1]
                    {
                    new VideoInfo(){MediaId=view.ID,PosterUrl=view.Url }
                    };
                }
                _viewModel.Value.VideoUrl = "";
            }
        }

        /// <summary>
        ///复制视频ID
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CopyId_Click(object sender, RoutedEventArgs e)
        {
            // Reads entry 0, so at least one video entry must exist before this runs.
            ClipboardUtility.SetText(_viewModel.Value.VideoInfos[0].MediaId);
            MessageBoxHelper.ShowMessage("复制成功");
        }
        /// <summary>
        /// 复制视频ID路径
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CopyUrl_Click(object sender, RoutedEventArgs e)
        {
            // Like the ID copy, this assumes VideoInfos has a first entry.
            ClipboardUtility.SetText(_viewModel.Value.VideoInfos[0].PosterUrl);
            MessageBoxHelper.ShowMessage("复制成功");
        }
        /// <summary>
        /// 调整区域价格
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NewBatchEditPrice_Click(object sender, RoutedEventArgs e)//
        {
            #region 批量调价工具

            // Nothing happens when there is no product or no regional quote configuration.
            if (_viewModel.Value != null)
            {
                if (_viewModel.Value.NationalQuoteConfiguration != null)//如果没有区域价格模板数据，则不进行操作
                {

                    if (_viewModel.Value.SelectNationalQuoteType == NationalQuoteType.New)
                    {
                        #region 批量调价工具


                        if (_viewModel.Value.NationalQuoteConfiguration.NewNationalQuotes != null)
                        {
                            // The dialog receives the selected items as a filtered sequence.
                            if (_viewModel.Value.NationalQuoteConfiguration.NewNationalQuotes.Where(x => x.IsSelected).Count() > 0)
                            {
                                BatchEditChangePrice view = new BatchEditChangePrice(_viewModel.Value.NationalQuoteConfiguration.NewNationalQuotes.Where(x => x.IsSelected));
                                if (view.ShowDialog() == true)
                                {
                                    MessageBoxHelper.ShowMessage("调价成功");
                                }
                            }
                        }

                        // This runs after the dialog branch, so the prompt appears only when no
                        // item is selected.
                        if (_viewModel.Value.NationalQuoteConfiguration.NewNationalQuotes.Where(x => x.IsSelected).Count() == 0)
                        {
                            MessageBoxHelper.ShowMessage("请选择调价内容后进行调价");
                            return;
                        }
                        #endregion
                    }
                    else if (_viewModel.Value.SelectNationalQuoteType == NationalQuoteType.Old)
                    {
                        #region 批量调价工具

                        // Mirrors the New branch for OldNationalQuotes, except that no return
                        // follows the prompt.
                        if (_viewModel.Value.NationalQuoteConfiguration.OldNationalQuotes != null)
                        {
                            if (_viewModel.Value.NationalQuoteConfiguration.OldNationalQuotes.Where(x => x.IsSelected).Count() > 0)
                            {
                                BatchEditChangePrice view = new BatchEditChangePrice(_viewModel.Value.NationalQuoteConfiguration.OldNationalQuotes.Where(x => x.IsSelected));
                                if (view.ShowDialog() == true)
                                {
                                    MessageBoxHelper.ShowMessage("调价成功");
                                }
                            }
                        }

                        if (_viewModel.Value.NationalQuoteConfiguration.OldNationalQuotes.Where(x => x.IsSelected).Count() == 0)
                        {
                            MessageBoxHelper.ShowMessage("请选择调价内容后进行调价");
                        }
                        #endregion
                    }

                }

            }
            #endregion
        }
        #endregion
        /// <summary>
        /// On error the message is shown and nothing else happens. On success the result is read as
        /// a ModuleInfo array.
        /// </summary>
        private void QueryCallback(ThreadProxyCallbackResult obj)//
        {
            try
            {
                if (obj.HasError)
                {

                    MessageBoxHelper.ShowDialogMessage(obj.Error.Message);
                    return;
                }
                else
                {
                    // The module titled "高级翻译" is looked up, and its Id opens the ModuleByPay
                    // dialog. FirstOrDefault gives null when no module has that title.
                    var ModuleList = new List<ModuleInfo>(obj.Result as ModuleInfo[]).FirstOrDefault(x => x.Title == "高级翻译");
                    var moduleByPay = new ModuleByPay(ModuleList.Id, false);
                    moduleByPay.ShowDialog();
                }
            }
            catch (Exception)
            {
                throw;
            }

        }

        #region 速卖通阿里多语言↓
        /// <summary>
        /// 显示按钮所在面板中的第二个控件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _ss_Click(object sender, RoutedEventArgs e)//
        {

            ((e.Source as Button).Parent as StackPanel).Children[1].Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Turns the double-click into a left-button event and passes it to SelectPreviewMouseDown.
        /// </summary>
        private void Show_MouseDoubleClick(object sender, MouseEventArgs e)//
        {
            (sender as PopupContentControl).SelectPreviewMouseDown(new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Left, e.StylusDevice));
        }

        private void PopupContentControl_MouseLeave(object sender, MouseEventArgs e)//
        {
            // Searches the control's visual tree for popups and closes the first one found.
            var control = sender as PopupContentControl;
            var controls = GetChildObjects<Popup>(control, "");
            if (controls.IsEmptyAndGreaterThanZero())
            {
                controls.FirstOrDefault().IsOpen = false;
            }
        }
        /// <summary>
        /// 极简代码找子类DependencyObject
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="obj">xaml控件的引用名称</param>
        /// <param name="name">搜索子类的名称不输入,返回该类型的所有子类集合,输入名称返回符合条件的控件集合</param>
        /// <returns></returns>
        public List<T> GetChildObjects<T>(DependencyObject obj, string name) where T : FrameworkElement//
        {
            // Walks the visual tree depth first, adding each matching child before that child's
            // own descendants.
            DependencyObject child = null;

            List<T> childList = new List<T>();

            for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                child = VisualTreeHelper.GetChild(obj, i);
                if (child is T)
                {

                    // An empty name accepts every child of type T.
                    if (((T)child).Name == name || string.IsNullOrEmpty(name))
                    {
                        childList.Add((T)child);
                    }
                }
                // The recursion passes an empty name, so the name filter applies only to direct
                // children of obj. Deeper descendants are collected by type alone.
                childList.AddRange(GetChildObjects<T>(child, ""));
            }
            return childList;
        }


        /// <summary>
        /// 从编辑里面选择要翻译的文本进行翻译
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TranslateAll_Click(object sender, RoutedEventArgs e)//
        {

            // The hyperlink's Tag holds the target language passed to TranslateAll.
            string language = ((sender as Hyperlink).Tag).ToString();

            this._viewModel.TranslateAll(language);
            // AppContext.ReadData runs after the translation and before CharactersRemaining is
            // read, so the shop view shows the count after this translation.
            AppContext.ReadData();
            if (_viewModel.ShowTranslateShopViewModel != null)
            {
                _viewModel.ShowTranslateShopViewModel.CharactersRemaining = AppContext.CharactersRemaining;
            }
        }
        #endregion

        #region 标记营销活动 #region MyRegion 批发商品详情
        /// <summary>
        /// 标记营销活动
        /// </summary>
        /// <param name="template"></param>
        /// <returns></returns>
        public Template AddMarketingCampaign(Template template)//
        {
            #region 标记营销活动
            // The marketing dialog is built for the current shop and owned by this control's
            // window.
            var marketing = ProductsManageViewModel.MarketingModuleNewShowDialog(_viewModel.CurrentShop, MarketingModuleBLL.CreateInstances(_viewModel.CurrentShop), true);
            marketing.Owner = Window.GetWindow(this);
            // On confirmation, the dialog's HTML and module name become a marketing-campaign
            // template; any other result returns null.
            if (marketing.ShowDialog().Value)
            {
                return new TemplateMarketingCampaign
                {
                    Contents = marketing.ResultHtml,
                    ModuleName = marketing.ModuleName
                };
            }
            return null;
            #endregion
        }

        /// <summary>
        /// 透露这个接口是批发通和速卖通需要
        /// </summary>
        /// <param name="templateType"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        public Template OnGetTemplate(TemplateType templateType, Template template)//
        {
            // Only marketing-campaign and HTML templates are handled; any other type throws.
            switch (templateType)
            {
                case TemplateType.MarketingCampaign:
                    return AddMarketingCampaign(template);
                case TemplateType.Html:
                    return AddHtml(template);
                default:
                    throw new NotImplementedException();
            }
        }
        /// <summary>
        /// 增加图片
        /// </summary>
        /// <param name="template"></param>
        /// <returns></returns>
        public Template AddImage(Template template)//
        {
            #region 增加图片

            // deatilNew stays null when no template is passed, so the dialog opens empty. An
            // existing TemplateImage seeds it with its images.
            ProductDetailNewForImge deatilNew = null;
            if (template != null)
            {
                var viewByDb = template as TemplateImage;
                // Each item's IsHasMargin is taken from HasTargetUrl, and the same mapping is used
                // when reading results back.
                deatilNew = new ProductDetailNewForImge
                {
                    Images = viewByDb.ImageUrls?.Select(i => new MobileDetailForImageItem
                    {
                        ImgUrl = i.ImgUrl,
                        Height = i.Height,
                        Width = i.Width,
                        TargetUrl = i.TargetUrl,
                        IsHasMargin = i.HasTargetUrl
                    })?.ToArray(),
                    IsHasMargin = viewByDb.IsHasMargin,
                };
            }
            var viewImage = new Views.ProductDetailsNew.DeatilForImage(deatilNew, true);
            // viewImage_SelectImage handles image selection while the dialog is open.
            viewImage.SelectImage += viewImage_SelectImage;
            viewImage.Owner = Window.GetWindow(this);
            if (viewImage.ShowDialog() == true)
            {
                // On confirmation, the dialog's images are copied into a new TemplateImage; a null
                // image list stays null.
                var result = new TemplateImage
                {
                    IsHasMargin = viewImage.IsHasMargin,
                    ImageUrls = viewImage.Images?.Select(i => new TemplateImageItem
                    {
                        ImgUrl = i.ImgUrl,
                        Height = i.Height,
                        Width = i.Width,
                        TargetUrl = i.TargetUrl,
                        IsHasMargin = i.HasTargetUrl
                    })?.ToArray()
                };
                return result;
            }
            // Cancelling the dialog returns null instead of the passed-in template.
            return null;
            #endregion
        }

        #endregion
    }
}
