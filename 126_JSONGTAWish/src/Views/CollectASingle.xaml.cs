/*
 * A three-step WPF dialog that turns one captured product into a saved draft for an online shop.
 * Step one edits the main images and picks a basic-data template, step two matches SKU properties,
 * and step three shows the final data and saves it. The code-behind tracks the visible step in
 * currentVisibilityLayer, switches panel and button visibility, and points
 * viewModel.CaptureDataSelect at the matching CaptureDatas entry. Slow view-model work runs
 * through ThreadProxy.Execute, with IsWaiting set before the call and cleared in a callback. After
 * the template editor dialog adds or edits a template, the view model reloads the template list.
 */
using GTA.Collect.Model.CollectBox;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.Wish.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using ImageButton = JSON.GTA.ControlLibrary.ImageButton;
using ImageButtonType = JSON.GTA.ControlLibrary.SelectImageType;

namespace JSON.GTA.Wish.Views
{
    /// <summary>
    /// 采集单品
    /// </summary>
    public partial class CollectASingle : BaseWindow
    {
        /// <summary>
        /// The same instance is the DataContext, so the XAML bindings and these handlers share one
        /// state.
        /// </summary>
        private CollectASingleViewModel viewModel;
        /// <summary>
        /// Step number from 1 to 3. Going from 1 to 2 is counted only in setSkuAttrCallBack after
        /// success, going from 2 to 3 in NextStep_Click, and going back in PrviousStep_Click.
        /// </summary>
        private int currentVisibilityLayer;
        public CollectASingle(CaptureProduct capturePro, OnlineShop onlineShop, CaptureData.CaptureDelegate.CallBackDetailTemplates detailTemplates = null)
        {
            InitializeComponent();
            DataContext = viewModel = new CollectASingleViewModel(capturePro, onlineShop);
            currentVisibilityLayer = 1;//默认第一层已显示
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            // Passing null as the template opens the editor in add mode, while Editor_Click passes
            // the clicked row instead.
            var winAddProductBasisDataInteractive = new AddProductBasisDataInteractive(viewModel.OnlineShop, null);
            if (winAddProductBasisDataInteractive.ShowDialog() == true)
            {
                // The list is reloaded only when the dialog returns true, so a cancelled dialog
                // leaves it unchanged.
                viewModel.ProductBasisDatasLoad();
            }
        }

        private void Editor_Click(object sender, RoutedEventArgs e)
        {
            // The hyperlink's Tag carries the template row it was created for.
            var productBasisDataInteractive = (sender as Hyperlink).Tag as ProductBasisDataInteractive;
            var winAddProductBasisDataInteractive = new AddProductBasisDataInteractive(viewModel.OnlineShop, productBasisDataInteractive);
            if (winAddProductBasisDataInteractive.ShowDialog() == true)
            {
                viewModel.ProductBasisDatasLoad();
            }
        }

        private void DeleteTemplate_Click(object sender, RoutedEventArgs e)
        {
            var productBasisDataInteractive = (sender as Hyperlink).Tag as ProductBasisDataInteractive;
            try
            {
                // The reload and the success message happen only when Delete returns true; a false
                // result gives no feedback, and an exception is shown with its message.
                if (ProductBasisDataInteractive.Delete(productBasisDataInteractive, viewModel.OnlineShop))
                {
                    viewModel.ProductBasisDatasLoad();
                    MessageBoxHelper.ShowMessage("删除成功");
                }
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage("删除失败功", ex.Message, false);
            }
        }

        //添加图片
        private void AddImages(ImageButtonType type)
        {
            // The event args are built here only to carry the image type, the selected URIs and a
            // Cancel flag, which is set when the picker returns false.
            SelectImageUriEventArgs e = new SelectImageUriEventArgs(AppContext.CurrentShop, type);
            IEnumerable<Uri> uris;
            if (e.Type == ImageButtonType.LocalImage)
            {
                e.Cancel = !SelectImageHelper.SelectLocalImages(out uris, true, true, true);
            }
            else
            {
                e.Cancel = !SelectImageHelper.SelectOnlineImages(out uris, true);
            }
            e.Images = uris;
            // A null URI set is skipped, as is a cancelled selection.
            if (!e.Cancel && e.Images != null)
            {
                foreach (Uri uri in e.Images)
                {
                    // Each picked image is added by its absolute URI string.
                    AddMainImagesImg(uri.AbsoluteUri);
                }
            }

        }

        /// <summary>
        /// 添加图片
        /// </summary>
        /// <param name="imageurl">图片路径</param>
        private void AddMainImagesImg(string imageurl)
        {
            //创建新的串图item且绑定数据
            var img = WishProductImage.Create(imageurl);
            // Appends the new image to the view model's bound MainImages collection.
            viewModel.MainImages.AddForThread(img);
        }


