/*
 * Edits the ordered list of content modules that make up one product description, for the locale
 * in Locales and for whichever of the WebDetail or MobileDetail lists DetailType selects. The
 * bound Datas collection holds DeTailLocale entries looked up by locale, and the private _datas
 * collection is the working copy of the selected list. Each add, remove or move on _datas is
 * written back into a new Datas collection and mirrored into DisplayDatas, a plain list copy that
 * the counts, preview and template saving read. Changes in the other direction, from Datas,
 * Locales or DetailType, reload _datas from the matching list, and the _isInteriorChanged flag
 * keeps the two directions from triggering each other. Modules are edited in modal dialogs per
 * type, while list conversion, template use, marketing-module import and image translation go
 * through ThreadProxy.Execute with callbacks that feed results back into _datas.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.ControlLibrary.Editor.View;
using JSON.GTA.ControlLibrary.MelroDex;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using MarketingModuleBLL = JSON.GTA.Ali.BLL.MarketingModuleBLL;
using Preveiw = JSON.GTA.ControlLibrary.DetailsTemplate.Preveiw;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// 产品手机描述新
    /// </summary>
    public partial class MobileDetailControlNew : UserControl
    {

        /// <summary>
        /// 集合数据
        /// </summary>
        private readonly ObservableCollection<ProductDetailNew> _datas;

        /// <summary>
        /// 正在处理内部变更状态
        /// </summary>
        private bool _isInteriorChanged;

        /// <summary>
        /// 设置键名
        /// </summary>
        private const string _settingKey = "Ali.Product.MobileDetail";

        /// <summary>
        /// ViewModel
        /// </summary>
        private readonly ProductViewModel _viewModel;

        /// <summary>
        /// 是否预览模式
        /// </summary>
        public static readonly DependencyProperty IsPreviewModeProperty = DependencyProperty.Register("IsPreviewMode", typeof(bool), typeof(MobileDetailControlNew), new PropertyMetadata(false, OnIsPreviewModeChanged));

        /// <summary>
        /// 源数据集合
        /// </summary>
        public static readonly DependencyProperty DatasProperty = DependencyProperty.Register("Datas", typeof(ReadOnlyCollection<DeTailLocale>), typeof(MobileDetailControlNew), new PropertyMetadata(OnDatasChanged));

        /// <summary>
        /// 展示数据集合
        /// </summary>
        public static readonly DependencyProperty DisplayDatasProperty = DependencyProperty.Register("DisplayDatas", typeof(IList<ProductDetailNew>), typeof(MobileDetailControlNew), new PropertyMetadata());



        /// <summary>
        /// 语言
        /// </summary>
        public static readonly DependencyProperty LocalesProperty = DependencyProperty.Register("Locales", typeof(Locale), typeof(MobileDetailControlNew), new PropertyMetadata(OnLocalesChanged));

        /// <summary>
        /// 产品
        /// </summary>
        public static readonly DependencyProperty ProductTypeProperty = DependencyProperty.Register("Product", typeof(AliProduct), typeof(MobileDetailControlNew), new PropertyMetadata(null));

        /// <summary>
        /// 手描和用途描述
        /// </summary>
        public static readonly DependencyProperty DetailTypeProperty = DependencyProperty.Register("DetailType", typeof(DetailType), typeof(MobileDetailControlNew), new PropertyMetadata(OnDatasDetailType));



        /// <summary>
        /// 构造函数
        /// </summary>
        public MobileDetailControlNew()
        {
            // Each time visibility flips, whether the control is shown or hidden, the
            // Hyperlink_Click event is raised to its subscribers.
            IsVisibleChanged += OrderBasicInfo_IsVisibleChanged;

            // _datas is created before InitializeComponent, so any property callback that runs
            // from then on finds it. Its CollectionChanged handler pushes every add, remove or
            // move back into Datas and DisplayDatas.
            _datas = new ObservableCollection<ProductDetailNew>();
            _datas.CollectionChanged += _datas_CollectionChanged;
            // The view model is built for the current shop and supplies the shop, the module BLL
            // and the template operations that later handlers use.
            _viewModel = new ProductViewModel(false, AppContext.CurrentShop);

            // Preview mode and the menu checks are applied only after InitializeComponent, because
            // OnIsPreviewModeChanged writes to switchMode and setMenuCheck writes to menuItem1 and
            // menuItem2, which are named elements created here. When the stored value is not "1",
            // IsPreviewMode keeps its default false and the change callback does not run.
            InitializeComponent();
            //根据设置写入是否预览模式
            this.SetCurrentValue(IsPreviewModeProperty, AppUtility.ReadForSetting(_settingKey) == "1");
            //设置PC转换手描
            string flag1 = SettingBLL.CreateInstance().GetSetting(SettingKeys.MobileDetailSet);
            // A blank or missing setting leaves the menu items untouched. Any other value goes to
            // setMenuCheck, which checks menuItem1 only for RSEntity.SpiltTitle.
            if (!string.IsNullOrWhiteSpace(flag1))
            {
                setMenuCheck(flag1);
            }
        }
        private void OrderBasicInfo_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            OnHyperlink_Click();
        }

        /// <summary>
        /// 绑定DisPlatDatas数据
        /// </summary>
        private void _datas_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {

            // Reentrancy guard. The Clear and Add calls made while loading from Datas, Locales or
            // DetailType also raise this event, and the SetCurrentValue below raises
            // OnDatasChanged, which would clear _datas. While the flag is set, both are ignored
            // until the write-back finishes.
            if (!_isInteriorChanged)
            {
                _isInteriorChanged = true;
                // InitializeData runs first so that Datas has an entry for Locales to write into;
                // it also refreshes DisplayDatas from _datas.
                InitializeData();
                // The write-back works on a copy of the Datas list and assigns a new
                // ReadOnlyCollection, so the property value changes. The entry itself is the same
                // object, and only its list property is replaced by a snapshot of _datas.
                var datas = new List<DeTailLocale>(Datas);
                // Only the list that matches DetailType is replaced. For any other DetailType
                // value the entry is left as it is, but Datas is still reassigned.
                switch (DetailType)
                {
                    case DetailType.WebDetail:
                        datas.FirstOrDefault(o => o.LocaleType == Locales).WebDetail = _datas.ToList();
                        break;
                    case DetailType.MobileDetail:
                        datas.FirstOrDefault(o => o.LocaleType == Locales).MobileDetail = _datas.ToList();
                        break;
                }

                this.SetCurrentValue(DatasProperty, new ReadOnlyCollection<DeTailLocale>(datas));
                ChangeTheNumber();
                _isInteriorChanged = false;
            }
        }

        /// <summary>
        /// 修改标题上数字
        /// </summary>
        public void ChangeTheNumber()
        {
            // Each label shows how many modules of one type DisplayDatas holds against its cap;
            // for example, two text modules give " (2/30)". These caps are for display only, and
            // the Add methods enforce them separately by counting _datas. Every caller in this
            // class sets DisplayDatas before calling this.
            this.AddTextB.Text = " (" + DisplayDatas.Where(o => o is ProductDetailNewForText).Count() + "/30)";
            this.AddImageB.Text = " (" + DisplayDatas.Where(o => o is ProductDetailNewForImge).Count() + "/30)";
            this.AddTextImageB.Text = " (" + DisplayDatas.Where(o => o is ProductDetailNewFroTextImage).Count() + "/15)";
            this.Html_buttonB.Text = " (" + DisplayDatas.Where(o => o is ProductDetailNewForHtml).Count() + "/15)";
            this.AddMediaB.Text = " (" + DisplayDatas.Where(o => o is ProductDetailNewForMedia).Count() + "/1)";
            this.Dynamic_buttonB.Text = " (" + DisplayDatas.Where(o => o is ProductDetailNewForDynamic).Count() + "/3)";
        }

        #region 属性
        /// <summary>
        /// 是否预览模式
        /// </summary>
        public bool IsPreviewMode
        {
            get { return (bool)GetValue(IsPreviewModeProperty); }
            set { SetValue(IsPreviewModeProperty, value); }
        }


        /// <summary>
        /// 选择在线银行图片示例
        /// </summary>
        public event EventHandler<SelectImageUriEventArgs> SelectOnlineBankImage;

        /// <summary>
        /// 属性变更响应
        /// </summary>
        private static void OnIsPreviewModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as MobileDetailControlNew).OnIsPreviewModeChanged((bool)e.NewValue, (bool)e.OldValue);
        }

        /// <summary>
        /// 属性变更响应
        /// </summary>
        private void OnIsPreviewModeChanged(bool newValue, bool oldValue)
        {
            // The button shows the name of the mode that a click switches to: simple mode while
            // previewing, preview mode otherwise. The choice is saved under _settingKey as "1" or
            // "0", and the constructor reads it back.
            switchMode.Content = newValue ? "简单模式" : "预览模式";

            //保存设置
            AppUtility.SaveForSetting(_settingKey, newValue ? "1" : "0");
        }

        /// <summary>
        /// 集合数据
        /// </summary>
        public ReadOnlyCollection<DeTailLocale> Datas
        {
            get { return (ReadOnlyCollection<DeTailLocale>)GetValue(DatasProperty); }
            set { SetValue(DatasProperty, value); }
        }

        /// <summary>
        /// 属性变更响应
        /// </summary>
        private static void OnDatasChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as MobileDetailControlNew).OnDatasChanged(e.NewValue as ReadOnlyCollection<DeTailLocale>, e.OldValue as ReadOnlyCollection<DeTailLocale>);
        }

        /// <summary>
        /// 展示集合数据
        /// </summary>
        public IList<ProductDetailNew> DisplayDatas
        {
            get { return (IList<ProductDetailNew>)GetValue(DisplayDatasProperty); }
            set { SetValue(DisplayDatasProperty, value); }
        }

        /// <summary>
        /// 语言
        /// </summary>
        public Locale Locales
        {
            get { return (Locale)GetValue(LocalesProperty); }
            set { SetValue(LocalesProperty, value); }
        }

        /// <summary>
        /// 属性变更响应
        /// </summary>
        private static void OnLocalesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as MobileDetailControlNew).OnLocalesChanged((Locale)e.NewValue, (Locale)e.OldValue);
        }
        /// <summary>
        /// 判断当前描述类型
        /// </summary>
        /// <param name="deTailLocale"></param>
        /// <returns></returns>
        public List<ProductDetailNew> IsDetailType(DeTailLocale deTailLocale)
        {
            // Returns the live list object held by the entry, not a copy, so callers that add its
            // items to _datas share the same module instances with Datas. It returns null for a
            // null entry, or when DetailType is neither WebDetail nor MobileDetail.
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
        /// 属性变更响应
        /// </summary>
        private void OnLocalesChanged(Locale newValue, Locale oldValue)
        {
            // Switching locale rebuilds _datas from the entry for the new locale. InitializeData
            // runs before the lookup. When Datas is non-null and has no entry for this locale, it
            // appends an empty one, so a new locale starts with an empty list.
            if (!_isInteriorChanged)
            {
                _isInteriorChanged = true;
                // Clear and Add raise CollectionChanged, but the flag set above keeps
                // _datas_CollectionChanged from writing back while the list is refilled.
                _datas.Clear();
                InitializeData(); //检查数据
                var deTailLocale = Datas.FirstOrDefault(o => o.LocaleType == Locales);
                var detail = IsDetailType(deTailLocale);
                if (detail != null)
                {
                    foreach (var item in detail)
                    {
                        _datas.Add(item);
                    }
                }
                // DisplayDatas gets a separate List copy, so later changes to _datas reach it only
                // through another SetCurrentValue.
                this.SetCurrentValue(DisplayDatasProperty, _datas.ToList());
                ChangeTheNumber();
                _isInteriorChanged = false;
            }
        }

        /// <summary>
        /// 产品
        /// </summary>
        public AliProduct Product
        {
            get { return (AliProduct)GetValue(ProductTypeProperty); }
            set { SetValue(ProductTypeProperty, value); }
        }

        /// <summary>
        /// 手描和用途描述
        /// </summary>
        public DetailType DetailType
        {
            get { return (DetailType)GetValue(DetailTypeProperty); }
            set { SetValue(DetailTypeProperty, value); }
        }
        /// <summary>
        /// 属性变更响应
        /// </summary>
        private static void OnDatasDetailType(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // This static callback switches which controls are visible. For MobileDetail it hides
            // the dynamic and HTML add buttons with their count labels, the dynamic and Html
            // elements and PcAutomatical, and shows WebAutomatical. Every other value reverses
            // each of these.
            var baseWindow = d as MobileDetailControlNew;
            if ((DetailType)e.NewValue == DetailType.MobileDetail)//手机类型
            {
                baseWindow.Dynamic_buttonB.Visibility = Visibility.Collapsed;
                baseWindow.Html_buttonB.Visibility = Visibility.Collapsed;
                baseWindow.@dynamic.Visibility = Visibility.Collapsed;
                baseWindow.Html.Visibility = Visibility.Collapsed;
                baseWindow.WebAutomatical.Visibility = Visibility.Visible;
                baseWindow.PcAutomatical.Visibility = Visibility.Collapsed;
            }
            else//web 用途描述
            {
                baseWindow.Dynamic_buttonB.Visibility = Visibility.Visible;
                baseWindow.Html_buttonB.Visibility = Visibility.Visible;
                baseWindow.@dynamic.Visibility = Visibility.Visible;
                baseWindow.Html.Visibility = Visibility.Visible;
                baseWindow.WebAutomatical.Visibility = Visibility.Collapsed;
                baseWindow.PcAutomatical.Visibility = Visibility.Visible;
            }

            // After the visibility switch, the instance method reloads _datas from the list that
            // the new type selects.
            baseWindow.OnDatasDetailType((DetailType)e.NewValue);
        }

        /// <summary>
        /// web和mobile转化
        /// </summary>
        private void OnDatasDetailType(DetailType newValue)
        {
            // This is the same reload as OnLocalesChanged, keyed by the new DetailType. It clears
            // _datas, makes sure Datas has an entry for Locales, copies the selected list into
            // _datas, then refreshes DisplayDatas and the counts.
            if (!_isInteriorChanged)
            {
                _isInteriorChanged = true;
                _datas.Clear();
                InitializeData(); //检查数据
                var deTailLocale = Datas.FirstOrDefault(o => o.LocaleType == Locales);
                var detail = IsDetailType(deTailLocale);
                if (detail != null)
                {
                    foreach (var item in detail)
                    {
                        _datas.Add(item);
                    }
                }
                this.SetCurrentValue(DisplayDatasProperty, _datas.ToList());
                ChangeTheNumber();
                _isInteriorChanged = false;
            }
        }

        /// <summary>
        /// 处理data数据
        /// </summary>
        private void OnDatasChanged(ReadOnlyCollection<DeTailLocale> newValue, ReadOnlyCollection<DeTailLocale> oldValue)
        {
            // A Datas value set from outside replaces the working list. When the same property is
            // set from inside _datas_CollectionChanged or InitializeData, the flag skips this, so
            // _datas is not cleared in the middle of the write-back.
            if (!_isInteriorChanged)
            {
                _isInteriorChanged = true;
                _datas.Clear();
                // A new value that passes IsEmptyAndGreaterThanZero is read directly, without
                // InitializeData, so no entry is added for a missing locale and _datas stays
                // empty. Otherwise InitializeData replaces a null value with a single en_US entry,
                // or appends an entry for Locales to an empty collection, and refreshes
                // DisplayDatas.
                if (newValue.IsEmptyAndGreaterThanZero())
                {
                    var detailLocale = newValue.FirstOrDefault(o => o.LocaleType == Locales);
                    var detail = IsDetailType(detailLocale);
                    if (detail != null)
                    {
                        foreach (var item in detail)
                        {
                            _datas.Add(item);
                        }
                    }
                    this.SetCurrentValue(DisplayDatasProperty, _datas.ToList());
                }
                else
                {
                    InitializeData(); //检查数据
                }
                ChangeTheNumber();


                _isInteriorChanged = false;
            }
        }
        #endregion

        /// <summary>
        /// 检查加载的数据
        /// </summary>
        public void InitializeData()
        {
            // Makes sure Datas can be written into. A null Datas becomes a collection with one
            // empty en_US entry, whatever Locales is. A non-null Datas without an entry for
            // Locales gets an empty one appended. Both cases assign a new collection, which raises
            // OnDatasChanged; every caller in this class sets _isInteriorChanged first, so that
            // callback does nothing.
            if (Datas == null)
            {
                List<DeTailLocale> dt; dt = new List<DeTailLocale>();
                dt.Add(new DeTailLocale()
                {
                    LocaleType = Locale.en_US,
                });
                this.SetCurrentValue(DatasProperty, new ReadOnlyCollection<DeTailLocale>(dt));
            }
            else
            {
                var datas = Datas?.ToList();
                if (
                    Datas.FirstOrDefault(o => o.LocaleType == Locales) == null
                    )
                {
                    datas.Add(new DeTailLocale()
                    {
                        LocaleType = Locales,
                    });
                    this.SetCurrentValue(DatasProperty, new ReadOnlyCollection<DeTailLocale>(datas));
                }
            }
            // DisplayDatas is refreshed in every case, even when Datas was left unchanged.
            this.SetCurrentValue(DisplayDatasProperty, _datas.ToList());
        }
        #region UI
        /// <summary>
        /// 元素开始拖动
        /// </summary>
        private void grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Pressing the left button on a module's grid starts a move drag whose payload is the
            // grid's Tag; a grid without a Tag cannot be dragged. DoDragDrop returns only when the
            // drag ends.
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                var grid = (Grid)sender;
                if (grid.Tag != null)
                {
                    DragDrop.DoDragDrop(grid, grid.Tag, DragDropEffects.Move);
                }
            }
        }
        private void ItemsControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only double-clicks whose OriginalSource is a Border open an editor. The Border's
            // DataContext is the module, and its Type picks the same editor that EditItem_Click
            // would use.
            if (e?.OriginalSource is System.Windows.Controls.Border)
            {
                var data = (((System.Windows.Controls.Border)e.OriginalSource).DataContext as ProductDetailNew);
                switch (data.Type)
                {
                    case NewMobileDetailType.Image:
                        AddImage(data);
                        break;
                    case NewMobileDetailType.Text:
                        AddText(data);
                        break;
                    case NewMobileDetailType.TextImage:
                        AddTextImage(data);
                        break;
                    case NewMobileDetailType.Media:
                        AddMedia(data);
                        break;
                    case NewMobileDetailType.Dynamic:
                        EditDynamic(data);
                        break;
                    case NewMobileDetailType.Html:
                        AddHtml(data);
                        break;
                }
                // Editing changes properties of an existing module without raising
                // CollectionChanged. A fresh list copy is assigned so that DisplayDatas changes
                // value.
                this.SetCurrentValue(DisplayDatasProperty, this._datas.ToList());
            }
        }

        /// <summary>
        /// 上移元素
        /// </summary>
        private void MoveToUpItem_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.Alimo_MoveToUpItem_Click);
            var productDetail = ((System.Windows.Controls.Button)sender).CommandParameter as ProductDetailNew;
            // IndexOf returns -1 for a module that is not in _datas, and that case lands in the
            // message branch. Otherwise Move shifts the module one place up, and CollectionChanged
            // writes the new order back to Datas.
            int currentIndex = _datas.IndexOf(productDetail);

            if (currentIndex > 0)//如果当前不是第一个模块
            {
                _datas.Move(currentIndex, currentIndex - 1);
            }
            else
            {
                MessageBoxHelper.ShowMessage("该项已经到最上面，无法再上移");
            }
        }

        /// <summary>
        /// 下移元素
        /// </summary>
        private void MoveToDownItem_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.Alimo_MoveToDownItem_Click);
            var productDetail = ((System.Windows.Controls.Button)sender).CommandParameter as ProductDetailNew;
            int currentIndex = _datas.IndexOf(productDetail);

            // For the last module, Count - 1 equals its index, so the message is shown instead of
            // a move. For example, with 4 modules, index 3 stays put and index 2 moves to 3.
            if (currentIndex < _datas.Count - 1)//如果当前不是最后一个
            {
                _datas.Move(currentIndex, currentIndex + 1);
            }
            else
            {
                MessageBoxHelper.ShowMessage("该项已经到最下面，无法再下移");
            }
        }

        /// <summary>
        /// 编辑元素
        /// </summary>
        private void EditItem_Click(object sender, RoutedEventArgs e)
        {
            // The button's CommandParameter is the module to edit. Each editor updates that module
            // in place, and the list assigned afterwards lets DisplayDatas reflect the edit.
            var productDetail = ((System.Windows.Controls.Button)sender).CommandParameter as ProductDetailNew;
            switch (productDetail.Type)
            {
                case NewMobileDetailType.Image:
                    AddImage(productDetail);
                    break;
                case NewMobileDetailType.Text:
                    AddText(productDetail);
                    break;
                case NewMobileDetailType.TextImage:
                    AddTextImage(productDetail);
                    break;
                case NewMobileDetailType.Media:
                    AddMedia(productDetail);
                    break;
                case NewMobileDetailType.Dynamic:
                    EditDynamic(productDetail);
                    break;
                case NewMobileDetailType.Html:
                    AddHtml(productDetail);
                    break;
            }
            this.SetCurrentValue(DisplayDatasProperty, this._datas.ToList());
        }

        /// <summary>
        /// 删除元素
        /// </summary>
        private void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.Alimo_DeleteItem_Click);
            var productDetail = ((System.Windows.Controls.Button)sender).CommandParameter as ProductDetailNew;
            // The confirmation names the module through its ToString. Removing it raises
            // CollectionChanged, which drops it from the list in Datas as well.
            if (MessageBoxHelper.Confirm(string.Format("确定移除“{0}”项？", productDetail.ToString())))
            {
                _datas.Remove(productDetail);
            }
        }
        #endregion

        #region 选择图片
        /// <summary>
        /// 选择图片
        /// </summary>
        private void viewImage_SelectImage(object sender, SelectImageUriEventArgs e)
        {
            // Online selection is not handled here. It is forwarded to SelectOnlineBankImage
            // subscribers, and Cancel and Images are left as the sender set them.
            if (e.Type == JSON.GTA.ControlLibrary.SelectImageType.Online)//选择在线图片
            {
                if (this.SelectOnlineBankImage != null)
                {
                    this.SelectOnlineBankImage(this, e);
                }
                return;
            }

            if (e.Type == JSON.GTA.ControlLibrary.SelectImageType.Local)//本地图片
            {
                // Cancel is the inverse of the helper's success result, so closing the picker
                // without choosing images cancels the selection.
                e.Cancel = !SelectImageHelper.SelectLocalImages(out var localImages);
                e.Images = localImages;
            }
            else//默认从图片银行当中选择
            {
                // Any other type picks from the shop's image bank. The lambda supplies the
                // product's images, or null when Product is unset, and the chosen strings are
                // turned into Uri objects.
                e.Cancel = !SelectImageHelper.NewSelectOnlineImages(() => { return this.Product?.GetImages(); }, AppContext.CurrentShop, out var selectedImages);
                e.Images = selectedImages?.Select(u => new Uri(u));
            }
        }
        #endregion

        #region 各种编辑事件
        /// <summary>
        /// 切换模式
        /// </summary>
        private void SwitchMode_Click(object sender, RoutedEventArgs e)
        {
            // Toggling the property runs OnIsPreviewModeChanged, which relabels the button and
            // saves the choice.
            this.SetCurrentValue(IsPreviewModeProperty, !IsPreviewMode);
        }
        /// <summary>
        /// 拖动
        /// </summary>
        private void grid_Drop(object sender, DragEventArgs e)
        {
            // Each supported module type is checked in turn, and a later match overwrites an
            // earlier one. A payload of any other type leaves dragData null, so nothing moves.
            ProductDetailNew dragData = null; ;

            if (e.Data.GetData(typeof(ProductDetailNewForDynamic)) != null)
            {
                dragData = ((e.Data.GetData(typeof(ProductDetailNewForDynamic))) as ProductDetailNewForDynamic);
            }
            if (e.Data.GetData(typeof(ProductDetailNewForHtml)) != null)
            {
                dragData = ((e.Data.GetData(typeof(ProductDetailNewForHtml))) as ProductDetailNewForHtml);
            }
            if (e.Data.GetData(typeof(ProductDetailNewForImge)) != null)
            {
                dragData = ((e.Data.GetData(typeof(ProductDetailNewForImge))) as ProductDetailNewForImge);
            }
            if (e.Data.GetData(typeof(ProductDetailNewForMedia)) != null)
            {
                dragData = ((e.Data.GetData(typeof(ProductDetailNewForMedia))) as ProductDetailNewForMedia);
            }
            if (e.Data.GetData(typeof(ProductDetailNewForText)) != null)
            {
                dragData = ((e.Data.GetData(typeof(ProductDetailNewForText))) as ProductDetailNewForText);
            }
            if (e.Data.GetData(typeof(ProductDetailNewFroTextImage)) != null)
            {
                dragData = ((e.Data.GetData(typeof(ProductDetailNewFroTextImage))) as ProductDetailNewFroTextImage);
            }
            // The drop target is the module bound to the grid that received the drop.
            var targetData = ((Grid)sender).DataContext as ProductDetailNew;
            if (dragData != null && targetData != null)
            {
                this.Drop(dragData, targetData);
            }
        }

        /// <summary>
        /// 元素拖动
        /// </summary>
        public void Drop(ProductDetailNew dragData, ProductDetailNew targetData)
        {
            // Worked order: with [A,B,C,D], dropping A on C reads C's index 2, removes A to get
            // [B,C,D], then inserts at 2 to give [B,C,A,D], so a downward drag lands after the
            // target. Dropping D on B reads index 1 and gives [A,D,B,C], which lands before the
            // target. Dropping a module on itself does nothing.
            if (!dragData.Equals(targetData))
            {
                int index = this.GetDataItemIndex(targetData);
                // The target index is read before the removal. The insert happens only if the
                // target was found and the dragged module was removed.
                if (index >= 0 && _datas.RemoveForThread(dragData))
                {
                    _datas.InsertForThread(index, dragData);
                }
            }
        }

        /// <summary>
        /// 获取元素数据
        /// </summary>
        private int GetDataItemIndex(ProductDetailNew item)
        {
            return _datas.IndexOfForThread(item);
        }

        /// <summary>
        /// 添加文字模块
        /// </summary>
        private void AddText_Click(object sender, RoutedEventArgs e)
        {
            AddText();
        }

        /// <summary>
        /// 添加文字模块
        /// </summary>
        public void AddText(ProductDetailNew detailNew = null)
        {
            // Passing null opens the dialog for a new text module; passing a module opens it
            // prefilled. Nothing changes unless the dialog returns true.
            JSON.GTA.Ali.Views.ProductDetailsNew.DeatilForText detail = new JSON.GTA.Ali.Views.ProductDetailsNew.DeatilForText(detailNew) { Owner = Window.GetWindow(this) };
            if (detail.ShowDialog() == true)
            {
                if (detailNew == null)
                {
                    // New text modules are capped at 30, counted among the text modules already in
                    // _datas. With 30 present, the add is refused and a message is shown.
                    if ((_datas.Where(o => o is ProductDetailNewForText))?.Count() < 30)
                    {
                        _datas.Add(detail.DeatilText);
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage("添加失败", "文字模块最多只能30个");
                    }
                }
                else
                {
                    // Editing copies the four text fields from the dialog's result onto the
                    // existing module. The module keeps its place and identity in _datas and in
                    // the Datas list that shares it.
                    ProductDetailNewForText oj = _datas.FirstOrDefault(o => o == detailNew) as ProductDetailNewForText;
                    oj.Content = detail.DeatilText.Content;
                    oj.ContentTitle = detail.DeatilText.ContentTitle;
                    oj.TitleStyle = detail.DeatilText.TitleStyle;
                    oj.ContentStyle = detail.DeatilText.ContentStyle;
                }
            }
            detail = null;

        }

        /// <summary>
        /// 添加图片模块
        /// </summary>
        private void AddImage_Click(object sender, RoutedEventArgs e)
        {
            AddImage();
        }
        /// <summary>
        /// 添加图片模块
        /// </summary>
        public void AddImage(ProductDetailNew detailNew = null)
        {
            // The same dialog type serves AddTextImage with an extra argument. Its SelectImage
            // event is answered by whichever viewImage_SelectImage overload matches the event's
            // argument type.
            JSON.GTA.Ali.Views.ProductDetailsNew.DeatilForImage viewImage = new JSON.GTA.Ali.Views.ProductDetailsNew.DeatilForImage(detailNew) { Owner = Window.GetWindow(this) };
            viewImage.SelectImage += viewImage_SelectImage;
            if (viewImage.ShowDialog() == true)
            {
                if (detailNew == null)
                {
                    // Image modules are capped at 30. A new module takes the dialog's images as an
                    // array, which is null when the dialog gives none, along with the margin flag.
                    if ((_datas.Where(o => o is ProductDetailNewForImge))?.Count() < 30)
                    {
                        _datas.Add(new ProductDetailNewForImge()
                        {
                            Images = viewImage.Images?.ToArray(),
                            IsHasMargin = viewImage.IsHasMargin,
                        });
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage("添加失败", "图片模块最多只能30个");
                    }
                }
                else
                {
                    // The existing module receives the new image array and margin flag in place.
                    var oj = _datas.FirstOrDefault(o => o == detailNew) as ProductDetailNewForImge;
                    oj.Images = viewImage.Images?.ToArray();
                    oj.IsHasMargin = viewImage.IsHasMargin;
                }

            }
            viewImage = null;


        }
        /// <summary>
        /// 添加动态纯自定义新模块
        /// </summary>
        private void AddDynamic_Click(object sender, RoutedEventArgs e)
        {
            AddDynamic();
        }
        /// <summary>
        /// 编辑动态纯自定义新模块
        /// </summary>
        public void EditDynamic(ProductDetailNew productDetailNew)
        {
            // Dynamic modules are not edited here. The module's ModuleId goes into the query
            // string of a web editing page that WebUtility.OpenUrl opens. The argument must be a
            // ProductDetailNewForDynamic.
            var moduleId = (productDetailNew as ProductDetailNewForDynamic).ModuleId;
            WebUtility.OpenUrl(string.Format("http://posting.aliexpress.com/wsproduct/detailmodule/editRelationProductModule.htm?moduleId={0}", moduleId));
        }
        /// <summary>
        /// 添加动态纯自定义新模块
        /// </summary>
        public void AddDynamic()
        {
            // Each module picked in the InsertWedget dialog is checked separately. A pick added
            // earlier in the same loop already counts toward the caps applied to a later one.
            var newwedget = new InsertWedget();
            newwedget.Owner = Window.GetWindow(this);
            if (newwedget.ShowDialog() == true)
            {
                foreach (var item in newwedget.GetSelectionItems())
                {
                    var dynamicmodule = _datas.Where(o => o is ProductDetailNewForDynamic);
                    // Once any dynamic module exists, Relation modules are capped at 3 and Custom
                    // modules at 1, and a pick of any other ModuleType is skipped without a
                    // message. With no dynamic module present, the pick is added whatever its
                    // type. For example, with three Relation modules already present, a fourth
                    // Relation pick is refused.
                    if (dynamicmodule != null && dynamicmodule.Count() > 0)
                    {
                        if (item.Type == ModuleType.Relation)//产品关联信息
                        {
                            if (dynamicmodule.Select(o => o as ProductDetailNewForDynamic).Where(o => o.MarketingType == ModuleType.Relation).Count() < 3)
                            {
                                _datas.Add(new ProductDetailNewForDynamic()
                                {
                                    MarketingType = item.Type,
                                    ModuleId = item.Id,
                                    ModuleName = item.Name
                                });
                            }
                            else
                            {
                                MessageBoxHelper.ShowMessage("产品自定义信息模块最多只能添加3个");
                            }

                        }
                        else if (item.Type == ModuleType.Custom)//产品自定义信息
                        {
                            if (dynamicmodule.Select(o => o as ProductDetailNewForDynamic).Where(o => o.MarketingType == ModuleType.Custom).Count() < 1)
                            {
                                _datas.Add(new ProductDetailNewForDynamic()
                                {
                                    MarketingType = item.Type,
                                    ModuleId = item.Id,
                                    ModuleName = item.Name
                                });
                            }
                            else
                            {
                                MessageBoxHelper.ShowMessage("产品关联信息模块最多只能添加1个");
                            }
                        }
                    }
                    else
                    {
                        _datas.Add(new ProductDetailNewForDynamic()
                        {
                            MarketingType = item.Type,
                            ModuleId = item.Id,
                            ModuleName = item.Name
                        });
                    }
                }
            }
            newwedget = null;
        }
        /// <summary>
        /// 添加视频模块
        /// </summary>
        private void AddMedia_Click(object sender, RoutedEventArgs e)
        {
            AddMedia();
        }

        /// <summary>
        /// 添加视频模块
        /// </summary>
        public void AddMedia(ProductDetailNew detailNew = null)
        {
            // Only one video module is allowed. A new one is added only when _datas holds no
            // ProductDetailNewForMedia.
            JSON.GTA.Ali.Views.ProductDetailsNew.DeatilForMedia forMedia = new Views.ProductDetailsNew.DeatilForMedia(detailNew) { Owner = Window.GetWindow(this) };
            if (forMedia.ShowDialog() == true)
            {
                if (detailNew == null)
                {
                    if (_datas.FirstOrDefault(o => o is ProductDetailNewForMedia) == null)
                    {
                        _datas.Add(forMedia.Media);
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage("视频模块只能有一个");
                    }
                }
                else
                {
                    var oj = _datas.FirstOrDefault(o => o == detailNew) as ProductDetailNewForMedia;
                    oj = forMedia.Media as ProductDetailNewForMedia;
                }
            }
            forMedia = null;
        }
        /// <summary>
        /// 添加自定义编辑模块
        /// </summary>
        private void AddHtml_Click(object sender, RoutedEventArgs e)
        {
            AddHtml();
        }
        /// <summary>
        /// 添加自定义编辑模块
        /// </summary>
        public void AddHtml(ProductDetailNew detailNew = null)
        {
            // The HTML editor's SelectOnlineBankImage event is answered by the
            // viewImage_SelectImage overload that matches its argument type.
            var forHtml = new JSON.GTA.Ali.Views.ProductDetailsNew.DeatilForHtml(detailNew) { Owner = Window.GetWindow(this) };
            forHtml.SelectOnlineBankImage += viewImage_SelectImage;
            if (forHtml.ShowDialog() == true)
            {
                if (detailNew == null)
                {
                    // Rich text modules are capped at 15, counted in _datas.
                    if ((_datas.Where(o => o is ProductDetailNewForHtml))?.Count() < 15)
                    {
                        _datas.Add(new ProductDetailNewForHtml
                        {
                            Contents = forHtml.ContentText,
                        });
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage("添加失败", "富文本模块最多只能15个");
                    }
                }
                else
                {
                    // The edited contents are written into the existing module.
                    var oj = _datas.FirstOrDefault(o => o == detailNew) as ProductDetailNewForHtml;
                    oj.Contents = forHtml.ContentText;
                    // Adding and then removing a throwaway module leaves _datas as it was, but
                    // raises CollectionChanged twice. _datas_CollectionChanged then rewrites
                    // Datas, DisplayDatas and the counts after an in-place edit that raises
                    // nothing by itself.
                    var NewForHtml = new ProductDetailNewForHtml();
                    _datas.Add(NewForHtml);
                    _datas.Remove(NewForHtml);
                }
            }
            forHtml = null;
        }


        /// <summary>
        /// 选择在线图片示例回调事件
        /// </summary>
        private void viewImage_SelectImage(object sender, SelectImageEventArgs e)
        {
            // This overload answers editors that raise SelectImageEventArgs, which carries string
            // URLs. Online picks go through ImageManage for the shop in the event args. Local and
            // default picks come back as Uri objects and are turned into their OriginalString
            // values.
            if (e.Type == JSON.GTA.Entity.SelectImageType.Online)
            {
                e.Cancel = !JSON.GTA.Ali.Views.ImageManage.SelectOnlineImages(e.CurrentShop, out string[] selectedImages);
                e.Images = selectedImages;
                return;
            }
            if (e.Type == JSON.GTA.Entity.SelectImageType.Local)
            {
                e.Cancel = !SelectImageHelper.SelectLocalImages(out IEnumerable<Uri> localImages);
                e.Images = localImages?.Select(o => o.OriginalString).ToArray();
            }
            else
            {
                e.Cancel = !SelectImageHelper.SelectOnlineImages(out IEnumerable<Uri> onlineImages);
                e.Images = onlineImages?.Select(o => o.OriginalString).ToArray();
            }
        }

        /// <summary>
        /// 添加图文模块
        /// </summary>
        private void AddTextImage_Click(object sender, RoutedEventArgs e)
        {
            AddTextImage();
        }

        /// <summary>
        /// 添加图文模块
        /// </summary>
        public void AddTextImage(ProductDetailNew detailNew = null)
        {
            // Passing true as the second argument to the dialog that AddImage also uses. The
            // result here additionally reads Contents and ContentTitle.
            JSON.GTA.Ali.Views.ProductDetailsNew.DeatilForImage viewImage = new JSON.GTA.Ali.Views.ProductDetailsNew.DeatilForImage(detailNew, true) { Owner = Window.GetWindow(this) };
            viewImage.SelectImage += viewImage_SelectImage;
            if (viewImage.ShowDialog() == true)
            {
                if (detailNew == null)
                {
                    // Text-with-image modules are capped at 15.
                    if ((_datas.Where(o => o is ProductDetailNewFroTextImage))?.Count() < 15)
                    {
                        _datas.Add(new ProductDetailNewFroTextImage()
                        {
                            Images = viewImage.Images?.ToArray(),
                            Content = viewImage.Contents,
                            ContentTitle = viewImage.ContentTitle,
                            IsHasMargin = viewImage.IsHasMargin,

                        });
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage("添加失败", "图文模块最多只能15个");
                    }
                }
                else
                {
                    // The existing module is updated in place with all four values from the
                    // dialog.
                    var oj = _datas.FirstOrDefault(o => o == detailNew) as ProductDetailNewFroTextImage;
                    oj.Images = viewImage.Images?.ToArray();
                    oj.Content = viewImage.Contents;
                    oj.ContentTitle = viewImage.ContentTitle;
                    oj.IsHasMargin = viewImage.IsHasMargin;

                }
            }
            viewImage = null;
        }

        #endregion

        #region pc转化手描
        /// <summary>
        /// pc转化手描
        /// </summary>
        public void PcConvertWeb_Click(object sender, RoutedEventArgs e)
        {
            PcConvertWeb();

        }
        /// <summary>
        /// pc转化手描
        /// </summary>
        public void PcConvertWeb()
        {
            // The progress message and bar are raised before the work starts, and PcCallbackMethod
            // clears them when a result or an exception comes back. ThreadProxy.Execute receives
            // the two-argument PcConvertWeb with the current Datas and Locales.
            OnProgressMessage("正在转化");
            OnIsShowProgressBar(true);
            ThreadProxy.Execute(PcConvertWeb, Datas, Locales, PcCallbackMethod);
        }
        /// <summary>
        /// pc转化手描数据返回处理
        /// </summary>
        private void PcCallbackMethod(ThreadProxyCallbackResult obj)
        {
            // Shared by both conversion directions. On error the exception message is shown,
            // including the ones thrown for an empty source list.
            OnProgressMessage("");
            OnIsShowProgressBar(false);
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            else
            {
                var dt = obj.Result as List<ProductDetailNew>;
                // A non-empty result replaces _datas entirely. Every Clear and Add raises
                // CollectionChanged, so the list for the current DetailType in Datas is rewritten
                // after each step. An empty or null result leaves _datas unchanged.
                if (dt.IsEmptyAndGreaterThanZero())
                {
                    _datas.Clear();
                    dt.ForEach(o =>
                    {
                        _datas.Add(o);
                    });
                }
            }
        }
        /// <summary>
        /// pc转化手描
        /// </summary>
        public List<ProductDetailNew> PcConvertWeb(ReadOnlyCollection<DeTailLocale> Datas, Locale Locales)
        {
            // Converts the web list for one locale into mobile modules. The split-title option
            // stored in settings is passed to mobileDescribeConvert; any value other than
            // RSEntity.SpiltTitle, including no value, means false.
            bool spiltTitle = false;
            if (SettingBLL.CreateInstance().GetSetting(SettingKeys.MobileDetailSet) == RSEntity.SpiltTitle)
            {
                spiltTitle = true;
            }
            // An empty web list for the locale ends in an exception, which reaches
            // PcCallbackMethod as an error.
            if (Datas.FirstOrDefault(o => o.LocaleType == Locales).WebDetail.IsEmptyAndGreaterThanZero())
            {
                var List = new List<ProductDetailNew>();
                foreach (var item in Datas.FirstOrDefault(o => o.LocaleType == Locales).WebDetail)
                {
                    // Dynamic modules are dropped and rich text modules are parsed into mobile
                    // modules. Every other module is appended as the same instance, not a copy, so
                    // the web and mobile lists share it afterwards.
                    if (item is JSON.GTA.Ali.Entity.ProductDetailNewForDynamic || item is JSON.GTA.Ali.Entity.ProductDetailNewForHtml)
                    {
                        if (item is JSON.GTA.Ali.Entity.ProductDetailNewForHtml)
                        {
                            var productDetailNewForHtml = item as JSON.GTA.Ali.Entity.ProductDetailNewForHtml;
                            if (!string.IsNullOrWhiteSpace(productDetailNewForHtml.Contents))
                            {
                                // A script tag that assigns window.adminAccountId is stripped
                                // first, and the stripped text is stored back into the web
                                // module's Contents.
                                var remove = new Regex("<script>window.adminAccountId=[\\d]+;</script>");
                                productDetailNewForHtml.Contents = remove.Replace(productDetailNewForHtml.Contents, "");

                                // The cleaned HTML passes through the module BLL's
                                // ReplaceAllContenNew, then GetMobileDetails with
                                // DetailExtractType.Text. mobileDescribeConvert turns those
                                // details into modules, which are appended in order. An HTML
                                // module that yields no details adds nothing.
                                var detail = JSON.GTA.Ali.BLL.DetailHtmlAnalysis.GetMobileDetails(_viewModel.moduleBLL.ReplaceAllContenNew(productDetailNewForHtml.Contents), JSON.GTA.Ali.Entity.DetailExtractType.Text, 0, 0, true);
                                if (detail.IsEmptyAndGreaterThanZero())
                                {
                                    var FlagName = JSON.GTA.Ali.Entity.DeTailLocale.mobileDescribeConvert(detail, spiltTitle);
                                    if (FlagName.IsEmptyAndGreaterThanZero())
                                    {
                                        foreach (var file in FlagName)
                                        {
                                            List.Add(file);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        List.Add(item);
                    }
                }
                return List;
            }
            else
            {
                throw new Exception("pc描述为空");
            }
        }

        /// <summary>
        /// 手描转化pc
        /// </summary>
        public List<ProductDetailNew> WebConvertPc(ReadOnlyCollection<DeTailLocale> Datas, Locale Locales)
        {
            // Converts the mobile list to the web list. Each mobile module is copied with Copy, so
            // the two lists do not share instances. An empty mobile list throws, and its message
            // reaches PcCallbackMethod.
            if (Datas.FirstOrDefault(o => o.LocaleType == Locales).MobileDetail.IsEmptyAndGreaterThanZero())
            {
                var List = new List<ProductDetailNew>();
                foreach (var item in Datas.FirstOrDefault(o => o.LocaleType == Locales)?.MobileDetail)
                {
                    List.Add(item.Copy());
                }
                return List;
            }
            else
            {
                throw new Exception("手描为空");
            }
        }

        /// <summary>
        /// 翻译Click
        /// </summary>
        private void Translate_Click(object sender, RoutedEventArgs e)
        {
            // The target language comes from LocaleTransitionMethod.Convert with English as its
            // first argument and Locales as its second. Each translation call below names Chinese
            // as the source language.
            var OriginalLanguage = LanguagesEnum.English;

            var TargetLang = LocaleTransitionMethod.Convert(OriginalLanguage, this.Locales); ;
            foreach (var items in _datas)
            {
                if (items is ProductDetailNewForHtml)
                {
                    var productDetailNew = items as ProductDetailNewForHtml;
                    // Rich text modules go through AsyncTranslate. Its callback writes the result
                    // only on success and then reassigns DisplayDatas itself. Product must be set,
                    // because its ProductId is passed to TranslatorBLL.
                    new TranslatorBLL(_viewModel.CurrentShop, Product.ProductId).AsyncTranslate(productDetailNew.Contents,
                        true, LanguagesEnum.Chinese, TargetLang,
                        (isSuccess, result) =>
                         {
                             if (isSuccess)
                             {
                                 productDetailNew.Contents = result;
                                 this.SetCurrentValue(DisplayDatasProperty, _datas.ToList());
                             }
                         });
                }
                else if (items is ProductDetailNewForText)
                {
                    var productDetailNew = items as ProductDetailNewForText;

                    // Text modules are translated in one Translate call per module. The returned
                    // array is read by position, index 0 for Content and index 1 for ContentTitle,
                    // matching the request order.
                    string[] TranslateDatas = new TranslatorBLL(_viewModel.CurrentShop, Product.ProductId).Translate(new[] { productDetailNew.Content, productDetailNew.ContentTitle }, LanguagesEnum.Chinese, TargetLang);

                    productDetailNew.Content = TranslateDatas[0];
                    productDetailNew.ContentTitle = TranslateDatas[1];
                }
                else if (items is ProductDetailNewFroTextImage)
                {
                    var productDetailNew = items as ProductDetailNewFroTextImage;

                    string[] TranslateDatas = new TranslatorBLL(_viewModel.CurrentShop, Product.ProductId).Translate(new[] { productDetailNew.Content, productDetailNew.ContentTitle }, LanguagesEnum.Chinese, TargetLang);

                    productDetailNew.Content = TranslateDatas[0];
                    productDetailNew.ContentTitle = TranslateDatas[1];
                }
                // DisplayDatas is reassigned after each module so translated text shows. These
                // property edits raise no CollectionChanged, so Datas is not reassigned; it sees
                // the edits only because it shares the module instances.
                this.SetCurrentValue(DisplayDatasProperty, _datas.ToList());
            }
        }
        #endregion
        #region 画廊
        /// <summary>
        /// 进度条消息
        /// </summary>
        public event EventHandler<Ali.ViewModels.ProgressMessageEventArgs> ProgressMessage;

        /// <summary>
        ///进度条消息
        /// </summary>

        private void OnProgressMessage(string message)
        {
            // Raised only when there are subscribers. The callbacks pass an empty message once
            // work finishes.
            if (ProgressMessage != null)
            {
                ProgressMessage(this, new Ali.ViewModels.ProgressMessageEventArgs(message));
            }
        }

        public event EventHandler<RoutedEventArgs> Hyperlink_Click;
        /// <summary>
        /// 超链接点击事件
        /// </summary>
        private void OnHyperlink_Click()
        {
            if (Hyperlink_Click != null)
            {
                // Fired from the visibility handler with new RoutedEventArgs.
                Hyperlink_Click(this, new RoutedEventArgs());
            }
        }
        /// <summary>
        /// 是否启用加载条事件
        /// </summary>
        public event EventHandler<IsShowProgressBarEventArgs> IsShowProgressBar;

        /// <summary>
        /// 是否启用加载条
        /// </summary>
        /// <param name="isShow"></param>
        private void OnIsShowProgressBar(bool isShow)
        {
            if (IsShowProgressBar != null)
            {
                // Raised only when there are subscribers. The conversion and module-reference
                // flows pass true before the work starts and false in their callbacks.
                IsShowProgressBar(this, new Ali.ViewModels.IsShowProgressBarEventArgs(isShow));
            }
        }
        /// <summary>
        /// 预览事件
        /// </summary>
        private void Preview_Click(object sender, RoutedEventArgs e)
        {

            // Nothing is previewed unless DisplayDatas passes IsEmptyAndGreaterThanZero; otherwise
            // a message reports that the preview modules are empty.
            if (DisplayDatas.IsEmptyAndGreaterThanZero())
            {
                //开始组装
                var sb = new StringBuilder();
                sb.AppendFormat("<!DOCTYPE html>");
                sb.AppendFormat("<html>");
                sb.AppendFormat("<body>");
                // Each module contributes its own ConvertHtml output, in display order, inside a
                // minimal document body.
                foreach (var item in DisplayDatas)
                {
                    sb.Append(item.ConvertHtml());
                }
                sb.AppendFormat("</body>");
                sb.AppendFormat("</html>");
                // The lazy pattern takes the first div with class detailmodule_media up to the
                // first run of three closing div tags. Only that first match is rewritten, but
                // string.Replace replaces every identical copy of its text.
                var regexVideo = new Regex("<div([^>]*)class=\"detailmodule_media\"[\\s\\S]+?</div></div></div>");
                var text = sb.ToString();
                if (regexVideo.IsMatch(text))
                {
                    var videodiv = regexVideo.Match(text).Groups[0].Value;
                    var fileName = "icon.png";
                    var previewurl = string.Empty;
                    var idvideo = string.Empty;
                    // The id and data-previewurl attributes are read from the matched block. A
                    // missing attribute leaves an empty string.
                    if (Regex.IsMatch(videodiv, "id=\"([^\"]+)"))
                    {
                        idvideo = Regex.Match(videodiv, "id=\"([^\"]+)").Groups[1].Value;
                    }
                    if (Regex.IsMatch(videodiv, "data-previewurl=\"([^\"]+)"))
                    {
                        previewurl = Regex.Match(videodiv, "data-previewurl=\"([^\"]+)").Groups[1].Value;
                    }
                    var imgvideo = "<img src=\"" + previewurl + "\" width=\"560\" height=\"315\" />";
                    // The video is shown as its 560 by 315 preview image under a translucent
                    // overlay, centred horizontally with left 50% and margin-left -280, half of
                    // 560. The 50-pixel icon from the application's kindeditor theme folder sits
                    // 132.5 pixels down, which is (315 - 50) / 2, so it is also centred
                    // vertically.
                    var newVideodiv = "<div class=\"detail-video\" id=\"" + idvideo + "\" data-previewurl=\"" + previewurl + "\" style=\"position:relative;text-align:center;\">" + imgvideo + "<div style=\"width:560px;height:315px;position: absolute;top:0px;left:50%;margin-left:-280px;background:#7f7f7f;filter:alpha(opacity=70);\"><img src=\"" + AppUtility.ExecPath + "/kindeditor/themes/common/" + fileName + "\" style=\"cursor:pointer;margin:132.5px 0px 0px 0px;\" width=\"50\" height=\"50\"></div></div>";
                    text = text.Replace(videodiv, newVideodiv);
                }
                // The finished HTML goes to the Preveiw dialog, which blocks until it is closed.
                var preveiw = new Preveiw(text) { Owner = Window.GetWindow(this) };
                preveiw.ShowDialog();
                return;
            }
            MessageBoxHelper.ShowMessage("预览模块为空。");
        }
        #endregion

        #region 图片翻译
        /// <summary>
        /// 翻译图片
        /// </summary>
        /// <param name="_datas">手机描述item的集合</param>
        /// <param name="Product">产品数据</param>
        /// <param name="Locales">图片要翻译成的目标语言</param>
        public void AlitranslateImage(ObservableCollection<ProductDetailNew> _datas, AliProduct Product, Locale Locales)
        {

            // Works in two passes over the given module list. Inside this method, the _datas,
            // Product and Locales parameters hide the field and properties of the same names. The
            // first pass uploads every image URL of image, text-with-image and rich text modules
            // through AliimageUploadTempImage, and collects each distinct resulting URL once.
            List<string> AlisourceItems = new List<string>();
            Dictionary<LanguagesEnum, string[]> Dictionaryimages = new Dictionary<LanguagesEnum, string[]>();
            // The target language comes from DeTailLocale.LanguagesConvert for the given locale.
            // It becomes the only key in Dictionaryimages.
            LanguagesEnum TargetLang = DeTailLocale.LanguagesConvert(Locales);
            for (int i = 0; i < _datas.Count(); i++)
            {
                if (_datas[i] is ProductDetailNewForImge)
                {
                    ProductDetailNewForImge DetailNewForImge = _datas[i] as ProductDetailNewForImge;
                    if (DetailNewForImge.Images.IsEmptyAndGreaterThanZero())
                    {
                        foreach (var image in DetailNewForImge.Images)
                        {
                            if (image != null && !string.IsNullOrWhiteSpace(image.ImgUrl))
                            {

                               // The uploaded URL replaces the module's ImgUrl before it is
                               // recorded, so the second pass matches translated images against
                               // these new URLs.
                               image.ImgUrl = new ALiImages(AppContext.CurrentShop).AliimageUploadTempImage(image.ImgUrl);
                               // This duplicate check means an image used by several modules
                               // enters AlisourceItems once.
                               if (AlisourceItems.FirstOrDefault(o => o == image.ImgUrl) == null)
                               {
                                    AlisourceItems.Add(image.ImgUrl);
                                }


                            }
                        }
                    }
                }
                else if (_datas[i] is ProductDetailNewFroTextImage)
                {
                    ProductDetailNewFroTextImage html = _datas[i] as ProductDetailNewFroTextImage;
                    if (html.Images.IsEmptyAndGreaterThanZero())
                    {
                        foreach (var image in html.Images)
                        {
                            if (image!=null && !string.IsNullOrWhiteSpace(image.ImgUrl))
                            {
                                image.ImgUrl = new ALiImages(AppContext.CurrentShop).AliimageUploadTempImage(image.ImgUrl);
                                if (AlisourceItems.FirstOrDefault(o => o == image.ImgUrl) == null)
                                {
                                    AlisourceItems.Add(image.ImgUrl);
                                }
                            }
                        }
                    }
                }
                else if (_datas[i] is ProductDetailNewForHtml)
                {
                    ProductDetailNewForHtml html = _datas[i] as ProductDetailNewForHtml;
                    if (html != null && !string.IsNullOrWhiteSpace(html.Contents))
                    {
                        // Rich text images are found by their src attribute. The URL is replaced
                        // throughout Contents only when the upload returned a different one, and
                        // the returned URL is what gets collected.
                        Regex regex = new Regex(@"<img[\s\S]*?src[\s]*=""([^""]+)""", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                        foreach (Match match in regex.Matches(html.Contents))
                        {
                            if (!string.IsNullOrWhiteSpace(match.Groups[1].Value))
                            {  //上传一份到ali上                            
                                string TargetUrl = new ALiImages(AppContext.CurrentShop).AliimageUploadTempImage(match.Groups[1].Value);
                                if (TargetUrl != match.Groups[1].Value)
                                {
                                    html.Contents = html.Contents.Replace(match.Groups[1].Value, TargetUrl);
                                }
                                if (AlisourceItems.FirstOrDefault(o => o == TargetUrl) == null)
                                {

                                    AlisourceItems.Add(TargetUrl);
                                }
                            }
                        }
                    }
                }
            }
            if (AlisourceItems.IsEmptyAndGreaterThanZero())
            {
                Dictionaryimages.Add(TargetLang, AlisourceItems.ToArray());

                // Dispatcher.Invoke runs the Images dialog and the replacement pass on the
                // application's UI thread and waits for them to finish.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    var images = new Images(Dictionaryimages, ShopType.Ali);
                    if (images.ShowDialog() == true)
                    {
                        for (int i = 0; i < _datas.Count(); i++)
                        {
                            if (_datas[i] is ProductDetailNewForImge)
                            {
                                ProductDetailNewForImge DetailNewForImge = _datas[i] as ProductDetailNewForImge;
                                if (DetailNewForImge.Images.IsEmptyAndGreaterThanZero())
                                {
                                    foreach (var image in DetailNewForImge.Images)
                                    {
                                        if (image != null && !string.IsNullOrWhiteSpace(image.ImgUrl))
                                        {
                                            // Among the checked entries for TargetLang, the first
                                            // one whose InitialImagesUrl equals the current URL
                                            // and whose Type is Translate supplies
                                            // TranslatedImagesUrl. A missing or blank result
                                            // leaves the image unchanged.
                                            if (!string.IsNullOrWhiteSpace(images.datas.FirstOrDefault(o => o.TargetLang == TargetLang)?.SelectChecked?.FirstOrDefault(o => o.InitialImagesUrl == image.ImgUrl && o.Type == ImagesDataType.Translate)?.TranslatedImagesUrl))
                                            {
                                                image.ImgUrl = images.datas.FirstOrDefault(o => o.TargetLang == TargetLang)?.SelectChecked?.FirstOrDefault(o => o.InitialImagesUrl == image.ImgUrl && o.Type == ImagesDataType.Translate)?.TranslatedImagesUrl;
                                            }
                                        }
                                    }
                                }
                            }
                            else if (_datas[i] is ProductDetailNewFroTextImage)
                            {
                                ProductDetailNewFroTextImage html = _datas[i] as ProductDetailNewFroTextImage;
                                if (html.Images.IsEmptyAndGreaterThanZero())
                                {
                                    foreach (var image in html.Images)
                                    {
                                        if (image != null && !string.IsNullOrWhiteSpace(image.ImgUrl))
                                        {
                                            if (!string.IsNullOrWhiteSpace(images.datas.FirstOrDefault(o => o.TargetLang == TargetLang)?.SelectChecked?.FirstOrDefault(o => o.InitialImagesUrl == image.ImgUrl && o.Type == ImagesDataType.Translate)?.TranslatedImagesUrl))
                                            {
                                                image.ImgUrl = images.datas.FirstOrDefault(o => o.TargetLang == TargetLang)?.SelectChecked?.FirstOrDefault(o => o.InitialImagesUrl == image.ImgUrl && o.Type == ImagesDataType.Translate)?.TranslatedImagesUrl;
                                            }
                                        }
                                    }
                                }
                            }
                            else if (_datas[i] is ProductDetailNewForHtml)
                            {
                                ProductDetailNewForHtml html = _datas[i] as ProductDetailNewForHtml;
                                if (html != null && !string.IsNullOrWhiteSpace(html.Contents))
                                {
                                    // Rich text URLs are matched again in the uploaded contents.
                                    // Each one that has a translation is replaced everywhere in
                                    // Contents.
                                    Regex regex = new Regex("<img.*?src=\"([^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Singleline);
                                    foreach (Match match in regex.Matches(html.Contents))
                                    {
                                        if (!string.IsNullOrWhiteSpace(match.Groups[1].Value))
                                        {
                                            if (!string.IsNullOrWhiteSpace(images.datas.FirstOrDefault(o => o.TargetLang == TargetLang)?.SelectChecked?.FirstOrDefault(o => o.InitialImagesUrl == match.Groups[1].Value && o.Type == ImagesDataType.Translate)?.TranslatedImagesUrl))
                                            {
                                                var Urls = match.Groups[1].Value;
                                                html.Contents = html.Contents.Replace(match.Groups[1].Value, images.datas.FirstOrDefault(o => o.TargetLang == TargetLang)?.SelectChecked?.FirstOrDefault(o => o.InitialImagesUrl == Urls && o.Type == ImagesDataType.Translate)?.TranslatedImagesUrl);

                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }));
            }
            else
            {
                // Shown when no module yielded an image URL.
                MessageBoxHelper.ShowMessage("所需要翻译图片为空");
            }
        }
        /// <summary>
        /// 翻译图片回调
        /// </summary>
        /// <param name="obj"></param>
        private void CallbackMethod(ThreadProxyCallbackResult obj)
        {
            // Only errors are reported. On success the modules have already been edited in place.
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
        }

        /// <summary>
        /// 翻译图片
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The field _datas itself is passed, so the work edits the same module instances.
            // Those property edits raise no CollectionChanged, so Datas and DisplayDatas are not
            // reassigned here.
            if (_datas.IsEmptyAndGreaterThanZero())
            {
                ThreadProxy.Execute(AlitranslateImage, this._datas, this.Product, this.Locales, CallbackMethod);
            }
            else
            {
                MessageBoxHelper.ShowMessage("所需要翻译图片为空");
            }
        }
        #endregion

        /// <summary>
        /// 手转pc
        /// </summary>
        private void WebConvertPc_Click(object sender, RoutedEventArgs e)
        {
            // The mobile-to-web conversion shares PcCallbackMethod. Its result therefore also
            // replaces _datas and is written into the list that DetailType selects.
            OnProgressMessage("正在转化");
            OnIsShowProgressBar(true);
            ThreadProxy.Execute(WebConvertPc, Datas, Locales, PcCallbackMethod);
        }

        /// <summary>
        /// 添加尺寸模版
        /// </summary>
        private void AddSizeTemplate_Click(object sender, RoutedEventArgs e)
        {
            // On a true result, the chosen image path becomes a new image module with one image
            // and no margin. The add raises CollectionChanged like any other.
            var sizetemplate = new SelectSizeTemplate(DetailType == DetailType.MobileDetail);//备注：Web的话，这个参数传false
            if (sizetemplate.ShowDialog() == true)
            {
                this._datas.Add(new ProductDetailNewForImge()
                {
                    Images = new MobileDetailForImageItem[] { new MobileDetailForImageItem() { ImgUrl = sizetemplate.ImagePath } },
                    IsHasMargin = false
                });
            }
        }

        #region 右建事件
        /// <summary>
        /// 设置单击事件
        /// </summary>
        private void Setting_Click(object sender, RoutedEventArgs e)
        {
            // Opens the settings context menu, whose items call MenuItem_Click.
            menu.IsOpen = true;
        }

        /// <summary>
        /// 菜单项单击事件
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Tag "1" selects RSEntity.SpiltTitle, and any other tag, including none, selects
            // RSEntity.NoSpiltTitle. The value is shown as a check mark and saved, and
            // PcConvertWeb reads it on its next run.
            string flag1 = (sender as MenuItem).Tag as string;
            if (flag1 == "1")
            {
                flag1 = RSEntity.SpiltTitle;
            }
            else
            {
                flag1 = RSEntity.NoSpiltTitle;
            }
            setMenuCheck(flag1);
            SettingBLL.CreateInstance().SaveSetting(SettingKeys.MobileDetailSet, flag1);
        }

        #region 方法
        /// <summary>
        /// 设置菜单选中项
        /// </summary>
        private void setMenuCheck(string tag)
        {
            // The two items act as a radio pair with exactly one checked: menuItem1 for
            // RSEntity.SpiltTitle, menuItem2 for anything else.
            if (tag == RSEntity.SpiltTitle)
            {
                menuItem1.IsChecked = true;
                menuItem2.IsChecked = false;
            }
            else
            {
                menuItem2.IsChecked = true;
                menuItem1.IsChecked = false;
            }
        }
        #endregion
        #endregion
        #region 商用模版
        #region 引用模版
        /// <summary>
        /// 引用模版
        /// </summary>
        private void UseTemplate_Click(object sender, ExecutedRoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.Alimo_UseTemplate_Click);
            // The command parameter is the template name. The view model's InputProductBasisData1
            // receives Datas and that name, and MobileDetailMethod receives its result.
            string name = e.Parameter as string;
            if (MessageBoxHelper.ConfirmYesNo(string.Format("确认引用{0}模版！", name)))
            {

                ThreadProxy.Execute(_viewModel.InputProductBasisData1, this.Datas, name, MobileDetailMethod);
            }
        }
        /// <summary>
        /// 手机描述异步方法
        /// </summary>
        private void MobileDetailMethod(ThreadProxyCallbackResult obj)
        {
            // Unlike PcCallbackMethod, a non-empty result is appended to the existing modules.
            // Each item is added as a Copy, so the returned objects are not shared.
            OnProgressMessage("");
            OnIsShowProgressBar(false);
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            var dt = obj.Result as List<ProductDetailNew>;
            if (dt.IsEmptyAndGreaterThanZero())
            {
                dt.ForEach(o =>
                {
                    _datas.Add(o.Copy());
                });
            }
        }
        #endregion
        /// <summary>
        /// 编辑商用模版
        /// </summary>
        private void optionUpdate_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.Alimo_OptionUpdate_Executed);
            string name = e.Parameter as string;
            // Templates are looked up by TempName. The first match opens in the editor, and a name
            // with no match shows a message instead.
            var deail = _viewModel.productBasis.MobilePhoneItems.Where(m => m.TempName == name).FirstOrDefault();
            if (deail != null)
            {
                var addNew = new AddMobilePhoneBasisData(deail) { Owner = Window.GetWindow(this) };
                addNew.SelectOnlineBankImage += viewImage_SelectImage;
                addNew.ShowDialog();
            }
            else
            {
                MessageBoxHelper.ShowMessage("请选择要编辑的手机描述模版！");
            }
        }

        /// <summary>
        /// 删除商用模版
        /// </summary>
        private void optionDel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.Alimo_OptionDel_Executed);
            string name = e.Parameter as string;
            var deail = _viewModel.productBasis.MobilePhoneItems.Where(m => m.TempName == name).FirstOrDefault();
            if (deail != null)
            {
                // Deletion asks for confirmation, then runs DeleteTemplate through
                // ThreadProxy.Execute and reports the outcome in DefaultCallBack.
                if (MessageBoxHelper.ConfirmYesNo(string.Format("确认删除{0}模版！", deail.TempName)))
                {
                    ThreadProxy.Execute(_viewModel.DeleteTemplate, deail, DefaultCallBack);
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("请选择要删除的产品模版！");
            }
        }

        /// <summary>
        /// 商用模版回调方法
        /// </summary>
        private void DefaultCallBack(ThreadProxyCallbackResult result)
        {
            // A null result shows nothing. Otherwise either the error message or a success message
            // is shown.
            if (result != null)
            {
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }
                else
                {
                    MessageBoxHelper.ShowMessage("操作成功");
                }
            }
        }

        /// <summary>
        /// 创建商用模版
        /// </summary>
        private void optionNew_Executed(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.Alimo_OptionNew_Executed);
            // Passing null opens the template editor for a new template.
            var addNew = new AddMobilePhoneBasisData(null) { Owner = Window.GetWindow(this) };
            addNew.SelectOnlineBankImage += viewImage_SelectImage;
            addNew.ShowDialog();
        }
        /// <summary>
        /// 创建商用模版
        /// </summary>
        private void SaveAsOption_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.Alimo_SaveAsOption_Click);
            SaveAsOptio();

        }

        /// <summary>
        /// 另存为商用模版
        /// </summary>
        private void SaveAsOptio()
        {
            string TemplateName = string.Empty;
            // Prompts for a name, and a cancelled prompt does nothing. A duplicate name asks
            // whether to try again; if confirmed, SaveAsOptio calls itself for a new prompt. A
            // unique name saves a copy of DisplayDatas with Guid.Empty.
            if (_viewModel.showInput("请输入手机描述模板名称", ref TemplateName))
            {
                if (_viewModel.productBasis.MobilePhoneItems.Any(m => m.TempName == TemplateName))
                {
                    if (MessageBoxHelper.Confirm("已存在相同描述模板名称，无法保存"))
                    {
                        SaveAsOptio();
                    }
                }
                else
                {
                    _viewModel.SaveAsMobileDetail(TemplateName, this.DisplayDatas.ToList(), Guid.Empty);
                }
            }
        }
        #endregion
        #region 官方营销
        /// <summary>
        /// 引用模块内容
        /// </summary>
        private void Reference_Click(object sender, RoutedEventArgs e)
        {
            // The clicked hyperlink's DataContext is the marketing module. Its HTML is built
            // through ThreadProxy.Execute with the current DetailType and handled in
            // CreateModuleHtmlCallBackMethod.
            var addNew = ((System.Windows.Documents.Hyperlink)e.Source).DataContext as MarketingModuleNew;
            OnIsShowProgressBar(true);
            OnProgressMessage("正在引用模块....");
            ThreadProxy.Execute(CreateModuleHtml, addNew, this.DetailType, CreateModuleHtmlCallBackMethod);

        }


        /// <summary>
        /// 回调方法
        /// </summary>
        private void CreateModuleHtmlCallBackMethod(ThreadProxyCallbackResult obj)
        {
            // Only the bar is hidden here; the progress message set by Reference_Click is not
            // cleared.
            OnIsShowProgressBar(false);
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            var dataSource = obj.Result.ToString();

            // For MobileDetail the HTML is parsed into modules, with split titles off, and
            // appended. For any other type it is appended whole as one rich text module. Each
            // append raises CollectionChanged, so Datas is updated.
            if (this.DetailType == DetailType.MobileDetail)//手机类型
            {

                var detail = JSON.GTA.Ali.BLL.DetailHtmlAnalysis.GetMobileDetails(dataSource, JSON.GTA.Ali.Entity.DetailExtractType.Text, 0, 0, true);
                if (detail.IsEmptyAndGreaterThanZero())
                {
                    var FlagName = JSON.GTA.Ali.Entity.DeTailLocale.mobileDescribeConvert(detail, false);
                    if (FlagName.IsEmptyAndGreaterThanZero())
                    {
                        foreach (var file in FlagName)
                        {
                            _datas.Add(file);
                        }
                    }


                }
            }
            else//web 用途描述
            {
                _datas.Add(new ProductDetailNewForHtml { Contents = dataSource });

            }
        }

        /// <summary>
        /// 创建模块内容
        /// </summary>
        public string CreateModuleHtml(MarketingModuleNew selectItems, DetailType detailType)
        {
            // Concatenating with string.Empty turns a null from CreateModuleHtmlNew into an empty
            // string, so the callback's Result.ToString() gets a string. The second argument is
            // false, and the third is true only for MobileDetail.
            return string.Empty + _viewModel.moduleBLL.CreateModuleHtmlNew(selectItems, false,detailType == DetailType.MobileDetail);

        }

        /// <summary>
        /// 编辑动态产品模块
        /// </summary>
        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            // The module editor opens for the clicked module with an edit title. View-model data
            // reloads only when the dialog returns true.
            var marketingModule = ((System.Windows.Documents.Hyperlink)e.Source).DataContext as MarketingModuleNew;
            var show = ProductsManageViewModel.AddModuleNewShowDialog(_viewModel.CurrentShop, MarketingModuleBLL.CreateInstances(_viewModel.CurrentShop), marketingModule);
            show.Title = "修改 - 营销模块";
            show.Owner = Window.GetWindow(this);
            //添加新模块
            if (show.ShowDialog().Value)
            {
                _viewModel.LoadData();
            }
        }
        /// <summary>
        /// 营销模块窗体
        /// </summary>
        private void Marketing_Executed(object sender, RoutedEventArgs e)
        {
            //添加新模块
            if (ProductsManageViewModel.AddModuleNewShowDialog(_viewModel.CurrentShop, MarketingModuleBLL.CreateInstances(_viewModel.CurrentShop), null).ShowDialog().HasValue)
            {
                // The same editor opens for a new module, and ModuleLoadData runs when
                // ShowDialog's result has a value.
                _viewModel.ModuleLoadData();
            }
        }


        #endregion


    }
}
