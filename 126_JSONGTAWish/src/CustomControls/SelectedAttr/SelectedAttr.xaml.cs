/*
 * Code-behind for a user control that edits a product's size and color attribute values. Setting
 * Product builds a new SelectedAttrViewModels, makes it the grid's DataContext and preselects the
 * "Size" attribute. Later changes to Variants only ask that view model to reinitialize. Button,
 * batch-dialog, inline-edit and SKU-mapping handlers all feed values into the view model and
 * regenerate variants, so Product must be assigned before any of them run, or ViewModel is null.
 */
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Wish.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using JSON.GTA.CaptureData.Controls;

namespace JSON.GTA.Wish.CustomControls.SelectedAttr
{
    /// <summary>
    /// SelectAttr.xaml 的交互逻辑
    /// </summary>
    public partial class SelectedAttr : System.Windows.Controls.UserControl
    {
        public static readonly DependencyProperty VariantsProperty =
           DependencyProperty.Register("Variants", typeof(WishProductVariants[]), typeof(SelectedAttr), new PropertyMetadata(new PropertyChangedCallback(OnVariantsPropertyChange)));

        public SelectedAttr()
        {
            InitializeComponent();
        }

        public WishProductVariants[] Variants
        {
            get { return (WishProductVariants[])GetValue(VariantsProperty); }
            set { SetValue(VariantsProperty, value); }
        }

        /// <summary>
        /// If Variants is set before Product, no view model exists yet, and the change is silently
        /// skipped.
        /// </summary>
        private static void OnVariantsPropertyChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sa = (SelectedAttr)d;
            if (null != sa.ViewModel)
            {
                sa.ViewModel.AgainInitialize(null,EventArgs.Empty);
            }
        }

        public static readonly DependencyProperty ProductProperty =
            DependencyProperty.Register("Product", typeof(WishProduct), typeof(SelectedAttr), new PropertyMetadata(new PropertyChangedCallback(OnProductChange)));

        public WishProduct Product
        {
            get { return (WishProduct)GetValue(ProductProperty); }
            set
            {
                SetValue(ProductProperty, value);
            }
        }

        private static void OnProductChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sa = (SelectedAttr)d;
            // Every Product change discards the previous view model and any unsaved selections in
            // it, then rebinds the grid to the new one.
            sa.mainGrid.DataContext = sa.ViewModel = new SelectedAttrViewModels(e.NewValue as WishProduct);

