/*
 * Window for building a mobile detail template as an ordered list of blocks: text, image,
 * text-image, media, dynamic module and HTML. Blocks are added and edited through dialogs,
 * reordered by buttons or drag and drop, previewed as one HTML page, and saved under a template
 * name that must be unique. The working list is _datas, while the Datas dependency property holds
 * one DeTailLocale per Locale, and DetailType chooses whether the WebDetail or MobileDetail list
 * of the entry for Locales is read and written. Changes to Datas, Locales or DetailType reload
 * _datas from that entry, and changes to _datas are written back to it, with _isInteriorChanged
 * keeping the two directions from re-triggering each other. DisplayDatas is a copied snapshot of
 * _datas that the view, the counters and the preview read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.Entity;
using JSON.GTA.Ali.Views;
using JSON.GTA.ControlLibrary.Editor.View;
using JSON.GTA.ControlLibrary.Editor;
using JSON.GTA.Ali.Views.ProductDetailsNew;
using JSON.GTA.Utilities;
using JSON.GTA.BLL;
using System.Windows.Input;
using Preveiw = JSON.GTA.ControlLibrary.DetailsTemplate.Preveiw;

namespace JSON.GTA.Ali.Controls
{
    using Entity;
    using Utilities;
    using ViewModels;
    using ControlLibrary;
    /// <summary>
    /// AddMobilePhoneBasisData.xaml 的交互逻辑
    /// </summary>
    public partial class AddMobilePhoneBasisData : BaseWindow
    {

        #region 构造函数和字段
        /// <summary>
        /// Working list of blocks in display order. Any Add, Remove or Move on it raises
        /// CollectionChanged, and _datas_CollectionChanged then writes the whole list back into
        /// Datas.
        /// </summary>
        private readonly ObservableCollection<ProductDetailNew> _datas;
        /// <summary>
        /// Re-entrancy guard. Each sync handler sets it before touching _datas or Datas and clears
        /// it afterwards, so the property-changed and collection-changed callbacks those writes
        /// raise return at once instead of syncing again.
        /// </summary>
        private bool _isInteriorChanged;
        /// <summary>
        /// Settings key under which the preview-mode flag is stored as "1" or "0", so the choice is
        /// kept between openings of the window.
        /// </summary>
        private const string _settingKey = "Ali.Product.MobileDetail";
        private readonly ViewModel _viewModels;
        private ProductViewModel _productViewModel;
        /// <summary>
        /// Template name as it was when an existing template was opened. Save_Click compares
        /// against it to detect a rename and restores it when the new name is rejected.
        /// </summary>
        private string TemplateName;
        /// <summary>
        /// Subscribers of SelectOnlineBankImage. The instance viewImage_SelectImage hands
        /// online-bank image requests to them instead of opening a picker itself.
        /// </summary>
        private EventHandler<SelectImageUriEventArgs> _selectOnlineBankImage;

        /// <summary>
        /// Defaults to false. The change callback relabels the switch button and persists the value
        /// under _settingKey.
        /// </summary>
        public static readonly DependencyProperty IsPreviewModeProperty =
            DependencyProperty.Register("IsPreviewMode", typeof(bool), typeof(AddMobilePhoneBasisData), new PropertyMetadata(false, OnIsPreviewModeChanged));
        /// <summary>
        /// One DeTailLocale per locale. It is always replaced with a new ReadOnlyCollection rather
        /// than changed in place, so that every update raises OnDatasChanged and notifies bindings.
        /// </summary>
        public static readonly DependencyProperty DatasProperty =
            DependencyProperty.Register("Datas", typeof(ReadOnlyCollection<DeTailLocale>), typeof(AddMobilePhoneBasisData), new PropertyMetadata(OnDatasChanged));
        /// <summary>
        /// Plain List copy of _datas, set with SetCurrentValue after each change. Edits made inside
        /// the blocks do not change the collection itself, so re-assigning this copy is what makes
        /// the view read the list again.
        /// </summary>
        public static readonly DependencyProperty DisplayDatasProperty =
            DependencyProperty.Register("DisplayDatas", typeof(IList<ProductDetailNew>), typeof(AddMobilePhoneBasisData), new PropertyMetadata());
        public static readonly DependencyProperty LocalesProperty =
            DependencyProperty.Register("Locales", typeof(Locale), typeof(AddMobilePhoneBasisData), new PropertyMetadata(OnLocalesChanged));
        /// <summary>
        /// The property is registered under the name "Product", which the Product CLR wrapper uses.
        /// </summary>
        public static readonly DependencyProperty ProductTypeProperty =
                            DependencyProperty.Register("Product", typeof(AliProduct), typeof(AddMobilePhoneBasisData), new PropertyMetadata(null));
        /// <summary>
        /// When it changes, the HTML add button is shown or hidden and _datas is reloaded from the
        /// matching list.
        /// </summary>
        public static readonly DependencyProperty DetailTypeProperty =
            DependencyProperty.Register("DetailType", typeof(DetailType), typeof(AddMobilePhoneBasisData), new PropertyMetadata(OnDatasDetailType));
        /// <summary>
        /// True until the constructor receives an existing template. Save_Click uses it to choose
        /// between the new-name and rename duplicate checks.
        /// </summary>
        bool IsNew = true;
        /// <summary>
        /// With a template, its MobileDetail blocks seed _datas and its name is remembered. Without
        /// one, the window starts empty and IsNew stays true.
        /// </summary>
        public AddMobilePhoneBasisData(MobileDetailTemplate info = null)
        {
            // Hyperlink_Click is raised on every visibility change, both when the window is shown
            // and when it is hidden.
            this.IsVisibleChanged += OrderBasicInfo_IsVisibleChanged;
            this.DataContext = this._viewModels = new ViewModel();
            _datas = new ObservableCollection<ProductDetailNew>();
            // The handler is attached before any blocks are added, so the seeding Adds below each
            // run _datas_CollectionChanged and push the template's blocks into Datas.
            _datas.CollectionChanged += _datas_CollectionChanged;
            InitializeComponent();
            if (info != null)
            {
                IsNew = false;
                this.TemplateName = info.TempName;
                this._viewModels.BasisInfo = info;
                info.MobileDetail.ForEach(o =>
                {
                    this._datas.Add(o);
                });
            }
            // The stored flag counts only as "1". A missing or other value starts in simple mode.
            // Setting the property runs OnIsPreviewModeChanged, which labels the button and writes
            // the value back.
            SetCurrentValue(IsPreviewModeProperty, AppUtility.ReadForSetting(_settingKey) == "1");

        }

        private void OrderBasicInfo_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            OnHyperlink_Click();
        }

        /// <summary>
        /// Pushes user edits of _datas (add, remove, move, drop) into the DeTailLocale for the
        /// current Locales, under WebDetail or MobileDetail according to DetailType.
        /// </summary>
        void _datas_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (!_isInteriorChanged)
            {
                _isInteriorChanged = true;
                // Makes sure an entry for Locales exists before the lookups below. It also
                // refreshes DisplayDatas from _datas.
                InitializeData();
                // The list is a fresh copy. The DeTailLocale objects in it are the same instances,
                // but wrapping them in a new ReadOnlyCollection below gives Datas a new value.
                var list = new List<DeTailLocale>(Datas);
                switch (DetailType)
                {
                    case DetailType.WebDetail:
                        list.FirstOrDefault(o => o.LocaleType == Locales).WebDetail = _datas.ToList();
                        break;

                    case DetailType.MobileDetail:
                        list.FirstOrDefault(o => o.LocaleType == Locales).MobileDetail = _datas.ToList();
                        break;
                }

                // OnDatasChanged fires here but returns at once because _isInteriorChanged is
                // still set.
                SetCurrentValue(DatasProperty, new ReadOnlyCollection<DeTailLocale>(list));
                ChangeTheNumber();
                _isInteriorChanged = false;
            }

        }

        /// <summary>
        /// Writes the "(count/limit)" suffix on each add button from DisplayDatas. The limits 30,
        /// 30, 15 and 15 match the checks in AddText, AddImage, AddTextImage and AddHtml. If
        /// DisplayDatas is null, Where throws and the catch leaves the labels as they were.
        /// </summary>
        public void ChangeTheNumber()
        {
            try
            {
                AddTextB.Text = " (" + DisplayDatas.Where(o => o is ProductDetailNewForText).Count().ToString() + "/30)";
                AddImageB.Text = " (" + DisplayDatas.Where(o => o is ProductDetailNewForImge).Count().ToString() + "/30)";
                AddTextImageB.Text = " (" + DisplayDatas.Where(o => o is ProductDetailNewFroTextImage).Count().ToString() + "/15)";
                Html_buttonB.Text = " (" + DisplayDatas.Where(o => o is ProductDetailNewForHtml).Count().ToString() + "/15)";

            }
            catch (Exception)
            {
            }
        }
        public bool IsPreviewMode
        {
            get { return (bool)GetValue(IsPreviewModeProperty); }
            set { SetValue(IsPreviewModeProperty, value); }
        }

        public event EventHandler<SelectImageUriEventArgs> SelectOnlineBankImage
        {
            add { _selectOnlineBankImage += value; }
            remove { _selectOnlineBankImage -= value; }
        }
        #endregion
        #region 方法
        /// <summary>
        /// Routes the static callback to the instance method with the new and old values.
        /// </summary>
        static void OnIsPreviewModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as AddMobilePhoneBasisData).OnIsPreviewModeChanged((bool)e.NewValue, (bool)e.OldValue);
        }

        /// <summary>
        /// The button shows the name of the mode the user can switch to, and the value is saved on
        /// every change.
        /// </summary>
        void OnIsPreviewModeChanged(bool newValue, bool oldValue)
        {
            switchMode.Content = newValue ? "简单模式" : "预览模式";
            AppUtility.SaveForSetting(_settingKey, newValue ? "1" : "0");
        }

        public ReadOnlyCollection<DeTailLocale> Datas
        {
            get { return (ReadOnlyCollection<DeTailLocale>)GetValue(DatasProperty); }
            set { SetValue(DatasProperty, value); }
        }

        /// <summary>
        /// Routes the static callback to the instance method with the new and old collections.
        /// </summary>
        static void OnDatasChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as AddMobilePhoneBasisData).OnDatasChanged(e.NewValue as ReadOnlyCollection<DeTailLocale>, e.OldValue as ReadOnlyCollection<DeTailLocale>);
        }

        public IList<ProductDetailNew> DisplayDatas
        {
            get { return (IList<ProductDetailNew>)GetValue(DisplayDatasProperty); }
            set { SetValue(DisplayDatasProperty, value); }
        }

        public Locale Locales
        {
            get { return (Locale)GetValue(LocalesProperty); }
            set { SetValue(LocalesProperty, value); }
        }

        static void OnLocalesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as AddMobilePhoneBasisData).OnLocalesChanged((Locale)e.NewValue, (Locale)e.OldValue);
        }
        /// <summary>
        /// Returns the block list of the given locale entry for the current DetailType. It returns
        /// null when the entry is null or DetailType is neither WebDetail nor MobileDetail.
        /// </summary>
        public List<ProductDetailNew> IsDetailType(DeTailLocale deTailLocale)
        {
            if (deTailLocale != null)
            {
                switch (DetailType)
                {
                    case DetailType.WebDetail:
                        return deTailLocale.WebDetail;
                    case DetailType.MobileDetail:
                        return deTailLocale.MobileDetail;
                }
            }
            return null;
        }
        /// <summary>
        /// Reloads _datas from the entry of the newly selected locale. InitializeData runs first
        /// and creates that entry if it is missing, so the lookup below finds it.
        /// </summary>
        void OnLocalesChanged(Locale newValue, Locale oldValue)
        {
            if (!_isInteriorChanged)
            {
                _isInteriorChanged = true;
                InitializeData();
                var data = IsDetailType(Datas.FirstOrDefault(o => o.LocaleType == Locales));
                if (data != null)
                {
                    foreach (var item in data)
                    {
                        this._datas.Add(item);
                    }
                }
                // The Adds above did not reach _datas_CollectionChanged because of the guard, so
                // DisplayDatas and the counters are refreshed by hand here.
                SetCurrentValue(DisplayDatasProperty, _datas.ToList());
                ChangeTheNumber();
                _isInteriorChanged = false;
            }
        }

        public AliProduct Product
        {
            get { return (AliProduct)GetValue(ProductTypeProperty); }
            set { SetValue(ProductTypeProperty, value); }
        }
        public DetailType DetailType
        {
            get { return (DetailType)GetValue(DetailTypeProperty); }
            set { SetValue(DetailTypeProperty, value); }
        }
        /// <summary>
        /// The HTML block button is hidden for mobile details and shown for any other DetailType.
        /// Then the instance method reloads the blocks.
        /// </summary>
        static void OnDatasDetailType(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = d as AddMobilePhoneBasisData;
            if ((DetailType)e.NewValue == DetailType.MobileDetail)
            {
                window.Html_buttonB.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                window.Html_buttonB.Visibility = System.Windows.Visibility.Visible;
            }
            (d as AddMobilePhoneBasisData).OnDatasDetailType((DetailType)e.NewValue);
        }

        /// <summary>
        /// Clears _datas and refills it from the list that the new DetailType selects in the
        /// current locale's entry.
        /// </summary>
        void OnDatasDetailType(DetailType newValue)
        {
            if (!_isInteriorChanged)
            {
                _isInteriorChanged = true;
                _datas.Clear();
                InitializeData();
                var data = IsDetailType(Datas.FirstOrDefault(o => o.LocaleType == Locales));
                if (data != null)
                {
                    foreach (var item in data)
                    {
                        this._datas.Add(item);
                    }
                }
                SetCurrentValue(DisplayDatasProperty, _datas.ToList());
                ChangeTheNumber();
                _isInteriorChanged = false;
            }
        }
        /// <summary>
        /// Handles Datas being replaced from outside. When the new collection has items, _datas is
        /// refilled from the current locale's entry for DetailType.
        /// </summary>
        void OnDatasChanged(ReadOnlyCollection<DeTailLocale> newValue, ReadOnlyCollection<DeTailLocale> oldValue)
        {
            if (!_isInteriorChanged)
            {
                _isInteriorChanged = true;
                _datas.Clear();
                // An empty or null collection goes to the else branch. There InitializeData
                // creates a default entry, with Locale.zh when Datas is null, so the editor always
                // has an entry to write into.
                if (newValue.IsEmptyAndGreaterThanZero())
                {
                    var data = IsDetailType(newValue.FirstOrDefault(o => o.LocaleType == Locales));
                    if (data != null)
                    {
                        foreach (var item in data)
                        {
                            this._datas.Add(item);
                        }
                    }
                    SetCurrentValue(DisplayDatasProperty, _datas.ToList());
                }
                else
                {
                    InitializeData();
                }
                ChangeTheNumber();
                _isInteriorChanged = false;
            }
        }
        /// <summary>
        /// Keeps Datas holding an entry for the current Locales. If Datas is null, it is created
        /// with a single zh entry. If no entry matches Locales, a new one is appended through a
        /// fresh ReadOnlyCollection. In every case it then snapshots _datas into DisplayDatas.
        /// </summary>
        public void InitializeData()
        {
            if (Datas == null)
            {
                var list = new List<DeTailLocale>
                {
                    new DeTailLocale
                    {
                        LocaleType = Locale.zh
                    }
                };
                SetCurrentValue(DatasProperty, new ReadOnlyCollection<DeTailLocale>(list));
            }
            else
            {
                var list = Datas?.ToList();
                if (Datas.FirstOrDefault(o => o.LocaleType == Locales) == null)
                {
                    list.Add(new DeTailLocale { LocaleType = Locales });
                    SetCurrentValue(DatasProperty, new ReadOnlyCollection<DeTailLocale>(list));
                }
            }
            SetCurrentValue(DisplayDatasProperty, _datas.ToList());
        }
        /// <summary>
        /// Starts a move drag with the block stored in the grid's Tag. DoDragDrop blocks until the
        /// drop ends, and grid_Drop does the reordering.
        /// </summary>
        private void grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                Grid grid = (Grid)sender;
                if (grid.Tag != null)
                {
                    DragDrop.DoDragDrop(grid, grid.Tag, DragDropEffects.Move);
                }
            }
        }
        /// <summary>
        /// Double-click editing reacts only when the click's original source is a Border whose
        /// DataContext is a block. It opens the same editor as the edit button for that block's
        /// Type.
        /// </summary>
        private void ItemsControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var source = e?.OriginalSource;
            if (source is Border)
            {
                ProductDetailNew detailNew = ((Border)source).DataContext as ProductDetailNew;
                switch (detailNew.Type)
                {
                    case NewMobileDetailType.Image:
                        AddImage(detailNew);
                        break;
                    case NewMobileDetailType.Text:
                        AddText(detailNew);
                        break;
                    case NewMobileDetailType.TextImage:
                        AddTextImage(detailNew);
                        break;
                    case NewMobileDetailType.Media:
                        AddMedia(detailNew);
                        break;
                    case NewMobileDetailType.Dynamic:
                        EditDynamic(detailNew);
                        break;
                    case NewMobileDetailType.Html:
                        AddHtml(detailNew);
                        break;
                }
                // Editors change the existing block's properties, not the collection, so the
                // snapshot is refreshed for the view to show the edit.
                SetCurrentValue(DisplayDatasProperty, _datas.ToList());
            }
        }
        /// <summary>
        /// Moves the clicked block one place up. Index 0, and also -1 for a block that is not in
        /// the list, show a message instead of moving.
        /// </summary>
        private void MoveToUpItem_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.手机模板设计上移一级);
            ProductDetailNew detailNew = ((Button)sender).CommandParameter as ProductDetailNew;
            int index = _datas.IndexOf(detailNew);
            if (index > 0)
            {
                _datas.Move(index, index - 1);
            }
            else
            {
                MessageBoxHelper.ShowMessage("该项已经到最上面，无法再上移");
            }
        }
        /// <summary>
        /// Moves the clicked block one place down. The last index shows a message instead of
        /// moving.
        /// </summary>
        private void MoveToDownItem_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.手机模板设计下移一级);
            ProductDetailNew detailNew = ((Button)sender).CommandParameter as ProductDetailNew;
            int index = _datas.IndexOf(detailNew);
            if (index < _datas.Count - 1)
                _datas.Move(index, index + 1);
            else
            {
                MessageBoxHelper.ShowMessage("该项已经到最下面，无法再下移");
            }

        }
        /// <summary>
        /// Opens the editor that matches the block's Type, then refreshes DisplayDatas in the same
        /// way as the double-click path.
        /// </summary>
        private void EditItem_Click(object sender, RoutedEventArgs e)
        {
            ProductDetailNew detailNew = ((Button)sender).CommandParameter as ProductDetailNew;
            switch (detailNew.Type)
            {
                case NewMobileDetailType.Image:
                    AddImage(detailNew);
                    break;
                case NewMobileDetailType.Text:
                    AddText(detailNew);
                    break;
                case NewMobileDetailType.TextImage:
                    AddTextImage(detailNew);
                    break;
                case NewMobileDetailType.Media:
                    AddMedia(detailNew);
                    break;
                case NewMobileDetailType.Dynamic:
                    EditDynamic(detailNew);
                    break;
                case NewMobileDetailType.Html:
                    AddHtml(detailNew);
                    break;
            }
            SetCurrentValue(DisplayDatasProperty, _datas.ToList());

        }

        /// <summary>
        /// Records the action, asks for confirmation showing the block's ToString, and removes the
        /// block only if confirmed. The removal then syncs through CollectionChanged.
        /// </summary>
        private void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.手机模板设计移除);
            ProductDetailNew detailNew = ((Button)sender).CommandParameter as ProductDetailNew;
            if (MessageBoxHelper.Confirm($"确定移除“{detailNew.ToString()}”项？"))
            {
                _datas.Remove(detailNew);
            }
        }

        /// <summary>
        /// Image source for the image and text-image dialogs. Online-bank requests go to
        /// SelectOnlineBankImage subscribers. The other types open the local or online picker, and
        /// Cancel is set when the picker returns false.
        /// </summary>
        void viewImage_SelectImage(object sender, SelectImageUriEventArgs e)
        {
            if (e.Type == SelectImageType.OnlineBank)
            {
                _selectOnlineBankImage?.Invoke(this, e);
                return;
            }
            IEnumerable<Uri> images;
            if (e.Type == SelectImageType.Local)
                e.Cancel = !SelectImageHelper.SelectLocalImages(out images, true, true, true);
            else
                e.Cancel = !SelectImageHelper.SelectOnlineImages(out images, true);

            e.Images = images;
        }
        /// <summary>
        /// Toggles the mode. The change callback persists it.
        /// </summary>
        private void SwitchMode_Click(object sender, RoutedEventArgs e)
        {
            SetCurrentValue(IsPreviewModeProperty, !IsPreviewMode);
        }
        /// <summary>
        /// Finds the dragged block by trying each block type in turn. Later matches overwrite
        /// earlier ones, so if the data offered several types, the last one checked wins. The
        /// target is the block bound to the grid that received the drop.
        /// </summary>
        private void grid_Drop(object sender, DragEventArgs e)
        {
            ProductDetailNew dragData = null;
            if (e.Data.GetData(typeof(ProductDetailNewForDynamic)) != null)
            {
                dragData = e.Data.GetData(typeof(ProductDetailNewForDynamic)) as ProductDetailNewForDynamic;
            }
            if (e.Data.GetData(typeof(ProductDetailNewForHtml)) != null)
            {
                dragData = e.Data.GetData(typeof(ProductDetailNewForHtml)) as ProductDetailNewForHtml;
            }
            if (e.Data.GetData(typeof(ProductDetailNewForImge)) != null)
            {
                dragData = e.Data.GetData(typeof(ProductDetailNewForImge)) as ProductDetailNewForImge;
            }
            if (e.Data.GetData(typeof(ProductDetailNewForMedia)) != null)
            {
                dragData = e.Data.GetData(typeof(ProductDetailNewForMedia)) as ProductDetailNewForMedia;
            }
            if (e.Data.GetData(typeof(ProductDetailNewForText)) != null)
            {
                dragData = e.Data.GetData(typeof(ProductDetailNewForText)) as ProductDetailNewForText;
            }
            if (e.Data.GetData(typeof(ProductDetailNewFroTextImage)) != null)
            {
                dragData = e.Data.GetData(typeof(ProductDetailNewFroTextImage)) as ProductDetailNewFroTextImage;
            }

            var item = (sender as Grid).DataContext as ProductDetailNew;
            if (dragData != null && item != null)
            {
                this.Drop(dragData, item);
            }
        }
        /// <summary>
        /// Moves dragData to the target's current position. The index is taken before removal, so
        /// for [A,B,C,D], dropping A on C gives [B,C,A,D] (after C), and dropping D on B gives
        /// [A,D,B,C] (before B). Dropping a block on itself does nothing, and the insert happens
        /// only when the removal reports success.
        /// </summary>
        public void Drop(ProductDetailNew dragData, ProductDetailNew targetData)
        {
            if (dragData.Equals(targetData))
                return;
            int targetIndex = this.GetDataItemIndex(targetData);
            if (targetIndex >= 0 && this._datas.RemoveForThread(dragData))
            {
                this._datas.InsertForThread(targetIndex, dragData);
            }
        }
        private int GetDataItemIndex(ProductDetailNew item)
        {
            return this._datas.IndexOfForThread(item);
        }
        /// <summary>
        /// Opens the text editor for a new block.
        /// </summary>
        private void AddText_Click(object sender, RoutedEventArgs e)
        {
            AddText();
        }
        /// <summary>
        /// With null it adds a new text block, otherwise it edits the given one. Both work on this
        /// window's _datas.
        /// </summary>
        public void AddText(ProductDetailNew detailNew = null)
        {
            AddText(this, _datas, detailNew);
        }

        /// <summary>
        /// The block editors below work on any list of detail blocks: this window's and the batch
        /// edit's (BatchEdit.MainWindow) both go through them.
        /// </summary>
        internal static void AddText(DependencyObject owner, ObservableCollection<ProductDetailNew> _datas, ProductDetailNew detailNew)
        {
            // The owner is the window that contains owner, so the dialog is modal to the right
            // window for any caller.
            var text = new Views.ProductDetailsNew.DeatilForText(detailNew) { Owner = Window.GetWindow(owner) };

            if (text.ShowDialog() == true)
            {
                if (detailNew == null)
                {
                    // A new text block is added only while there are fewer than 30. At 30 a
                    // message is shown and the dialog's result is discarded.
                    if (_datas.Where(o => o is ProductDetailNewForText)?.Count() < 30)
                    {
                        _datas.Add(text.DeatilText);
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage("添加失败", "文字模块最多只能30个", false);
                    }
                }
                else
                {
                    // The edit is copied onto the existing instance, not swapped in, so the block
                    // keeps its place and identity in the list.
                    var index = _datas.FirstOrDefault(o => o == detailNew) as ProductDetailNewForText;
                    index.Content = text.DeatilText.Content;
                    index.ContentTitle = text.DeatilText.ContentTitle;
                }

            }
            text = null;

        }
        private void AddImage_Click(object sender, RoutedEventArgs e)
        {
            AddImage();
        }
        /// <summary>
        /// Image editing for this window. It uses the instance image handler, which can pass
        /// online-bank requests to SelectOnlineBankImage.
        /// </summary>
        public void AddImage(ProductDetailNew detailNew = null)
        {
            AddImage(this, _datas, detailNew, viewImage_SelectImage);
        }
        /// <summary>
        /// Same flow as AddText for image blocks. The limit is 30, and the images are copied to an
        /// array together with the margin flag.
        /// </summary>
        internal static void AddImage(DependencyObject owner, ObservableCollection<ProductDetailNew> _datas, ProductDetailNew detailNew, EventHandler<SelectImageUriEventArgs> viewImage_SelectImage)
        {
            var image = new Views.ProductDetailsNew.DeatilForImage(detailNew, false) { Owner = Window.GetWindow(owner) };
            image.SelectImage += viewImage_SelectImage;
            if (image.ShowDialog() == true)
            {
                if (detailNew == null)
                {
                    if (_datas.Where(o => o is ProductDetailNewForImge)?.Count() < 30)
                    {
                        _datas.Add(new ProductDetailNewForImge { Images = image.Images?.ToArray(), IsHasMargin = image.IsHasMargin });
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage("添加失败", "图片模块最多只能30个", false);
                    }
                }
                else
                {
                    var index = (_datas.FirstOrDefault(o => o == detailNew) as ProductDetailNewForImge);
                    index.Images = image.Images?.ToArray();
                    index.IsHasMargin = image.IsHasMargin;
                }
            }
            image = null;
        }
        private void AddDynamic_Click(object sender, RoutedEventArgs e)
        {
            AddDynamic();
        }
        /// <summary>
        /// Dynamic modules are edited in the browser. The page URL is built from the block's
        /// ModuleId and opened with WebUtility.OpenUrl, and the local block is not changed.
        /// </summary>
        public static void EditDynamic(ProductDetailNew productDetailNew)
        {
            var id = (productDetailNew as ProductDetailNewForDynamic).ModuleId;
            WebUtility.OpenUrl($"http://posting.aliexpress.com/wsproduct/detailmodule/editRelationProductModule.htm?moduleId={id}");

        }
        public void AddDynamic()
        {
            AddDynamic(this, _datas);
        }
        /// <summary>
        /// Adds one dynamic block for each module chosen in InsertWedget. When no dynamic block
        /// exists yet, the chosen module is added without any check. Otherwise Custom modules are
        /// capped at 2 and Relation modules at 1, and a module of any other type is not added. The
        /// count is re-read for each module, so with one Custom already present, choosing two more
        /// Custom modules adds the first and rejects the second.
        /// </summary>
        internal static void AddDynamic(DependencyObject owner, ObservableCollection<ProductDetailNew> _datas)
        {
            var ideal = new InsertWedget { Owner = Window.GetWindow(owner) };
            if (ideal.ShowDialog() == true)
            {
                var idnelist = ideal.GetSelectionItems();
                foreach (var item in idnelist)
                {
                    var all = _datas.Where(o => o is ProductDetailNewForDynamic);
                    if (all != null && all.Count() > 0)
                    {
                        if (item.Type == ModuleType.Custom)
                        {
                            if (all.Select(o => o as ProductDetailNewForDynamic).Where(o => o.MarketingType == ModuleType.Custom).Count() < 2)
                            {
                                _datas.Add(new ProductDetailNewForDynamic { MarketingType = item.Type, ModuleId = item.Id, ModuleName = item.Name });
                            }
                            else
                            {
                                MessageBoxHelper.ShowMessage("产品自定义信息模块最多只能添加2个");
                            }
                        }
                        else if (item.Type == ModuleType.Relation)
                        {
                            if (all.Select(o => o as ProductDetailNewForDynamic).Where(o => o.MarketingType == ModuleType.Relation).Count() < 1)
                            {
                                _datas.Add(new ProductDetailNewForDynamic { MarketingType = item.Type, ModuleId = item.Id, ModuleName = item.Name });
                            }
                            else
                            {
                                MessageBoxHelper.ShowMessage("产品关联信息模块最多只能添加1个");
                            }
                        }
                    }
                    else
                    {
                        _datas.Add(new ProductDetailNewForDynamic { MarketingType = item.Type, ModuleId = item.Id, ModuleName = item.Name });
                    }


                }

            }
            ideal = null;
        }

        private void AddMedia_Click(object sender, RoutedEventArgs e)
        {
            AddMedia();
        }
        public void AddMedia(ProductDetailNew detailNew = null)
        {
            AddMedia(this, _datas, detailNew);
        }
        /// <summary>
        /// Allows at most one media block in the list. Only a new block is added here. For an
        /// existing block the dialog is shown, but nothing is copied back afterwards.
        /// </summary>
        internal static void AddMedia(DependencyObject owner, ObservableCollection<ProductDetailNew> _datas, ProductDetailNew detailNew)
        {
            var media = new Views.ProductDetailsNew.DeatilForMedia(detailNew) { Owner = Window.GetWindow(owner) };
            if (media.ShowDialog() == true)
            {
                if (detailNew == null)
                {
                    if (_datas.FirstOrDefault(o => o is ProductDetailNewForMedia) == null)
                    {
                        _datas.Add(media.Media);
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage("视频模块只能有一个");
                    }
                }
            }
            media = null;
        }
        private void AddHtml_Click(object sender, RoutedEventArgs e)
        {
            AddHtml();
        }
        public void AddHtml(ProductDetailNew detailNew = null)
        {
            AddHtml(this, _datas, detailNew);
        }
        /// <summary>
        /// HTML editor. It is hooked to the static viewImage_SelectImage, which picks online-bank
        /// images itself instead of going through SelectOnlineBankImage. A new HTML block is
        /// allowed only while there are fewer than 15.
        /// </summary>
        internal static void AddHtml(DependencyObject owner, ObservableCollection<ProductDetailNew> _datas, ProductDetailNew detailNew)
        {
            var html = new Views.ProductDetailsNew.DeatilForHtml(detailNew) { Owner = Window.GetWindow(owner) };
            html.SelectOnlineBankImage += viewImage_SelectImage;
            if (html.ShowDialog() == true)
            {
                if (detailNew == null)
                {
                    if (_datas.Where(o => o is ProductDetailNewForHtml)?.Count() < 15)
                    {
                        _datas.Add(new ProductDetailNewForHtml { Contents = html.ContentText });
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage("添加失败", "富文本模块最多只能15个", false);
                    }
                }
                else
                {
                    var index = (_datas.FirstOrDefault(o => o == detailNew) as ProductDetailNewForHtml);
                    index.Contents = html.ContentText;
                    // Setting Contents alone raises no CollectionChanged. Adding and then removing
                    // a throwaway block raises two, which makes the collection's owner sync the
                    // list: in this window, Datas, DisplayDatas and the counters.
                    var aaa = new ProductDetailNewForHtml();
                    _datas.Add(aaa);
                    _datas.Remove(aaa);
                }
            }
            html = null;
        }

        /// <summary>
        /// Image source for the HTML dialog, which uses SelectImageEventArgs with string paths.
        /// Online-bank images come from ImageManage for e.CurrentShop. Local and online picks are
        /// turned from Uris into their OriginalString values.
        /// </summary>
        internal static void viewImage_SelectImage(object sender, JSON.GTA.Ali.Entity.SelectImageEventArgs e)
        {
            string[] images;
            if (e.Type == JSON.GTA.Entity.SelectImageType.OnlineBank)
            {
                e.Cancel = !ImageManage.SelectOnlineImages(e.CurrentShop, out images, false);
                e.Images = images;
                return;
            }
            IEnumerable<Uri> images1;
            if (e.Type == JSON.GTA.Entity.SelectImageType.Local)
                e.Cancel = !SelectImageHelper.SelectLocalImages(out images1, true, true, true);
            else
                e.Cancel = !SelectImageHelper.SelectOnlineImages(out images1, true);

            e.Images = images1?.Select(o => o.OriginalString)?.ToArray();
        }
        private void AddTextImage_Click(object sender, RoutedEventArgs e)
        {
            AddTextImage();
        }
        public void AddTextImage(ProductDetailNew detailNew = null)
        {
            AddTextImage(this, _datas, detailNew, viewImage_SelectImage);
        }
        /// <summary>
        /// Same dialog as AddImage with text enabled. It keeps title, content, images and margin,
        /// and the limit is 15.
        /// </summary>
        internal static void AddTextImage(DependencyObject owner, ObservableCollection<ProductDetailNew> _datas, ProductDetailNew detailNew, EventHandler<SelectImageUriEventArgs> viewImage_SelectImage)
        {
            var textImg = new Views.ProductDetailsNew.DeatilForImage(detailNew, true) { Owner = Window.GetWindow(owner) };
            textImg.SelectImage += viewImage_SelectImage;
            if (textImg.ShowDialog() == true)
            {
                if (detailNew == null)
                {
                    if (_datas.Where(o => o is ProductDetailNewFroTextImage)?.Count() < 15)
                    {
                        _datas.Add(new ProductDetailNewFroTextImage
                        {
                            Images = textImg.Images?.ToArray(),
                            Content = textImg.Contents,
                            ContentTitle = textImg.ContentTitle,
                            IsHasMargin = textImg.IsHasMargin
                        });
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage("添加失败", "图文模块最多只能15个", false);
                    }
                }
                else
                {
                    var index = (_datas.FirstOrDefault(o => o == detailNew) as ProductDetailNewFroTextImage);
                    index.Images = textImg.Images?.ToArray();
                    index.Content = textImg.Contents;
                    index.ContentTitle = textImg.ContentTitle;
                    index.IsHasMargin = textImg.IsHasMargin;
                }
            }
            textImg = null;
        }
        /// <summary>
        /// Raised only through OnProgressMessage.
        /// </summary>
        public event EventHandler<ProgressMessageEventArgs> ProgressMessage;
        private void OnProgressMessage(string message)
        {
            if (ProgressMessage != null)
                ProgressMessage(this, new ProgressMessageEventArgs(message));
        }

        /// <summary>
        /// Raised with empty RoutedEventArgs each time the window's visibility changes.
        /// </summary>
        public event EventHandler<RoutedEventArgs> Hyperlink_Click;

        private void OnHyperlink_Click()
        {
            if (Hyperlink_Click != null)
                Hyperlink_Click(this, new RoutedEventArgs());
        }

        public event EventHandler<IsShowProgressBarEventArgs> IsShowProgressBar;
        private void OnIsShowProgressBar(bool isShow)
        {
            if (IsShowProgressBar != null)
                IsShowProgressBar(this, new IsShowProgressBarEventArgs(isShow));
        }
        /// <summary>
        /// Builds one HTML page by appending each block's ConvertHtml in DisplayDatas order, and
        /// shows it in a modal preview. An empty or null list shows a message instead.
        /// </summary>
        private void Preview_Click(object sender, RoutedEventArgs e)
        {
            if (DisplayDatas.IsEmptyAndGreaterThanZero())
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendFormat("<!DOCTYPE html>");
                sb.AppendFormat("<html>");
                sb.AppendFormat("<body>");
                foreach (var item in DisplayDatas)
                {
                    sb.Append(item.ConvertHtml());
                }
                sb.AppendFormat("</body>");
                sb.AppendFormat("</html>");
                new Preveiw(sb.ToString()) { Owner = Window.GetWindow(this) }.ShowDialog();
            }
            else
            {
                MessageBoxHelper.ShowMessage("预览模块为空。");
            }
        }
        /// <summary>
        /// The chosen size template becomes a new image block holding one image without margin,
        /// added to _datas and therefore synced to Datas.
        /// </summary>
        void AddSizeTemplate_Click(object sender, RoutedEventArgs e)
        {
            var sizeTemplate = new SelectSizeTemplate(DetailType == DetailType.MobileDetail);
            if (sizeTemplate.ShowDialog() == true)
            {
                _datas.Add(new ProductDetailNewForImge { Images = new MobileDetailForImageItem[] { new MobileDetailForImageItem() { ImgUrl = sizeTemplate.ImagePath } }, IsHasMargin = false });
            }
        }
        /// <summary>
        /// Checks the template name before saving. A new template is rejected if any stored
        /// template has the name. A renamed template is rejected only when more than one has it,
        /// and its old name is then restored. An unchanged name is not checked.
        /// </summary>
        void Save_Click(object sender, RoutedEventArgs e)
        {
            if (!IsNew)
            {
                if (_viewModels.BasisInfo.TempName != TemplateName)
                {
                    if (_viewModels.bll.MobilePhoneItems.Where(m => m.TempName == _viewModels.BasisInfo.TempName).Count() > 1)
                    {
                        MessageBoxHelper.ShowMessage("已存在模板名称!");
                        _viewModels.BasisInfo.TempName = TemplateName;
                        return;
                    }
                }
            }
            else
            {
                if (_viewModels.bll.MobilePhoneItems.Where(m => m.TempName == _viewModels.BasisInfo.TempName).Count() > 0)
                {
                    MessageBoxHelper.ShowMessage("已存在模板名称!");
                    return;
                }
            }
            // The current block order is copied into the view model, and SaveInfo then runs
            // through ThreadProxy with DefaultCallBack.
            _viewModels.BasisInfo.MobileDetail = _datas.ToList();
            ThreadProxy.Execute(_viewModels.SaveInfo, DefaultCallBack);
        }
        /// <summary>
        /// After SaveInfo, shows the error message, or shows success and closes the window. A null
        /// result does nothing.
        /// </summary>
        void DefaultCallBack(ThreadProxyCallbackResult result)
        {
            if (result != null)
            {
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }
                else
                {
                    MessageBoxHelper.ShowMessage("操作成功");
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Closes without saving. Block changes stay only in Datas and the bindings.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion
    }
}
