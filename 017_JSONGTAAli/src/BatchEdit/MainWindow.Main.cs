/*
 * Collects batch-edit action items for a set of products: the user picks a model and one of its
 * processors, fills in the processor's argument, and adds the result to the view model's
 * ActionItems. Confirming closes the dialog with DialogResult true and exposes those items. When
 * the selected model or processor changes, the new-description block list is rebound to the
 * current EditorDetailProcessor's argument, and DisplayDatas holds a snapshot of it for display.
 * Editing an existing item loads its model, processor index and argument back into the editors and
 * locks model and processor selection until EndEidt. Template and detail data load on a background
 * task once the window is shown.
 */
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
        /// <summary>
        /// Also the DataContext; it holds the models, the current selection, the products and the
        /// action items.
        /// </summary>
        private readonly BatchEditViewModel _viewModel;
        /// <summary>
        /// This is the block collection inside the current EditorDetailProcessor argument, or null
        /// when the selected processor is not one. BindDetailDatas keeps the CollectionChanged
        /// handler attached to exactly this instance.
        /// </summary>
        private ObservableCollection<ProductDetailNew> _datasNew;
        private string search;
        /// <summary>
        /// Holds the item loaded into the editors by EditItem_Executed. It is null in add mode, and
        /// EndEidt clears it.
        /// </summary>
        private ActionItem _currentEditActionItem;

        public MainWindow(OnlineShop currentShop, AliProductItem[] products, Func<string> selectOnlineImage, string selectOperation = null)
        {
            this.CurrentShop = currentShop;
            // DataContext is set before InitializeComponent, so the XAML bindings start against
            // the view model.
            this.DataContext = this._viewModel = new BatchEditViewModel(currentShop, products, selectOnlineImage);
            // Starts as the same collection instance as the view model's list.
            this.ActionItems = _viewModel.ActionItems;
            InitializeComponent();
            this.Title = string.Format(lang.WindowTitleFormat, products.Length);
            _viewModel.ModelsGroupList.Filter = Filter;
            // Falls back to the first model when selectOperation is null or empty or FindModel
            // returns null; with no models at all, SelectedModel stays null.
            _viewModel.SelectedModel = (string.IsNullOrEmpty(selectOperation) ? null : _viewModel.FindModel(selectOperation))
                ?? _viewModel.Models.FirstOrDefault();
            // The handler is subscribed after the initial selection, so the explicit
            // BindDetailDatas call below covers the first model.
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
            // The second delegate clears IsWaiting whether or not the work failed, and shows the
            // error message if there was one.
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

        /// <summary>
        /// It is a dependency property so the XAML block list refreshes whenever a new list
        /// instance is assigned; the default is null.
        /// </summary>
        public static readonly DependencyProperty DisplayDatasProperty = DependencyProperty.Register("DisplayDatas", typeof(List<ProductDetailNew>), typeof(MainWindow), new PropertyMetadata(null));

        /// <summary>
        /// 正在编辑的描述模块（显示用的副本）
        /// </summary>
        public List<ProductDetailNew> DisplayDatas
        {
            get { return (List<ProductDetailNew>)GetValue(DisplayDatasProperty); }
            set { SetValue(DisplayDatasProperty, value); }
        }

        /// <summary>
        /// This is null unless the selected model's selected processor is an EditorDetailProcessor.
        /// </summary>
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
            // Defaults to WebDetail when no detail processor is selected.
            get { return CurrentDetailInfo?.DetailType ?? DetailType.WebDetail; }
        }

        /// <summary>
        /// 描述的模块列表跟随所选“新版描述”处理方式的参数
        /// </summary>
        private void BindDetailDatas()
        {
            // Detaches from the previous collection first, so a collection that is no longer
            // current cannot keep overwriting DisplayDatas.
            if (_datasNew != null)
                _datasNew.CollectionChanged -= DatasNew_CollectionChanged;
            var info = CurrentDetailInfo;
            // An argument with null Datas gets an empty collection, so the block editors always
            // have a list to write into.
            if (info != null && info.Datas == null)
                info.Datas = new ObservableCollection<ProductDetailNew>();
            _datasNew = info?.Datas;
            if (_datasNew != null)
                _datasNew.CollectionChanged += DatasNew_CollectionChanged;
            // A new List copy is made each time, so assigning it changes the property value and
            // refreshes the view; it is null when no detail processor is selected. SetCurrentValue
            // leaves any binding on the property in place.
            SetCurrentValue(DisplayDatasProperty, _datasNew?.ToList());
        }

        private void DatasNew_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any change to the argument's collection replaces DisplayDatas with a fresh snapshot.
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

        // the detail blocks are edited as the mobile detail template window edits its own
        // (AddMobilePhoneBasisData's block editors), over this window's list

        public void AddText(ProductDetailNew detailNew = null)
        {
            AddMobilePhoneBasisData.AddText(this, _datasNew, detailNew);
        }

        private void AddImage_Click(object sender, RoutedEventArgs e)
        {
            AddImage();
        }

        public void AddImage(ProductDetailNew detailNew = null)
        {
            // viewImage_SelectImage is passed as the handler that fills the image picker's
            // selection.
            AddMobilePhoneBasisData.AddImage(this, _datasNew, detailNew, viewImage_SelectImage);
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
            AddMobilePhoneBasisData.AddMedia(this, _datasNew, detailNew);
        }

        private void AddHtml_Click(object sender, RoutedEventArgs e)
        {
            AddHtml();
        }

        public void AddHtml(ProductDetailNew detailNew = null)
        {
            AddMobilePhoneBasisData.AddHtml(this, _datasNew, detailNew);
        }

        private void AddDynamic_Click(object sender, RoutedEventArgs e)
        {
            AddMobilePhoneBasisData.AddDynamic(this, _datasNew);
        }

        /// <summary>
        /// 动态模块在网页上编辑
        /// </summary>
        public void EditDynamic(ProductDetailNew productDetailNew)
        {
            AddMobilePhoneBasisData.EditDynamic(productDetailNew);
        }

        private void viewImage_SelectImage(object sender, SelectImageUriEventArgs e)
        {
            IEnumerable<Uri> images;
            // The out call assigns images on either branch; Cancel is set when the local or online
            // picker returns false.
            if (e.Type == JSON.GTA.ControlLibrary.SelectImageType.Local)
                e.Cancel = !SelectImageHelper.SelectLocalImages(out images, true, true, true);
            else
                e.Cancel = !SelectImageHelper.SelectOnlineImages(out images, true);
            e.Images = images;
        }

        #endregion

        #region 修改项

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            ActionItem item;
            // With isReset true, errors are shown to the user and the editor argument is reset
            // after a successful add.
            if (TryCreateActionItem(out item, true))
                _viewModel.AddActionItem(item);
        }

        /// <summary>
        /// 用所选处理方式的参数创建修改项；参数有错时给出提示。isReset 时创建后把参数恢复为默认值
        /// </summary>
        private bool TryCreateActionItem(out ActionItem item, bool isReset)
        {
            item = null;
            // Returns false with item null when no model is selected or the processor's argument
            // has an error.
            if (_viewModel.SelectedModel == null)
                return false;
            IProcessor processor = _viewModel.SelectedModel.GetSelectedProcessor();
            if (processor.HasError)
            {
                // The error message is shown only when isReset is true, so EditItem_Executed can
                // probe the editor silently.
                if (isReset)
                    MessageBoxHelper.ShowMessage(processor.Error);
                return false;
            }
            item = new ActionItem(_viewModel.SelectedModel);
            if (isReset)
            {
                // ResetArgument runs only after the ActionItem has been constructed from the
                // model; the rebind then shows the argument as it is after the reset.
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
                // When SaveActionItem returns false, the user is asked whether to add the item as
                // a new one instead. Edit mode ends either way.
                if (!_viewModel.SaveActionItem(_currentEditActionItem, item) && MessageBoxHelper.ConfirmYesNo(lang.ConfirmNotFindIsAddActionItemMessage))
                    _viewModel.AddActionItem(item);
                EndEidt();
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            EndEidt();
            // Discards unsaved edits by resetting the argument, then rebinds so the block list
            // follows the reset.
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
            // Models, Processors, Add, Save and Cancel are named XAML elements; this puts the
            // window back into add mode.
            this.Models.IsEnabled = this.Processors.IsEnabled = true;
            this.Add.Visibility = Visibility.Visible;
            this.Save.Visibility = this.Cancel.Visibility = Visibility.Collapsed;
        }

        private void EditItem_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var item = e.Parameter as ActionItem;
            if (item == null)
                return;
            // Switching directly from one edited item to another only drops the old item's editing
            // flag; its unsaved changes are not saved.
            if (_currentEditActionItem != null)
            {
                _currentEditActionItem.IsEditing = false;
            }
            else
            {
                ActionItem current;
                // In add mode, a valid, non-empty argument still sitting in the editor is offered
                // as a new item before it is overwritten. For example, if a user typed a value but
                // never clicked Add, then clicked edit on an item, they are asked whether to add
                // it first.
                if (TryCreateActionItem(out current, false) && current.DisplayArgumnet != string.Empty
                    && MessageBoxHelper.ConfirmYesNo(lang.ConfirmIsAddActionItemMessage))
                {
                    _viewModel.AddActionItem(current);
                }
            }
            _currentEditActionItem = item;
            item.IsEditing = true;
            // The order matters: select the model, then set its processor index, then load the
            // item's argument into that processor, then rebind the block list to that argument.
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
            // Deleting the item being edited also leaves edit mode.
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
                // ActionItems is re-pointed at the view model's collection before closing, so the
                // caller reads the final list.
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