            // SelectedAttr becomes null when SizeAttrsSource has no entry named "Size".
            sa.ViewModel.SelectedAttr = sa.ViewModel.SizeAttrsSource.FirstOrDefault(s => s.AttrName == "Size");
        }

        /// <summary>
        /// Stays null until Product is first assigned, yet every handler below dereferences it.
        /// </summary>
        public SelectedAttrViewModels ViewModel { private set; get; }

        private void AddSizeAtrtValue_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag carries the typed value. It is cleared only when the view model
            // accepts the value, so rejected input stays visible for correction.
            string cnt = (sender as Button).Tag as string;
            if (ViewModel.AddSizeAtrtValue(cnt))
            {
                (sender as Button).Tag = string.Empty;
            }
        }

        private void AddColorAttr_Click(object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;
            string cnt = button.Tag as string;
            if (ViewModel.AddColorAtrtValue(cnt))
            {
                button.Tag = string.Empty;
            }
        }

        /// <summary>
        /// Any key press opens the drop-down whenever Text is non-null, which includes an empty
        /// string.
        /// </summary>
        private void ComboBox_KeyDown(object sender, KeyEventArgs e)
        {
            ComboBox cb = (ComboBox)sender;

            if (cb.Text != null)
            {
                cb.IsDropDownOpen = true;
            }
        }

        private void Batch_Click(object sender, RoutedEventArgs e)
        {
            var f = new ControlLibrary.BatchModifying();
            // The batch dialog must be confirmed and return a non-empty array, or nothing is
            // added.
            if (f.ShowDialog() == true && f.contentText != null && f.contentText.Length > 0)
            {

                foreach (var item in f.contentText)
                {
                    // Each line is tried on its own, so a failing value shows one message while
                    // the rest are still added. The accept/reject result of AddSizeAtrtValue is
                    // ignored here.
                    try
                    {
                        if (item != null)
                        {
                            this.ViewModel.AddSizeAtrtValue(item);
                        }

                    }
                    catch (Exception)
                    {
                        ControlLibrary.MessageBoxHelper.ShowMessage("添加错误");
                    }
                }

            }
        }

        private void BatchColor_Click(object sender, RoutedEventArgs e)
        {
            var f = new ControlLibrary.BatchModifying();
            if (f.ShowDialog() == true && f.contentText != null && f.contentText.Length > 0)
            {

                foreach (var item in f.contentText)
                {
                    try
                    {
                        if (item != null)
                        {
                            this.ViewModel.AddColorAtrtValue(item);
                        }

                    }
                    catch (Exception)
                    {
                        ControlLibrary.MessageBoxHelper.ShowMessage("添加错误");
                    }
                }

            }
        }

        /// <summary>
        /// Any checkbox click rebuilds the variants from the current checked values.
        /// </summary>
        private void WishCheckBox_MyClick(object sender, RoutedEventArgs e)
        {
            ViewModel.GenerateVariants();
        }

        /// <summary>
        /// The hyperlink's Tag is the ProductAttrValue being edited, and setting IsEditor switches
        /// that row into edit mode.
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            (((Hyperlink)sender).Tag as ProductAttrValue).IsEditor = true;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Save copies the edited DisPlayValue into Value and then regenerates the variants, so
            // the new text reaches the variants only at this point.
            ProductAttrValue attrValue = (((Hyperlink)sender).Tag as ProductAttrValue);
            attrValue.IsEditor = false;
            attrValue.Value = attrValue.DisPlayValue;
            ViewModel.GenerateVariants();
        }

        /// <summary>
        /// Cancel only leaves edit mode and leaves DisPlayValue as it was edited.
        /// </summary>
        private void Canle_Click(object sender, RoutedEventArgs e)
        {
            (((Hyperlink)sender).Tag as ProductAttrValue).IsEditor = false;
        }

        private void CaptureMappingSkuMultipleControl_CaptureSkuMappingWindowShowDialog(object sender, EventArgs e)
        {
            // The mapping window reports which target attribute was mapped: "颜色" (color) or "尺码"
            // (size). Any other name does nothing.
            var scr = sender as SkuCongruentRelationship;
            if (scr.TargeAttrName == "颜色")
            {
                // The color branch starts from an empty list, so the existing color values are
                // replaced wholly by the mapped source values, each checked. Repeated source
                // values collapse into one entry.
                List<ProductAttrValue> allList = new List<ProductAttrValue>();
                if (scr.SourceValues.IsEmptyAndGreaterThanZero())
                {
                    foreach (var item in scr.SourceValues)
                    {
                        if (allList.Contains(i => i.Value == item))
                        {
                            allList.FirstOrDefault(i => i.Value == item).IsCheck = true;
                        }
                        else
                        {
                            ProductAttrValue value = new ProductAttrValue(ViewModel.FrequentColorAttr)
                            {
                                Value = item,
                                DisPlayValue = item,
                                IsCheck = true,
                                IsUserIncrease = true
                            };
                            allList.Add(value);
                        }
                    }
                }
                // If the source list fails the check above, the colors become an empty array
                // before the variants are regenerated.
                this.ViewModel.FrequentColorAttr.AttrValue = allList.ToArray();
                ViewModel.GenerateVariants();
            }
            else if (scr.TargeAttrName == "尺码")
            {
                // The size branch keeps the current size values but unchecks them first. For
                // example, with existing S and M and source ["M","L"], the result is S unchecked,
                // M checked and L added as a new checked entry.
                List<ProductAttrValue> allList = new List<ProductAttrValue>();
                foreach (var item in ViewModel.SelectedAttr.AttrValue)
                {
                    item.IsCheck = false;
                    allList.Add(item);
                }
                if (scr.SourceValues.IsEmptyAndGreaterThanZero())
                {
                    foreach (var item in scr.SourceValues)
                    {
                        if (allList.Contains(i => i.Value == item))
                        {
                            allList.FirstOrDefault(i => i.Value == item).IsCheck = true;
                        }
                        else
                        {
                            ProductAttrValue value = new ProductAttrValue(ViewModel.SelectedAttr)
                            {
                                Value = item,
                                DisPlayValue = item,
                                IsUserIncrease = true,
                                IsCheck = true,
                                IsCommon = true
                            };
                            allList.Add(value);
                        }
                    }
                }
                // Unlike the color branch, this only assigns SelectedAttrSize and does not call
                // GenerateVariants itself.
                ViewModel.SelectedAttrSize = allList.ToArray();
            }
        }
    }
}
