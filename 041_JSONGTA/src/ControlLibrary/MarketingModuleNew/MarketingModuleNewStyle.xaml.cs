/*
 * Shows one marketing module, given in Data, with its products, and lets the user edit the product
 * list in place. Dragging one product's image onto another swaps their places. Each product can
 * also get a new online image, open its detail page or be removed, and title and URL texts switch
 * between a read-only TextBlock and an editing TextBox. Every list change builds a new array and
 * assigns it to Data.MarketingProduct instead of editing the old one. IsPreview, FontSize1 and
 * Margin1 are dependency properties with defaults true, 12 and (20,5,20,5).
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using JSON.GTA.API.Contract;
using JSON.GTA.Utilities;
using JSON.GTA.Controls;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.ControlLibrary.MarketingModuleNew
{
    /// <summary>
    /// MarketingModuleNewStyle.xaml 的交互逻辑
    /// </summary>
    public partial class MarketingModuleNewStyle
    {
        public MarketingModuleNewStyle()
        {
            InitializeComponent();
        }

        public bool IsPreview
        {
            get { return (bool)GetValue(IsPreviewProperty); }
            set { SetValue(IsPreviewProperty, value); }
        }
        public double FontSize1
        {
            get { return (double)GetValue(FontSize1Property); }
            set { SetValue(FontSize1Property, value); }
        }
        public Thickness Margin1
        {
            get { return (Thickness)GetValue(Margin1Property); }
            set { SetValue(Margin1Property, value); }
        }
        /// <summary>
        /// The module shown; Drag and Remove_Click replace its MarketingProduct array, so it must
        /// be set before they run.
        /// </summary>
        public JSON.GTA.API.Contract.MarketingModuleNew Data
        {
            get { return (JSON.GTA.API.Contract.MarketingModuleNew)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }
        // Using a DependencyProperty as the backing store for IsPreview.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsPreviewProperty =
            DependencyProperty.Register("IsPreview", typeof(bool), typeof(MarketingModuleNewStyle), new PropertyMetadata(true));

        // Using a DependencyProperty as the backing store for FontSize1.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty FontSize1Property =
            DependencyProperty.Register("FontSize1", typeof(double), typeof(MarketingModuleNewStyle), new PropertyMetadata(12D));

        // Using a DependencyProperty as the backing store for Margin1.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty Margin1Property =
            DependencyProperty.Register("Margin1", typeof(Thickness), typeof(MarketingModuleNewStyle), new PropertyMetadata(new Thickness(20, 5, 20, 5)));

        // Using a DependencyProperty as the backing store for Data.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(JSON.GTA.API.Contract.MarketingModuleNew), typeof(MarketingModuleNewStyle),new PropertyMetadata(null));

        /// <summary>
        /// Starts a move drag whose payload is the image's DataContext, the product, which
        /// ListBoxItem_Drop reads back by type.
        /// </summary>
        private void ListBoxItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                if (sender is System.Windows.Controls.Image)
                {
                    System.Windows.Controls.Image original = sender as System.Windows.Controls.Image;

                    // DoDragDrop blocks until the drop has finished or been cancelled.
                    DragDrop.DoDragDrop(original, original.DataContext, DragDropEffects.Move);
                }
            }
        }
        private void ListBoxItem_Drop(object sender, DragEventArgs e)
        {
            // The payload is read by type; data of any other kind gives null, and the drop does
            // nothing.
            MarketingProductNew data = e.Data.GetData(typeof(MarketingProductNew)) as MarketingProductNew;
            // The drop target can be a Border or an Image whose DataContext is the target product;
            // both cases go to Drag.
            if (sender is Border)
            {
                MarketingProductNew dropData = (sender as Border).DataContext as MarketingProductNew;
                if (data != null && dropData != null)
                {
                    Drag(data, dropData);
                }
            }
            else if (sender is System.Windows.Controls.Image)
            {
                MarketingProductNew dropData = (sender as System.Windows.Controls.Image).DataContext as MarketingProductNew;
                if (data != null && dropData != null)
                {
                    Drag(data, dropData);
                }
            }
        }
        /// <summary>
        /// Swaps two products rather than shifting the ones between them. For example, dropping C
        /// onto A in [A, B, C] gives index 0 and oldIndex 2, and the result is [C, B, A].
        /// </summary>
        public void Drag(MarketingProductNew dragData,MarketingProductNew targetData)
        {
            if (dragData != targetData)
            {
                List<MarketingProductNew> list = Data.MarketingProduct.ToList();
                int index = list.IndexOf(targetData);
                int oldIndex = list.IndexOf(dragData);
                list[index] = dragData;
                list[oldIndex] = targetData;
                // A new array is assigned instead of changing the old one, so the new order is set
                // on Data as a new reference.
                Data.MarketingProduct = list.ToArray();
            }
        }


        private void ReplaceImage_Click(object sender, RoutedEventArgs e)
        {
            MarketingProductNew tag = (sender as Hyperlink).Tag as MarketingProductNew;
            IEnumerable<Uri> images;
            if (SelectImageHelper.SelectOnlineImages(out images, true))
            {
                // Only the first chosen image's address is used, and it is stored on the product
                // whose link was clicked.
                IEnumerable<string> paths = images.Select(item => item.AbsoluteUri);
                string path = paths.FirstOrDefault();
                tag.ImageUrl = path;
            }
        }

        private void Open_Click(object sender, RoutedEventArgs e)
        {
            MarketingProductNew tag = (sender as Hyperlink).Tag as MarketingProductNew;
            // The product id is formatted into a detail-page link; a null href opens nothing.
            string href = WebUtility.GetHref(HrefFormats.ProductDetails, tag.ProductID.ToString());
            if (href != null)
            {
                WebUtility.OpenUrl(href);
            }
        }
        

        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            MarketingProductNew product = (sender as ImageButton).DataContext as MarketingProductNew;
            List<MarketingProductNew> list = Data.MarketingProduct.ToList();
            // List.Remove drops only the first matching entry, and a product not in the list
            // leaves it unchanged.
            list.Remove(product);
            Data.MarketingProduct = list.ToArray();
        }

        #region 标题,Url文本框事件处理
        /// <summary>
        /// Clicking the read-only text hides it and shows the TextBox held in its Tag, with the
        /// caret after the existing text.
        /// </summary>
        private void TextBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            (sender as TextBlock).Visibility = Visibility.Collapsed;
            TextBox text_Box = (sender as TextBlock).Tag as TextBox;
            text_Box.Visibility = Visibility.Visible;
            text_Box.Focusable = true;
            text_Box.CaretIndex = text_Box.Text.Length;            
        }
       
        /// <summary>
        /// Does the reverse: hides the TextBox and shows the TextBlock held in its Tag, so each
        /// pair's Tags must point at each other.
        /// </summary>
        private void _textBox_FocusableChanged(object sender, RoutedEventArgs e)
        {
            (sender as TextBox).Visibility = Visibility.Collapsed;
            ((sender as TextBox).Tag as TextBlock).Visibility = Visibility.Visible;
        }
        #endregion




    }
}