        //添加产品图片
        private void Add_picture_Click(object sender, RoutedEventArgs e)
        {
            // The combo box index picks the image source: 0 opens the image editor, 1 picks local
            // files, 2 runs a keyword search, and any other index does nothing.
            var selectIndex = CB_ImageBtn.SelectedIndex;
            try
            {
                switch (selectIndex)
                {
                    case 0:
                        var imageOperationEditor = new ImageOperationEditor(viewModel);
                        if (imageOperationEditor.ShowDialog() == true)
                        {
                            viewModel.IsWaiting = true;
                            // The images chosen in the editor are copied to an array and handed to
                            // SetMianImage off the UI thread, and DefaultCallBack ends the wait.
                            ThreadProxy.Execute(viewModel.SetMianImage, imageOperationEditor.SelectImage.ToArray(), DefaultCallBack);
                        }
                        break;
                    case 1:
                        AddImages(ImageButtonType.LocalImage);
                        break;
                    case 2:
                        AddImages(ImageButtonType.KeyWordSearch);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Shared callback for setting and removing images. It always clears IsWaiting and shows
        /// the error message if the work failed.
        /// </summary>
        void DefaultCallBack(ThreadProxyCallbackResult obj)
        {
            viewModel.IsWaiting = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
        }


        //删除产品图片
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            if (listBox.SelectedItems.Count > 0)
            {
                viewModel.IsWaiting = true;
                // ToArray takes a copy of the current selection, so the background removal works
                // on a fixed list even if the ListBox selection changes later.
                ThreadProxy.Execute(viewModel.RemoveImage, listBox.SelectedItems.Cast<WishProductImage>().ToArray(), DefaultCallBack);
            }

        }

        //清空产品图片
        private void ClearImage_Click(object sender, RoutedEventArgs e)
        {
            // Runs directly on the UI thread without the wait indicator, unlike image removal.
            viewModel.MainImages.Clear();
        }

        private void TranslateAli_Click(object sender, RoutedEventArgs e)
        {
            viewModel.IsWaiting = true;
            viewModel.WaitMessage = "正在翻译标题和规格属性值...";
            // The callback resets the wait message and reports either the error or success.
            ThreadProxy.Execute(viewModel.TranslateAli, (obj) =>
            {
                viewModel.IsWaiting = false;
                viewModel.WaitMessage = "";
                if (obj.HasError)
                {
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                }
                else
                {
                    MessageBoxHelper.ShowMessage("翻译成功");
                }
            });
        }

        /// <summary>
        /// 上一步操作事件
        /// </summary>
        private void PrviousStep_Click(object sender, RoutedEventArgs e)
        {
            // Going back from step 2 restores the image-editing controls that setSkuAttrCallBack
            // hid. Going back from step 3 shows Next again and hides Save.
            switch (currentVisibilityLayer)
            {
                case 2:
                    _one.Visibility = Visibility.Visible;
                    _two.Visibility = Visibility.Collapsed;
                    btnPreviousStep.Visibility = Visibility.Collapsed;
                    Add_picture.Visibility = Visibility.Visible;
                    btnDeleteImg.Visibility = Visibility.Visible;
                    PictureSource.Visibility = Visibility.Visible;
                    btnClearImage.Visibility = Visibility.Visible;
                    CB_ImageBtn.Visibility = Visibility.Visible;
                    this.viewModel.CaptureDataSelect = viewModel.CaptureDatas[0];
                    break;
                case 3:
                    _three.Visibility = Visibility.Collapsed;
                    _two.Visibility = Visibility.Visible;
                    btnNextStep.Visibility = Visibility.Visible;
                    btnSave.Visibility = Visibility.Collapsed;
                    this.viewModel.CaptureDataSelect = viewModel.CaptureDatas[1];
                    break;
                default:
                    break;
            }
            currentVisibilityLayer--;
        }

        /// <summary>
        /// 下一步操作事件
        /// </summary>
        private void NextStep_Click(object sender, RoutedEventArgs e)
        {
            // Step 1 does not advance here. The step counter and panels change only in
            // setSkuAttrCallBack, after SetAliProductSkuProper succeeds.
            switch (currentVisibilityLayer)
            {
                case 1:
                    // Shop is normally set by choosing a template in
                    // customFilter_SelectionChanged.
                    if (viewModel.Product.Shop == null)
                    {
                        MessageBoxHelper.ShowMessage("店铺为空");
                        return;
                    }
                    viewModel.IsWaiting = true;
                    viewModel.WaitMessage = "正在保存数据...";
                    ThreadProxy.Execute(viewModel.SetAliProductSkuProper, setSkuAttrCallBack);
                    break;
                case 2:
                    // The duplicate check below runs only when this extension check on
                    // MatchPropertys passes.
                    if (viewModel.MatchPropertys.IsEmptyAndGreaterThanZero())
                    {
                        var group = viewModel.MatchPropertys.GroupBy(o => o.SelectProperty);
                        foreach (var item in group)
                        {
                            // Null selections and the placeholder "请选择" may repeat. For example,
                            // two rows both set to "Color" stop the step with a message naming
                            // Color, while two rows still on "请选择" pass.
                            if ((item.Count() > 1) && (item.Key != null && item.Key != "请选择"))
                            {
                                MessageBoxHelper.ShowMessage(string.Format("属性:{0}重复", item.Key));
                                return;
                            }
                        }
                    }
                    _three.Visibility = Visibility.Visible;
                    _two.Visibility = Visibility.Collapsed;
                    btnNextStep.Visibility = Visibility.Collapsed;
                    btnSave.Visibility = Visibility.Visible;
                    this.viewModel.CaptureDataSelect = viewModel.CaptureDatas[2];
                    currentVisibilityLayer++;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// A null result only clears the wait state and leaves step 1 showing. An error shows its
        /// message and also stays on step 1.
        /// </summary>
        private void setSkuAttrCallBack(ThreadProxyCallbackResult result)
        {
            viewModel.IsWaiting = false;
            viewModel.WaitMessage = string.Empty;
            if (result != null)
            {
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                    return;
                }
                // The image add, delete, source and clear controls are hidden because images can
                // only be edited in step 1.
                _one.Visibility = Visibility.Collapsed;
                _two.Visibility = Visibility.Visible;
                btnPreviousStep.Visibility = Visibility.Visible;
                _three.Visibility = Visibility.Collapsed;
                Add_picture.Visibility = Visibility.Collapsed;
                btnDeleteImg.Visibility = Visibility.Collapsed;
                PictureSource.Visibility = Visibility.Collapsed;
                btnClearImage.Visibility = Visibility.Collapsed;
                CB_ImageBtn.Visibility = Visibility.Collapsed;
                this.viewModel.CaptureDataSelect = viewModel.CaptureDatas[1];
                currentVisibilityLayer++;//进入下一层
            }
        }


        //初始化保存方法
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            viewModel.IsWaiting = true;
            viewModel.WaitMessage = "正在保存...";
            ThreadProxy.Execute(viewModel.SaveAliProductDraft, SaveCallBack);
        }

        /// <summary>
        /// On success the dialog reports import success and sets DialogResult to true, which closes
        /// the modal window. On error it stays open so the user can retry.
        /// </summary>
        private void SaveCallBack(ThreadProxyCallbackResult result)
        {
            viewModel.IsWaiting = false;
            viewModel.WaitMessage = string.Empty;
            if (result != null)
            {
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }
                else
                {
                    MessageBoxHelper.ShowMessage("导入成功");
                    this.DialogResult = true;
                }
            }

        }

        /// <summary>
        /// 翻译按钮点击事件，设置文本框的值
        /// </summary>
        private void TranslateButton_Click(object sender, RoutedEventArgs e)
        {
            //获取气泡，如果已显示，则隐藏
            Popup popup = ((Button)sender).Parent as Popup;
            // The popup is closed before the translation request starts.
            if (popup.IsOpen)
            {
                popup.IsOpen = false;
            }
            //获取文本框
            TextBox textBox = popup.PlacementTarget as TextBox;
            // The translated text is written into the box and pushed to the bound source with
            // UpdateSource, so the view model gets the value. The box is re-enabled whether or not
            // the translation succeeded.
            new TranslatorBLL().AsyncTranslate(textBox.Text, false, (isSuccess, result) =>
            {
                if (isSuccess)
                {

                    textBox.Text = result;
                    textBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                }
                textBox.IsEnabled = true;
            }, null);
        }

        private void customFilter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Picking a template copies its MaxQuantity and looks up the enabled shop by
            // ShopSeqID. If no enabled shop matches, Shop becomes null and step 1 refuses to
            // continue.
            var selectedItem = (sender as ComboBox).SelectedItem as ProductBasisDataInteractive;
            if (selectedItem != null)
            {
                viewModel.Product.MaxQuantity = selectedItem.MaxQuantity;
                viewModel.Product.Shop = viewModel.SBLL.EnableShop.FirstOrDefault(o => o.ShopSeqID == selectedItem.ShopId);
            }
        }

