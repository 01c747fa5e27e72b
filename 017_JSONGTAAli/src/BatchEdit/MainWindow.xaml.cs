/*
 * Code-behind for a batch-edit window that turns user actions into changes on shared state: the
 * `_datasNew` list of mobile-detail modules, the marketing-image models, and the argument of
 * whichever processor is selected in `_viewModel`. Detail modules can be added, edited, reordered,
 * removed and dragged. Each edit opens a modal dialog and copies its results back only when the
 * dialog returns true. Image pickers (local, online or cloud) feed marketing slots "1" and "2"
 * after a size check, or fill the remove/replace image lists of the selected detail processor.
 * Videos go to a background upload through ThreadProxy, and template saving and deleting are
 * passed to the view model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using System.IO;
using System.Xml.Serialization;
using JSON.GTA.Utilities;
using JSON.GTA.ControlLibrary;
using System.Drawing;
using System.Windows.Threading;
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Ali.BatchEdit.Processor;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BatchEditBase;
using SelectImageType = JSON.GTA.ControlLibrary.SelectImageType;

namespace JSON.GTA.Ali.BatchEdit
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    internal partial class MainWindow : BaseWindow
    {
        public void AddTextImage(ProductDetailNew detailNew = null)
        {
            // The second constructor argument is passed as true here. Subscribing to SelectImage
            // lets the dialog call back into this window for image picking while it is open.
            var viewImage = new Views.ProductDetailsNew.DeatilForImage(detailNew, true);
            viewImage.SelectImage += viewImage_SelectImage;
            viewImage.Owner = Window.GetWindow(this);
            // ShowDialog returns a nullable bool, so only an explicit true counts as confirmed;
            // closing or cancelling leaves the module list untouched.
            var isOk = viewImage.ShowDialog();
            if (isOk == true)
            {
                if (detailNew == null)
                {
                    // Caps text-image modules at 15. If `_datasNew` were null, the lifted
                    // comparison `null < 15` would be false, so the code would show the limit
                    // message rather than throw.
                    if (_datasNew?.Where(o => o is ProductDetailNewFroTextImage)?.Count() < 15)
                    {
                        _datasNew.Add(new ProductDetailNewFroTextImage()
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
                    // Editing mutates the existing instance found by reference, so its position in
                    // the list is kept.
                    var data = _datasNew.FirstOrDefault(o => o == detailNew) as ProductDetailNewFroTextImage;
                    data.Images = viewImage.Images?.ToArray();
                    data.Content = viewImage.Contents;
                    data.ContentTitle = viewImage.ContentTitle;
                    data.IsHasMargin = viewImage.IsHasMargin;
                }
            }
            viewImage = null;
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Changing the combo selection discards every detail module built so far.
            _datasNew.Clear();
        }

        private void MoveToUpItem_ClickNew(object sender, ExecutedRoutedEventArgs e)
        {
            //上移
            FunctionRecord.Current.Record(GtaFunctions.上移图案模块);
            var item = e.Parameter as ProductDetailNew;
            // IndexOf returns -1 for an item not in the list, and -1 fails the `> 0` test, so the
            // "already at top" message also covers that case.
            var index = _datasNew.IndexOf(item);
            if (index > 0)
            {
                // ObservableCollection.Move raises a move notification, so a bound list reorders
                // without being rebuilt.
                _datasNew.Move(index, index - 1);
            }
            else
            {
                MessageBoxHelper.ShowMessage("该项已经到最上面，无法再上移");
            }
        }

        private void MoveToDownItem_ClickNew(object sender, ExecutedRoutedEventArgs e)
        {
            //下移
            var item = e.Parameter as ProductDetailNew;
            var index = _datasNew.IndexOf(item);
            // The last index is Count - 1. For example, with 4 modules, index 3 is already at the
            // bottom and gets the message.
            if (index < _datasNew.Count - 1)
            {
                _datasNew.Move(index, index + 1);
            }
            else
            {
                MessageBoxHelper.ShowMessage("该项已经到最下面，无法再下移");
            }
        }

        private void DeleteItem_ClickNew(object sender, ExecutedRoutedEventArgs e)
        {
            //移除
            FunctionRecord.Current.Record(GtaFunctions.移除图案模块);
            var item = e.Parameter as ProductDetailNew;
            // The confirmation prompt shows the item's ToString text, so the user sees which
            // module will be removed.
            if (MessageBoxHelper.Confirm($"确定移除“{item?.ToString()}”项？"))
                _datasNew.Remove(item);
        }

        private void EditItem_ClickNew(object sender, ExecutedRoutedEventArgs e)
        {
            // Dispatches on the module's Type to the matching add/edit routine, which receives the
            // existing item and edits it in place. Unlisted types do nothing.
            var item = e.Parameter as ProductDetailNew;
            //编辑
            switch (item.Type)
            {
                case NewMobileDetailType.Image:
                    AddImage(item);
                    break;
                case NewMobileDetailType.Text:
                    AddText(item);
                    break;
                case NewMobileDetailType.TextImage:
                    AddTextImage(item);
                    break;
                case NewMobileDetailType.Media:
                    AddMedia(item);
                    break;
                case NewMobileDetailType.Dynamic:
                    EditDynamic(item);
                    break;
                case NewMobileDetailType.Html:
                    //编辑html
                    AddHtml(item);
                    break;
                default:
                    break;
            }
            // Assigns a new List copy so the bound DisplayDatas property gets a new reference and
            // refreshes. SetCurrentValue keeps any existing binding on the property.
            SetCurrentValue(DisplayDatasProperty, _datasNew.ToList());
        }

        private void ListBoxItem_Drop(object sender, DragEventArgs e)
        {
            // The drag source's DataContext is the payload, and both sides read it as an int. Each
            // bordered list item is therefore bound to its own index, and the view model moves the
            // entry from sourceIndex to targetIndex.
            int sourceIndex = (int)e.Data.GetData(typeof(int));
            int targetIndex = (int)(sender as Border).DataContext;

            _viewModel.Drag(sourceIndex, targetIndex);
        }

        private void ListBoxItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            if (e.ButtonState == MouseButtonState.Pressed && sender is Border)
            {
                Border border = sender as Border;
                // DoDragDrop blocks until the drop completes, and the Move effect pairs with
                // ListBoxItem_Drop above.
                DragDrop.DoDragDrop(border, border.DataContext, DragDropEffects.Move);
            }
        }

        /// <summary>
        /// Completion callback for the background video upload. A failure is either an exception
        /// (HasError) or a false Result, and each shows a different message.
        /// </summary>
        private void VideoCallbackMethod(ThreadProxyCallbackResult obj)
        {
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
            else
            {
                var result = (bool)obj.Result;
                if (!result)
                {
                    MessageBoxHelper.ShowMessage("上传本地视频失败,请重试");
                }
            }
        }

        /// <summary>
        /// 本地视频上传
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LocalUpload_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            // The button's Tag holds the TextBox to update, and that TextBox's DataContext is the
            // media processor whose Argument is set below.
            System.Windows.Controls.TextBox textbox = btn.Tag as System.Windows.Controls.TextBox;
            EditMediaProcessor info = textbox.DataContext as EditMediaProcessor;

            Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
            ofd.Filter = "自定义文件(*.wmv;*.avi;*.mpg;*.mpeg;*.3gpp;*.mov;*.m4v;*.mp4;*.m4vy;*.mkvy;*.f4v;*.m2t;*.mts;*.rmvb;*.vob)|*.wmv;*.avi;*.mpg;*.mpeg;*.3gpp;*.mov;*.m4v;*.mp4;*.m4vy;*.mkvy;*.f4v;*.m2t;*.mts;*.rmvb;*.vob|" +
                "所有文件(*.*)|*.*";
            ofd.Multiselect = false;
            var result = ofd.ShowDialog();
            if (result == true)
            {
                #region 本地文件上传

                // The whole file is read into memory before the size check.
                byte[] data = File.ReadAllBytes(ofd.FileName);
                // Integer kilobytes compared with 102400 KB (100 MB). A file of 104,857,600 bytes
                // gives exactly 102400 and passes; one more kilobyte gives 102401 and is rejected.
                if (data.Length / 1024 > 102400)
                {
                    MessageBoxHelper.ShowMessage("本地文件不能大于100M");
                    return;
                }

                if (data.IsEmptyAndGreaterThanZero())
                {
                    Guid guid = Guid.NewGuid();
                    var ext = System.IO.Path.GetExtension(ofd.FileName);
                    // Sub-accounts upload into their parent account's folder, so all videos of one
                    // main account share a prefix.
                    var accountId = AppContext.IsMainAccount ? AppContext.AccountId : AppContext.OnlineAccount.ParentId;
                    var accountFolder = accountId.ToString() + "/";
                    // The remote name is "<accountId>/<new guid><original extension>", e.g.
                    // "123/<guid>.mp4". The random guid keeps repeated uploads of the same file
                    // apart.
                    var fileName = accountFolder + guid + ext;
                    // Argument receives the remote name and the TextBox the local path, both
                    // before the upload finishes; a later failure is only reported by
                    // VideoCallbackMethod.
                    info.Argument = fileName;
                    textbox.Text = ofd.FileName;
                    // Runs the product BLL's Video upload off the UI thread with the bytes and
                    // remote name, then calls VideoCallbackMethod with the result.
                    ThreadProxy.Execute(_viewModel._productBLL.Video, data, fileName, VideoCallbackMethod, fileName);
                }
                else
                {
                    MessageBoxHelper.ShowMessage("本地文件为0M");
                }
                #endregion
            }
        }

        /// <summary>
        /// 网络视频上传
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NetworkToUpload_Click(object sender, RoutedEventArgs e)
        {
            VideoUpload vUpload = new VideoUpload();
            var result = vUpload.ShowDialog();
            if (result == true)
            {
                var btn = sender as Button;
                System.Windows.Controls.TextBox textbox = btn.Tag as System.Windows.Controls.TextBox;
                EditMediaProcessor info = textbox.DataContext as EditMediaProcessor;
                // Network videos are not uploaded; the URL entered in the dialog becomes the
                // processor argument directly.
                info.Argument = vUpload.VideoUrl;
            }
        }

        private void OpenExplain_Click(object sender, ExecutedRoutedEventArgs e)
        {
            WebUtility.OpenUrl("https://sell.aliexpress.com/zh/__pc/post_image_127468002.htm?spm=5261.product_publish.0.0.531654b2Zwgya0");
        }

        private void ImageSaveAs_Click(object sender, ExecutedRoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.另存图片);
            // The context-menu item's Tag carries the image URL to save. The same convention is
            // used for copying just below.
            ImageUtility.SaveAs((sender as MenuItem).Tag?.ToString());
        }
        private void CopyText_Click(object sender, ExecutedRoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.复制图片地址);
            ClipboardUtility.SetText((sender as MenuItem).Tag?.ToString());
        }

        /// <summary>
        /// 添加营销图
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Add_marketing_Click(object sender, ExecutedRoutedEventArgs e)
        {
            // Tag "1" targets the marketing slot named "1". The three variants differ only in
            // picker source: Local here, LocalAndCloud and Cloud in the next two handlers.
            var item = e.Parameter as ReplaceWishMarketImagesProcessor.MarketingInfo;
            var tag = "1";
            AddImagesS(SelectImageType.Local, tag, item.Models);
        }
        /// <summary>
        /// 任务的替换营销图
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Add_marketing1_Click(object sender, ExecutedRoutedEventArgs e)
        {
            var item = e.Parameter as ReplaceWishMarketImagesProcessor.MarketingInfo;
            var tag = "1";
            AddImagesS(SelectImageType.LocalAndCloud, tag, item.Models);
        }

        private void Add_marketing2_Click(object sender, ExecutedRoutedEventArgs e)
        {
            var item = e.Parameter as ReplaceWishMarketImagesProcessor.MarketingInfo;
            var tag = "1";
            AddImagesS(SelectImageType.Cloud, tag, item.Models);
        }

        /// <summary>
        /// Builds pick arguments for the current shop, opens the picker that matches the type, and
        /// passes a chosen image to AddMainImagesImg with the slot tag. LocalAndCloud is handled by
        /// the online picker in the else branch.
        /// </summary>
        private void AddImagesS(SelectImageType type, string tag, List<CommonModel> list)
        {
            var args = new SelectImageUriEventArgs(AppContext.CurrentShop, type);
            if (args.Type == SelectImageType.Cloud)
            {
                string[] imgs;
                // The cloud picker returns plain URL strings, so this branch calls
                // AddMainImagesImg directly rather than filling args.Images.
                args.Cancel = !Views.ImageManage.SelectOnlineImages(args.CurrentShop, out imgs, false);
                if (!args.Cancel && imgs.IsEmptyAndGreaterThanZero())
                {
                    foreach (var item in imgs)
                    {
                        // The return inside the loop means only the first selected image is used.
                        AddMainImagesImg(item, type, tag, list);
                        return;
                    }

                }
            }
            else
            {
                IEnumerable<Uri> images;
                if (args.Type == SelectImageType.Local)
                {
                    args.Cancel = !SelectImageHelper.SelectLocalImages(out images,
                      true, true, true);
                }
                else
                {
                    args.Cancel = !SelectImageHelper.SelectOnlineImages(out images,
                       true);
                }
                // Local and online pickers return Uris, which are stored on args and handled by
                // the shared block below.
                args.Images = images;
            }
            if (!args.Cancel && args.Images != null)
            {
                foreach (var item in args.Images)
                {
                    // As with the cloud branch, only the first Uri is processed because of the
                    // return.
                    AddMainImagesImg(item.AbsoluteUri, type, tag, list);
                    return;
                }
            }
        }
        private void AddMainImagesImg(string absoluteUri, SelectImageType type, string ImageType, List<CommonModel> listCommon)
        {
            var image = new MobileDetailForImageItem();
            if (!listCommon.IsEmptyAndGreaterThanZero())
            {
                // An empty model list is replaced with the two named slots "1" and "2" holding no
                // values. A single-entry list is rebuilt with both names, keeping whichever value
                // matched.
                listCommon = new List<CommonModel>() { new CommonModel("1", null), new CommonModel("2", null) };
            }
            else if (listCommon.Count() == 1)
            {
                listCommon = new List<CommonModel>() { new CommonModel("1", listCommon.FirstOrDefault(o => o.Name == "1")?.Value), new CommonModel("2", listCommon.FirstOrDefault(o => o.Name == "2")?.Value) };
            }
            // Loads the image to read its pixel size. The control-library enum is cast to the
            // entity enum, which assumes the two enums line up.
            image = MobileDetailForImageItem.GetImageSize(new Uri(absoluteUri), (JSON.GTA.Entity.SelectImageType)type);
            // Slot "2" takes square images at least 800 wide, e.g. 800x800 passes and 800x600
            // fails.
            if (ImageType == "2" &&
                          image.Height == image.Width &&
                          image.Width >= 800)
            {
                listCommon.FirstOrDefault(o => o.Name == "2").Value = absoluteUri;
            }
            else if (ImageType == "1" &&
                          (double)image.Width / image.Height == 0.75 &&
                          image.Width >= 750)
            {
                listCommon.FirstOrDefault(o => o.Name == "1").Value = absoluteUri;
            }
            else
            {
                MessageBoxHelper.ShowMessage("所选的图片不符合需要的尺寸");
            }
        }
        /// <summary>
        /// 批量替换大主图
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddTwo_marketing_Click(object sender, ExecutedRoutedEventArgs e)
        {
            // The "Two" handlers skip a null parameter and target slot "2" with the same three
            // picker sources.
            if (e.Parameter != null)
            {
                var item = e.Parameter as ReplaceWishMarketImagesProcessor.MarketingInfo;
                var tag = "2";
                AddImagesS(SelectImageType.Local, tag, item.Models);
            }
        }

        private void AddTwo_marketing1_Click(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter != null)
            {
                var item = e.Parameter as ReplaceWishMarketImagesProcessor.MarketingInfo;
                var tag = "2";
                AddImagesS(SelectImageType.LocalAndCloud, tag, item.Models);
            }
        }

        private void AddTwo_marketing2_Click(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter != null)
            {
                var item = e.Parameter as ReplaceWishMarketImagesProcessor.MarketingInfo;
                var tag = "2";
                AddImagesS(SelectImageType.Cloud, tag, item.Models);
            }
        }

        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter != null)
            {
                var item = e.Parameter as ReplaceWishMarketImagesProcessor.MarketingInfo;
                // Clears slot "2"'s image; the next handler clears slot "1". Each assumes the slot
                // named "2" or "1" exists in Models.
                item.Models.FirstOrDefault(o => o.Name == "2").Value = null;
            }
        }

        private void CommandBinding_Executed_1(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter != null)
            {
                var item = e.Parameter as ReplaceWishMarketImagesProcessor.MarketingInfo;
                item.Models.FirstOrDefault(o => o.Name == "1").Value = null;
            }
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The selected processor is looked up by SelectedProcessorIndex, and only the remove
            // and replace detail-image processors react to this click.
            if (_viewModel.SelectedModel.Processors[_viewModel.SelectedModel.SelectedProcessorIndex] is RemoveImageInDetailProcessor)
            {
                var item = (_viewModel.SelectedModel.Processors[_viewModel.SelectedModel.SelectedProcessorIndex] as RemoveImageInDetailProcessor).Argument;
                // Opens the picker over the images found in the detail, preselecting the
                // processor's current list; the third argument is false here and true for replace.
                var view = new BatchEditSelectImages(_viewModel.ImagesInDetail, item.imageUrls, false);
                var value = view.ShowDialog();
                if (value == true)
                {
                    // A null entry is appended after confirmation, so a confirmed imageUrls list
                    // ends with a null item.
                    view.Datas.Add(null);
                    item.imageUrls = new ObservableCollection<DetailImageInfo>(view.Datas);
                }
            }
            else if (_viewModel.SelectedModel.Processors[_viewModel.SelectedModel.SelectedProcessorIndex] is ReplaceImageInDetailProcessor)
            {
                var item = (_viewModel.SelectedModel.Processors[_viewModel.SelectedModel.SelectedProcessorIndex] as ReplaceImageInDetailProcessor).Argument;
                var view = new BatchEditSelectImages(_viewModel.ImagesInDetail, item.imageUrls, true);
                var value = view.ShowDialog();
                if (value == true)
                {
                    view.Datas.Add(null);
                    item.imageUrls = new ObservableCollection<DetailImageInfo>(view.Datas);
                    // Keeps ReplaceImageUrls, the per-image replacement slots, in step with the
                    // new selection. For example, 4 Datas entries (3 images plus the null) and 1
                    // slot give j = 4 - 1 - 1 = 2, so 2 slots are added, making 3. When there are
                    // more slots than Datas entries, the loop below trims from the end down to
                    // Datas.Count.
                    if (view.Datas.Count() >= item.ReplaceImageUrls.Count())
                    {

                        for (int j = view.Datas.Count() - item.ReplaceImageUrls.Count() - 1, i = 0; i < j; i++)
                        {
                            item.ReplaceImageUrls.Add(new images());
                        }
                    }
                    else
                    {
                        for (int i = item.ReplaceImageUrls.Count(); i > view.Datas.Count(); i--)
                        {
                            item.ReplaceImageUrls.RemoveAt(i - 1);
                        }
                    }
                }
            }
        }
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as ImageButton;
            // The image button's Tag decides what is removed: a DetailImageInfo drops a selected
            // image, while an `images` slot only has its replacement cleared.
            if (_viewModel.SelectedModel.Processors[_viewModel.SelectedModel.SelectedProcessorIndex] is RemoveImageInDetailProcessor)
            {
                var value = (btn).Tag as DetailImageInfo;
                (_viewModel.SelectedModel.Processors[_viewModel.SelectedModel.SelectedProcessorIndex] as RemoveImageInDetailProcessor).Argument.imageUrls.Remove(value);
            }
            else if (_viewModel.SelectedModel.Processors[_viewModel.SelectedModel.SelectedProcessorIndex] is ReplaceImageInDetailProcessor)
            {
                var item = (_viewModel.SelectedModel.Processors[_viewModel.SelectedModel.SelectedProcessorIndex] as ReplaceImageInDetailProcessor).Argument;
                if ((btn).Tag is DetailImageInfo)
                {
                    var value = (btn).Tag as DetailImageInfo;
                    if (item.imageUrls.Contains(value))
                    {
                        // imageUrls and ReplaceImageUrls are paired by index. The slot is removed
                        // first because IndexOf needs the value still present in imageUrls.
                        item.ReplaceImageUrls.RemoveAt(item.imageUrls.IndexOf(value));
                        item.imageUrls.Remove(value);
                    }
                }
                if ((btn).Tag is images)
                {
                    var value = (btn).Tag as images;
                    // Clearing Images keeps the slot so the pairing with imageUrls stays intact.
                    value.Images = null;
                }
            }
        }

        private void ReplaceAddImage(string tag, images image)
        {
            string[] imageUrl = null;

            // Tag "3" uses the cloud image manager, "1" the local picker, and any other tag the
            // online picker. Cancelling any of them leaves imageUrl null or empty, and nothing is
            // changed.
            if (tag == "3")
            {
                Views.ImageManage.SelectOnlineImages(this.CurrentShop, out imageUrl, false);
            }
            else
            {
                IEnumerable<Uri> images;
                if (tag == "1")
                {
                    SelectImageHelper.SelectLocalImages(out images,
                   true, true, true);
                }
                else
                {
                    SelectImageHelper.SelectOnlineImages(out images,
                       true);
                }

                if (images.IsEmptyAndGreaterThanZero())
                {
                    imageUrl = images.Select(o => o.AbsoluteUri).ToArray();
                }

            }
            if (imageUrl.IsEmptyAndGreaterThanZero())
            {
                if (_viewModel.SelectedModel.Processors[_viewModel.SelectedModel.SelectedProcessorIndex] is ReplaceImageInDetailProcessor)
                {
                    var item = (_viewModel.SelectedModel.Processors[_viewModel.SelectedModel.SelectedProcessorIndex] as ReplaceImageInDetailProcessor).Argument;
                    int i = 0;
                    // Fills replacement slots starting at the clicked slot, one URL each, in
                    // order. With 5 slots, a click on slot 2 and 4 URLs, slots 2, 3 and 4 get URLs
                    // 0, 1 and 2, and URL 3 is ignored. Slots before the clicked one are never
                    // touched.
                    for (int j = item.ReplaceImageUrls.IndexOf(image); j < item.ReplaceImageUrls.Count(); j++)
                    {
                        if (i + 1 <= imageUrl.Length)
                        {
                            item.ReplaceImageUrls[j].Images = imageUrl[i];
                            i++;
                        }
                    }
                }
            }
        }

        private void SaveTemplate_Click(object sender, RoutedEventArgs e)
        {
            // Saving is fully delegated to the view model.
            _viewModel.SaveTemplate();
        }

        private void option_Click(object sender, RoutedEventArgs e)
        {
            // The hyperlink's Tag carries the template info. Deletion happens only after a Yes
            // answer and is done by the view model.
            var item = (sender as Hyperlink).Tag as JSON.GTA.API.Contract.BatchEditTemplateInfo;
            if (JSON.GTA.ControlLibrary.MessageBoxHelper.ConfirmYesNo("是否删除 " + item.Name + " 模版"))
                _viewModel.Delete(item);
        }
    }
}
