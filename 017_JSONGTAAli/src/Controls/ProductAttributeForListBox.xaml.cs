/*
 * Shows an AliProductAttribute2ForListBox through combo boxes whose items pass through a
 * CollectionViewSource filter, and saves a per-category list of visible brands in a text file.
 * _fileName holds a {0} placeholder that CategoryId fills in. Brand items are filtered against
 * that file, and the Hyperlink_Click dialog rewrites it. Other items are filtered by the text in
 * the search box. A combo box selection triggers lazy loading of child attributes and updates the
 * static IsSame flag. RefreshBarndsCollection re-runs the filter after the file or the search text
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using JSON.GTA.Entity;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// ProductAttributeForListBox.xaml 的交互逻辑
    /// </summary>
    public partial class ProductAttributeForListBox : UserControl
    {
        #region Property Register

        /// <summary>
        /// Defaults to 0. Each change formats _fileName with the new id.
        /// </summary>
        public static readonly DependencyProperty CategoryIdProperty = DependencyProperty.Register("CategoryId", typeof(long), typeof(ProductAttributeForListBox), new PropertyMetadata(0L, OnCategoryIdChanged));

        public long CategoryId
        {
            get { return (long)GetValue(CategoryIdProperty); }
            set { SetValue(CategoryIdProperty, value); }
        }

        static void OnCategoryIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ProductAttributeForListBox t = (ProductAttributeForListBox)d;
            t.OnCategoryIdChanged((long)e.NewValue);
        }

        void OnCategoryIdChanged(long s)
        {
            // Fills the {0} in the file name with the category id; for example, category 42 gives
            // Brand_42.txt.
            this._fileName = string.Format(this._fileName, s);
        }

        public static readonly DependencyProperty CaptureInfoProperty = DependencyProperty.Register("CaptureInfo", typeof(CaptureMappingSingle), typeof(ProductAttributeForListBox), new PropertyMetadata(null));

        public CaptureMappingSingle CaptureInfo
        {
            get { return (CaptureMappingSingle)GetValue(CaptureInfoProperty); }
            set { SetValue(CaptureInfoProperty, value); }
        }

        public static readonly DependencyProperty IsVisibilityRefreshBrandProperty = DependencyProperty.Register("IsVisibilityRefreshBrand", typeof(bool), typeof(ProductAttributeForListBox), new PropertyMetadata(true));

        /// <summary>
        /// IsSame is static, so every instance of this control shares one value; the last combo box
        /// selection with parent Id 2 sets it.
        /// </summary>
        public static bool IsSame { get; set; }

        public bool IsVisibilityRefreshBrand
        {
            get { return (bool)GetValue(IsVisibilityRefreshBrandProperty); }
            set { SetValue(IsVisibilityRefreshBrandProperty, value); }
        }

        public static readonly DependencyProperty BrandProperty = DependencyProperty.Register("Brand", typeof(string), typeof(ProductAttributeForListBox), new PropertyMetadata(null, OnBrandChanged));

        public string Brand
        {
            get { return (string)GetValue(BrandProperty); }
            set { SetValue(BrandProperty, value); }
        }

        static void OnBrandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        #endregion Property Register

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ProductAttributeForListBox"/> class.
        /// </summary>
        public ProductAttributeForListBox()
        {
            this.InitializeComponent();
        }
        #endregion Constructor

        #region Public Properties

        /// <summary>
        /// The field initializer runs before any property callback, so the placeholder exists by
        /// the time OnCategoryIdChanged runs.
        /// </summary>
        private string _fileName = Path.Combine(AppUtility.SettingsBrandPath, @"Brand_{0}.txt");

        public static readonly DependencyProperty AttributeProperty = DependencyProperty.Register("Attribute", typeof(AliProductAttribute2ForListBox), typeof(ProductAttributeForListBox), new PropertyMetadata(default(AliProductAttribute2ForListBox)));

        public AliProductAttribute2ForListBox Attribute
        {
            get { return (AliProductAttribute2ForListBox)GetValue(AttributeProperty); }
            set { SetValue(AttributeProperty, value); }
        }

        #endregion Public Properties

        #region Event Handlers

        /// <summary>
        /// Handles the SelectionChanged event of the ComboBox controls.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs" /> instance containing the event data.</param>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cbox = (ComboBox)sender;
            AliProductAttributeValue2 value = cbox.SelectedItem as AliProductAttributeValue2;
            IProductAttributeControl control;

            // Child attributes are loaded once for each value: only while IsLoaded is false, and
            // only if an IProductAttributeControl can be found from the combo box.
            if (value != null && !value.IsLoaded && ControlLibrary.ControlExpand.TryFindElement<IProductAttributeControl>(cbox, out control))
            {
                control.LoadChildAttributes(value);
            }
            // For values whose parent attribute has Id 2, IsSame is false when Names is null.
            // Otherwise it is true only when the composed text and Brand are both non-blank and
            // the text contains Brand.
            if (value != null && value.ParentAttribute.Id == 2)
            {
                IsSame = value.Names != null;
                if (value.Names != null)
                {
                    // Composes "NameEn(NameCn)"; for example, NameEn "Acme" with Brand "Acme"
                    // gives true. The match is case-sensitive.
                    string s_brand = value.Names?.NameEn + "(" + value.Names?.NameCn + ")";
                    IsSame = !string.IsNullOrWhiteSpace(s_brand) && !string.IsNullOrWhiteSpace(Brand) && s_brand.Contains(Brand);
                }

            }
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // The attribute comes from the Tag of the clicked Hyperlink; any other Tag leaves the
            // click with no effect.
            AliProductAttribute2ForListBox attr = ((Hyperlink)e.Source).Tag as AliProductAttribute2ForListBox;

            if (attr != null)
            {
                string[] strVal = AppUtility.ReadFileForTxt(_fileName);
                // If the file cannot be read (null), every value starts as checked. Otherwise only
                // values whose ToString text is in the file are checked.
                List<AliProductAttributeValue2> Selected = strVal == null ? attr.Values?.ToList() : attr.Values?.Where(m => strVal.Contains(m.ToString())).ToList();

                var brands = Selected;

                string filter = "显示或隐藏" + "品牌";

                if (attr.Values != null)
                {
                    var b_selected = ControlLibrary.ShowHideConfig.ShowDialog(filter, new ObservableCollection<AliProductAttributeValue2>(attr.Values), new ObservableCollection<AliProductAttributeValue2>(brands), Window.GetWindow(this), false);

                    if (b_selected != null)
                    {
                        // A null dialog result leaves the file unchanged. Otherwise the file is
                        // replaced with the ToString text of the values the user chose.
                        AppUtility.SaveFileForTxt(_fileName, b_selected.Select(m => m.ToString()).ToArray());
                    }

                    // Refreshes even when nothing was saved, so the brand list again matches the
                    // file.
                    this.RefreshBarndsCollection();
                }
                else
                {
                    ControlLibrary.MessageBoxHelper.ShowMessage("没有更多品牌!");
                }
            }
        }

        public void RefreshBarndsCollection()
        {
            // FindResource needs a resource named BarndsCollection; the null checks only cover a
            // missing View. Refresh runs CollectionViewSource_Filter again for each item.
            CollectionViewSource barndsCollection = (CollectionViewSource)this.FindResource("BarndsCollection");
            barndsCollection?.View?.Refresh();
        }

        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            var s = e.Item as AliProductAttributeValue2;
            AliProductAttribute2ForListBox att = s?.ParentAttribute as AliProductAttribute2ForListBox;
            if (s != null)
            {
                // Items whose parent display name is 品牌 (the word also used in the dialog title)
                // are filtered by the saved file rather than by the search text.
                if (s.ParentAttribute.DisplayName == "品牌")
                {
                    string[] brands = AppUtility.ReadFileForTxt(_fileName);
                    string item = e.Item.ToString();
                    if (brands != null)
                    {
                        // An item is kept if it is in the file, is the 请选择 placeholder, or is the
                        // current selection, so the chosen brand stays visible. With no file,
                        // Accepted keeps its default.
                        e.Accepted = brands.Contains(item) || item == "请选择" || item == att?.SelectedItem.ToString();
                    }
                }
                else
                {
                    string item = e.Item.ToString();
                    if (!string.IsNullOrWhiteSpace(this.search) && !string.IsNullOrWhiteSpace(item))
                    {
                        // Matching ignores case and looks for the search text anywhere in the
                        // item; for example, "ab" matches "XAbY". The placeholder and the current
                        // selection always stay.
                        e.Accepted = item.ToUpper().Contains(this.search.ToUpper()) || item == "请选择" || item == att?.SelectedItem.ToString();
                    }
                    else
                    {
                        e.Accepted = true;
                    }
                }
            }
        }

        /// <summary>
        /// Holds the search box text that CollectionViewSource_Filter reads; null or blank text
        /// shows every non-brand item.
        /// </summary>
        private string search = null;

        private void Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            search = ((TextBox)sender).Text;
            // Each keystroke re-runs the filter over the collection.
            RefreshBarndsCollection();
        }

        private void HyperlinkT_Click(object sender, RoutedEventArgs e)
        {
            // Calls RefreshAttributeExecuted1 on a new ProductAttributeControl with this control's
            // CategoryId, then disables the clicked link.
            var ctrl = new ProductAttributeControl();
            ctrl.RefreshAttributeExecuted1(CategoryId);
            ((Hyperlink)sender).IsEnabled = false;
        }

        #endregion Event Handlers
    }
}