        #region  Command

        /// <summary>
        /// 选择本地图片
        /// </summary>
        private void selectLocalImage_Click(object sender, RoutedEventArgs e)
        {
            // Only the first selected local image is used. The button's Tag carries the SKU
            // property value whose image it sets.
            IEnumerable<Uri> uris;
            if (SelectImageHelper.SelectLocalImages(out uris, true, true, true))
            {
                ((sender as Button).Tag as SkuPropertyValue).AttrValueImage = uris.FirstOrDefault().AbsoluteUri;
            }
        }

        /// <summary>
        /// 选择在线图片
        /// </summary>
        private void selectOnlineImage_Click(object sender, RoutedEventArgs e)
        {
            // Like the local picker, only the first selected online image becomes the SKU value's
            // image.
            IEnumerable<Uri> uris;
            if (SelectImageHelper.SelectOnlineImages(out uris, true))
            {
                ((sender as Button).Tag as SkuPropertyValue).AttrValueImage = uris.FirstOrDefault().AbsoluteUri;
            }
        }

        /// <summary>
        /// 移除图片
        /// </summary>
        private void removeImage_Click(object sender, RoutedEventArgs e)
        {
            ((sender as Button).Tag as SkuPropertyValue).AttrValueImage = null;
        }

        #endregion
    }
}
