using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JSON.GTA.Ali.BatchEdit.Model;
using JSON.GTA.Ali.BatchEdit.Processor;
using JSON.GTA.Ali.Controls;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.BatchEdit
{
    /// <summary>
    /// 批量修改窗口：选字段和处理方式、填参数，添加为修改项；确定后由 BatchEditHelper 在后台任务中逐个产品执行
    /// （发布时随后发布）。这里是窗口的主体：构造、修改项的添加/编辑、新版描述的模块编辑。
    /// </summary>
    internal partial class MainWindow : BaseWindow
    {
        private readonly BatchEditViewModel _viewModel;
        private ObservableCollection<ProductDetailNew> _datasNew;
        private string search;
        private ActionItem _currentEditActionItem;

        public MainWindow(OnlineShop currentShop, AliProductItem[] products, Func<string> selectOnlineImage, string selectOperation = null)
        {
            this.CurrentShop = currentShop;
            this.DataContext = this._viewModel = new BatchEditViewModel(currentShop, products, selectOnlineImage);
            this.ActionItems = _viewModel.ActionItems;
            InitializeComponent();
            this.Title = string.Format(lang.WindowTitleFormat, products.Length);
            _viewModel.ModelsGroupList.Filter = Filter;
            _viewModel.SelectedModel = (string.IsNullOrEmpty(selectOperation) ? null : _viewModel.FindModel(selectOperation))
                ?? _viewModel.Models.FirstOrDefault();
            _viewModel.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "SelectedModel")
                    BindDetailDatas();
            };
            BindDetailDatas();
            this.Loaded += MainWindow_Loaded;
        }

        public OnlineShop CurrentShop { get; private set; }

        /// <summary>
        /// 确定后是否发布
        /// </summary>
        public bool IsPublish { get; set; }

        /// <summary>
        /// 发布多语言（否则单语言）
        /// </summary>
        public bool IsMultilin { get; set; }

        /// <summary>
        /// 确定后要执行的修改项
        /// </summary>
        public ObservableCollection<ActionItem> ActionItems { get; private set; }

        public AliProductItem[] GetProducts()
        {
            return _viewModel.Products;
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            _viewModel.IsWaiting = true;
            ThreadProxy.Execute(() =>
            {
                _viewModel.queryTemplate();
                _viewModel.LoadDetails();
            }, result =>
            {
                _viewModel.IsWaiting = false;
                if (result.HasError)
                    MessageBoxHelper.ShowMessage(result.Error.Message);
            });
        }

        #region 新版描述的模块

        public static readonly DependencyProperty DisplayDatasProperty = DependencyProperty.Register("DisplayDatas", typeof(List<ProductDetailNew>), typeof(MainWindow), new PropertyMetadata(null));

        /// <summary>
        /// 正在编辑的描述模块（显示用的副本）
        /// </summary>
        public List<ProductDetailNew> DisplayDatas
        {
            get { return (List<ProductDetailNew>)GetValue(DisplayDatasProperty); }
            set { SetValue(DisplayDatasProperty, value); }
        }

        private EditDetailInfo CurrentDetailInfo
        {
            get
            {
                var processor = _viewModel.SelectedModel?.GetSelectedProcessor() as EditorDetailProcessor;
                return processor?.Argument;
            }
        }

        /// <summary>
        /// 正在编辑的是 PC 端还是手机端描述
        /// </summary>
        public DetailType DetailType
        {
            get { return CurrentDetailInfo?.DetailType ?? DetailType.WebDetail; }
        }

        /// <summary>
        /// 描述的模块列表跟随所选“新版描述”处理方式的参数
        /// </summary>
        private void BindDetailDatas()
        {
            if (_datasNew != null)
                _datasNew.CollectionChanged -= DatasNew_CollectionChanged;
            var info = CurrentDetailInfo;
            if (info != null && info.Datas == null)
                info.Datas = new ObservableCollection<ProductDetailNew>();
            _datasNew = info?.Datas;
            if (_datasNew != null)
                _datasNew.CollectionChanged += DatasNew_CollectionChanged;
            SetCurrentValue(DisplayDatasProperty, _datasNew?.ToList());
        }

        private void DatasNew_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SetCurrentValue(DisplayDatasProperty, _datasNew.ToList());
        }

        private void Processors_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            BindDetailDatas();
        }

        private void AddText_Click(object sender, RoutedEventArgs e)
        {
            AddText();
        }

        public void AddText(ProductDetailNew detailNew = null)
        {
            var text = new Views.ProductDetailsNew.DeatilForText(detailNew) { Owner = Window.GetWindow(this) };
            if (text.ShowDialog() == true)
            {
                if (detailNew == null)
                {
                    if (_datasNew.Count(o => o is ProductDetailNewForText) < 30)
                        _datasNew.Add(text.DeatilText);
                    else
                        MessageBoxHelper.ShowMessage("添加失败", "文字模块最多只能30个", false);
                }
                else
                {
                    var data = _datasNew.FirstOrDefault(o => o == detailNew) as ProductDetailNewForText;
                    data.Content = text.DeatilText.Content;
                    data.ContentTitle = text.DeatilText.ContentTitle;
                }
            }
        }

        private void AddImage_Click(object sender, RoutedEventArgs e)
        {
            AddImage();
        }

        public void AddImage(ProductDetailNew detailNew = null)
        {
            var image = new Views.ProductDetailsNew.DeatilForImage(detailNew, false) { Owner = Window.GetWindow(this) };
            image.SelectImage += viewImage_SelectImage;
            if (image.ShowDialog() == true)
            {
                if (detailNew == null)
                {
                    if (_datasNew.Count(o => o is ProductDetailNewForImge) < 30)
                        _datasNew.Add(new ProductDetailNewForImge { Images = image.Images?.ToArray(), IsHasMargin = image.IsHasMargin });
                    else
                        MessageBoxHelper.ShowMessage("添加失败", "图片模块最多只能30个", false);
                }
                else
                {
                    var data = _datasNew.FirstOrDefault(o => o == detailNew) as ProductDetailNewForImge;
                    data.Images = image.Images?.ToArray();
                    data.IsHasMargin = image.IsHasMargin;
                }
            }
        }

        private void AddTextImage_Click(object sender, RoutedEventArgs e)
        {
            AddTextImage();
        }

        private void AddMedia_Click(object sender, RoutedEventArgs e)
        {
            AddMedia();
        }

        public void AddMedia(ProductDetailNew detailNew = null)
        {
            var media = new Views.ProductDetailsNew.DeatilForMedia(detailNew) { Owner = Window.GetWindow(this) };
            if (media.ShowDialog() == true && detailNew == null)
            {
                if (_datasNew.FirstOrDefault(o => o is ProductDetailNewForMedia) == null)
                    _datasNew.Add(media.Media);
                else
                    MessageBoxHelper.ShowMessage("视频模块只能有一个");
            }
        }

        private void AddHtml_Click(object sender, RoutedEventArgs e)
        {
            AddHtml();
        }

        public void AddHtml(ProductDetailNew detailNew = null)
        {
            var html = new Views.ProductDetailsNew.DeatilForHtml(detailNew) { Owner = Window.GetWindow(this) };
            html.SelectOnlineBankImage += viewImage_SelectImage;
            if (html.ShowDialog() == true)
            {
                if (detailNew == null)
                {
                    if (_datasNew.Count(o => o is ProductDetailNewForHtml) < 15)
                        _datasNew.Add(new ProductDetailNewForHtml { Contents = html.ContentText });
                    else
                        MessageBoxHelper.ShowMessage("添加失败", "富文本模块最多只能15个", false);
                }
                else
                {
                    (_datasNew.FirstOrDefault(o => o == detailNew) as ProductDetailNewForHtml).Contents = html.ContentText;
                }
            }
        }

        private void AddDynamic_Click(object sender, RoutedEventArgs e)
        {
            var ideal = new InsertWedget { Owner = Window.GetWindow(this) };
            if (ideal.ShowDialog() == true)
            {
                foreach (var item in ideal.GetSelectionItems())
                {
                    var dynamics = _datasNew.OfType<ProductDetailNewForDynamic>().ToList();
                    if (item.Type == ModuleType.Custom && dynamics.Count(o => o.MarketingType == ModuleType.Custom) >= 2)
                        MessageBoxHelper.ShowMessage("产品自定义信息模块最多只能添加2个");
                    else if (item.Type == ModuleType.Relation && dynamics.Count(o => o.MarketingType == ModuleType.Relation) >= 1)
                        MessageBoxHelper.ShowMessage("产品关联信息模块最多只能添加1个");
                    else
                        _datasNew.Add(new ProductDetailNewForDynamic { MarketingType = item.Type, ModuleId = item.Id, ModuleName = item.Name });
                }
            }
        }

        /// <summary>
        /// 动态模块在网页上编辑
        /// </summary>
        public void EditDynamic(ProductDetailNew productDetailNew)
        {
            var id = (productDetailNew as ProductDetailNewForDynamic).ModuleId;
            WebUtility.OpenUrl($"http://posting.aliexpress.com/wsproduct/detailmodule/editRelationProductModule.htm?moduleId={id}");
        }

        private void viewImage_SelectImage(object sender, SelectImageUriEventArgs e)
        {
            IEnumerable<Uri> images;
            if (e.Type == JSON.GTA.ControlLibrary.SelectImageType.Local)
                e.Cancel = !SelectImageHelper.SelectLocalImages(out images, true, true, true);
            else
                e.Cancel = !SelectImageHelper.SelectOnlineImages(out images, true);
            e.Images = images;
        }

        private void viewImage_SelectImage(object sender, SelectImageEventArgs e)
        {
            string[] images;
            if (e.Type == JSON.GTA.Entity.SelectImageType.OnlineBank)
            {
                e.Cancel = !Views.ImageManage.SelectOnlineImages(e.CurrentShop, out images, false);
                e.Images = images;
                return;
            }
            IEnumerable<Uri> uris;
            if (e.Type == JSON.GTA.Entity.SelectImageType.Local)
                e.Cancel = !SelectImageHelper.SelectLocalImages(out uris, true, true, true);
            else
                e.Cancel = !SelectImageHelper.SelectOnlineImages(out uris, true);
            e.Images = uris?.Select(o => o.OriginalString).ToArray();
        }

        #endregion

        #region 修改项

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            ActionItem item;
            if (TryCreateActionItem(out item, true))
                _viewModel.AddActionItem(item);
        }

        /// <summary>
        /// 用所选处理方式的参数创建修改项；参数有错时给出提示。isReset 时创建后把参数恢复为默认值
        /// </summary>
        private bool TryCreateActionItem(out ActionItem item, bool isReset)
        {
            item = null;
            if (_viewModel.SelectedModel == null)
                return false;
            IProcessor processor = _viewModel.SelectedModel.GetSelectedProcessor();
            if (processor.HasError)
            {
                if (isReset)
                    MessageBoxHelper.ShowMessage(processor.Error);
                return false;
            }
            item = new ActionItem(_viewModel.SelectedModel);
            if (isReset)
            {
                processor.ResetArgument();
                BindDetailDatas();
            }
            return true;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            ActionItem item;
            if (TryCreateActionItem(out item, true))
            {
                if (!_viewModel.SaveActionItem(_currentEditActionItem, item) && MessageBoxHelper.ConfirmYesNo(lang.ConfirmNotFindIsAddActionItemMessage))
                    _viewModel.AddActionItem(item);
                EndEidt();
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            EndEidt();
            _viewModel.SelectedModel?.GetSelectedProcessor().ResetArgument();
            BindDetailDatas();
        }

        /// <summary>
        /// 结束修改项的编辑（没有正在编辑的项时不做什么）
        /// </summary>
        private void EndEidt()
        {
            if (_currentEditActionItem != null)
                _currentEditActionItem.IsEditing = false;
            _currentEditActionItem = null;
            this.Models.IsEnabled = this.Processors.IsEnabled = true;
            this.Add.Visibility = Visibility.Visible;
            this.Save.Visibility = this.Cancel.Visibility = Visibility.Collapsed;
        }

        private void EditItem_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var item = e.Parameter as ActionItem;
            if (item == null)
                return;
            if (_currentEditActionItem != null)
            {
                _currentEditActionItem.IsEditing = false;
            }
            else
            {
                ActionItem current;
                if (TryCreateActionItem(out current, false) && current.DisplayArgumnet != string.Empty
                    && MessageBoxHelper.ConfirmYesNo(lang.ConfirmIsAddActionItemMessage))
                {
                    _viewModel.AddActionItem(current);
                }
            }
            _currentEditActionItem = item;
            item.IsEditing = true;
            _viewModel.SelectedModel = item.Model;
            item.Model.SelectedProcessorIndex = item.SelectedProcessorIndex;
            item.Model.GetSelectedProcessor().SetArgument(item.Argument as object);
            BindDetailDatas();
            this.Models.IsEnabled = this.Processors.IsEnabled = false;
            this.Add.Visibility = Visibility.Collapsed;
            this.Save.Visibility = this.Cancel.Visibility = Visibility.Visible;
        }

        private void DeleteItem_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var item = e.Parameter as ActionItem;
            _viewModel.DelateItem(item);
            if (item == _currentEditActionItem)
                EndEidt();
        }

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.ActionItems.Count > 0 && MessageBoxHelper.ConfirmYesNo(lang.ConfirmClearAllActionItem))
            {
                _viewModel.ActionItems.Clear();
                EndEidt();
            }
        }

        /// <summary>
        /// 确定（只保存，不发布）
        /// </summary>
        private void Execute_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.ActionItems.Count > 0)
            {
                this.IsPublish = false;
                this.ActionItems = _viewModel.ActionItems;
                this.DialogResult = true;
            }
            else
            {
                MessageBoxHelper.ShowMessage(lang.NoActionItemsOrNoSelectProductMessage);
            }
        }

        /// <summary>
        /// 分组处理方式的参数：勾选的分组 Id
        /// </summary>
        private void Groups_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var processor = _viewModel.SelectedModel?.GetSelectedProcessor() as GroupBaseProcessor;
            if (processor != null)
                processor.Argument = ((ListBox)sender).SelectedItems.OfType<AliProductGroup>().Select(g => g.Id).ToArray();
        }

        private void Close_Window_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        #endregion
    }
}
