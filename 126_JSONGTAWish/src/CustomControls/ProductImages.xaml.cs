/*
 * Shows and edits a product's images through a ProductImagesViewModel, which the control creates
 * and sets as its own Content. The Product property hands the product to that view model. Dragging
 * one image onto another passes the two items to the view model's Drop. Context menus save, copy
 * or delete an image, and a routed command toggles the watermark on local image files. SelectImage
 * subscriptions are forwarded to the view model's SelectImages event.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using JSON.GTA.Wish.ViewModels;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JSON.GTA.Wish.CustomControls
{
    /// <summary>
    /// ProductImages.xaml 的交互逻辑
    /// </summary>
    public partial class ProductImages : UserControl
    {
        private ProductImagesViewModel _viewModel;

        public ProductImages()
        {
            // MessageBoxHelper.Confirm is passed to the view model as a callback.
            _viewModel = new ProductImagesViewModel(MessageBoxHelper.Confirm);

            InitializeComponent();

            // Set after InitializeComponent, so the view model replaces any content the XAML
            // assigned.
            base.Content = _viewModel;
        }


        /// <summary>
        /// Handlers are attached to the view model's event, so the view model raises them, not this
        /// control.
        /// </summary>
        public event EventHandler<SelectImageEventArgs> SelectImage
        {
            add
            {
                _viewModel.SelectImages += value;
            }
            remove
            {
                _viewModel.SelectImages -= value;
            }
        }



        #region Product

        /// <summary>
        /// Has no default value; the callback forwards each new value, null included, to the view
        /// model.
        /// </summary>
        public static readonly DependencyProperty ProductProperty = DependencyProperty.Register("Product", typeof(Entity.WishProduct), typeof(ProductImages), new PropertyMetadata(OnProductChanged));

        public Entity.WishProduct Product
        {
            get { return (Entity.WishProduct)GetValue(ProductProperty); }
            set { SetValue(ProductProperty, value); }
        }

        private static void OnProductChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as ProductImages;

            control.UpdataImagesViewModel(e.NewValue as Entity.WishProduct);
        }

        private void UpdataImagesViewModel(Entity.WishProduct product)
        {
            _viewModel.Product = product;
        }

        #endregion

        /// <summary>
        /// The drag data is the ProductImageItem that Image_MouseDown placed from the image's Tag,
        /// and the target is the dropped-on image's DataContext. Drop runs only when both resolve
        /// to items.
        /// </summary>
        private void Image_Drop(object sender, DragEventArgs e)
        {
            var fromImage = e.Data.GetData(typeof(ProductImageItem)) as ProductImageItem;

            var toImage = ((GTA.Controls.Image)sender).DataContext as ProductImageItem;

            if (fromImage != null && toImage != null)
            {
                _viewModel.Drop(fromImage, toImage);
            }
        }

        private void ImageSaveAs_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;

            var menu = menuItem.Parent as ContextMenu;

            // The menu's Tag carries the image address as a string.
            var img = menu.Tag as string;

            ImageUtility.SaveAs(img);
        }

        private void CopyText_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;

            var menu = menuItem.Parent as ContextMenu;

            var img = menu.Tag as string;

            ClipboardUtility.SetText(img);
        }

        /// <summary>
        /// Each item is enabled only when the view model has a selected item whose value has a
        /// non-blank ImageUri.
        /// </summary>
        private void ContextMenu_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var contextMenu = sender as ContextMenu;

            for (int i = 0; i < contextMenu.Items.Count; i++)
            {
                var menuItem = contextMenu.ItemContainerGenerator.ContainerFromIndex(i) as MenuItem;

                var item = this._viewModel.SelectedItem;

                menuItem.IsEnabled = item != null && !string.IsNullOrWhiteSpace(item.Value?.ImageUri);
            }
        }

        /// <summary>
        /// Items are enabled only when the menu's Tag holds a non-blank image address.
        /// </summary>
        private void MainContextMenu_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var contextMenu = sender as ContextMenu;

            var img = contextMenu.Tag as string;

            for (int i = 0; i < contextMenu.Items.Count; i++)
            {
                var menuItem = contextMenu.ItemContainerGenerator.ContainerFromIndex(i) as MenuItem;

                menuItem.IsEnabled = !string.IsNullOrWhiteSpace(img);
            }
        }

        /// <summary>
        /// Only file URIs can be watermarked. The shop's watermark setting is checked first, then
        /// IsWatermark is flipped, and the image is assigned back to MainImage or to the matching
        /// Items entry. A web address shows a message, and any exception is shown as its message.
        /// Either way the finally block resets the checkbox to the image's real IsWatermark state,
        /// so a failed toggle leaves it unchecked or checked as before.
        /// </summary>
        private void ToggleWatermark_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var img = e.Parameter as Entity.WishProductImage;
            try
            {
                var uri = new Uri(img.ImageUri);
                if (uri.IsFile)
                {
                    ControlLibrary.WatermarkSetting.CheckIsSetting(AppContext.CurrentShop, this);

                    img.IsWatermark = !img.IsWatermark;

                    if (_viewModel.Product?.MainImage != null && _viewModel.Product.MainImage.ImageUri == img.ImageUri)
                        this.Product.MainImage = img;

                    if (_viewModel.Product?.ExtraImage != null && _viewModel.Product.ExtraImage.Any(m => m.ImageUri == img.ImageUri))
                        _viewModel.Items.First(m => m.Value?.ImageUri == img.ImageUri).Value = img;
                }
                else
                {
                    MessageBoxHelper.ShowMessage("网络图片不能加水印！");
                }
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
            }
            finally
            {
                var cb = e.OriginalSource as CheckBox;

                if (cb != null)
                {
                    cb.IsChecked = img.IsWatermark;
                }
            }
        }


        private void ToggleWatermark_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command is enabled only when its parameter is a WishProductImage.
            e.CanExecute = e.Parameter is Entity.WishProductImage;
        }

        /// <summary>
        /// Starts a move drag carrying the image's Tag, which Image_Drop reads back as a
        /// ProductImageItem.
        /// </summary>
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                var img = sender as GTA.Controls.Image;

                if (img.Tag != null)
                {
                    DragDrop.DoDragDrop(img, img.Tag, DragDropEffects.Move);
                }
            }
        }

        /// <summary>
        /// The delete menu item and RemoveImage_Executeds both remove the image through the view
        /// model. This one takes the item from the menu item's Tag, the other from the command
        /// parameter.
        /// </summary>
        private void DeleteImage_Click(object sender, RoutedEventArgs e)
        {
            var menu = (sender as MenuItem);

            var theImg = menu.Tag as ProductImageItem;

            if (theImg != null)
            {
                _viewModel.RemoveImg(theImg);
            }
        }


        private void RemoveImage_Executeds(object sender, ExecutedRoutedEventArgs e)
        {
            var img = e.Parameter as ProductImageItem;

            if (img != null)
            {
                _viewModel.RemoveImg(img);
            }
        }

    }
}
