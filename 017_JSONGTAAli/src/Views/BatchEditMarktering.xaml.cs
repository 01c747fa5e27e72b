/*
 * Dialog for changing or clearing the two marketing images, slot "1" (long) and slot "2" (square),
 * on a batch of products. The constructor loads full product records for the given item IDs and
 * binds an EditMarktering view model. The add handlers pick images from local disk, a web address
 * or the online image bank, check each image's size, write its URL into the matching MarketImages
 * slot and refresh the plus/trash buttons. UpdateProduct_Click validates the choice and passes the
 * loaded products to UpdateMarktering through ThreadProxy, and CallbackMethod ends the wait state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GTA.AliTranslate.SdkModel;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using SelectImageType = JSON.GTA.ControlLibrary.SelectImageType;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// BatchEditMarktering.xaml 的交互逻辑
    /// </summary>
    public partial class BatchEditMarktering : BaseWindow
    {
        /// <summary>
        /// Shared by all handlers: holds the chosen images, the update type and the
        /// Rectangle/Square flags, and performs the batch update.
        /// </summary>
        private readonly EditMarktering _viewModel;
        // 营销图片
        private readonly List<CommonModel> markets = new List<CommonModel> { 
                new CommonModel("1", ""),
                new CommonModel("2", "")
            };

        // 当前选择产品
        private List<AliProduct> aliProducts;
        /// <summary>
        /// Product access object for the current shop; here it is used only in the constructor to
        /// load the products listed by ID.
        /// </summary>
        private Product product;

        /// <summary>
        /// The items contribute only their IDs here; the full AliProduct records are fetched again
        /// through GetProductListForDAL, and those fetched records are what UpdateProduct_Click
        /// passes to the update.
        /// </summary>
        public BatchEditMarktering(AliProductItem[] aliProductItems, OnlineShop currentShop)

        {
            this.InitializeComponent();
            _viewModel = new EditMarktering(aliProductItems, currentShop);
            this.DataContext = this._viewModel;
            // The combo box offers every UpdateType value; choosing Remove collapses the image row
            // in ComboBox_SelectionChanged.
            this.cmbUpdateType.ItemsSource = Enum.GetValues(typeof(UpdateType));
            var proIDs = new List<int>();
            foreach (var productItem in aliProductItems)
            {
                proIDs.Add(productItem.ID);
            }
            product = Product.EnsureInstance(currentShop, false);
            aliProducts = product.GetProductListForDAL(true, proIDs.ToArray(), null);
            // Sets the initial button state from whatever the image controls show after
            // InitializeComponent.
            HideImageButton();
        }

        #region 隐藏/显示加号或垃圾桶
        /// <summary>
        /// 隐藏/显示加号或垃圾桶
        /// </summary>
        private void HideImageButton(){
            // Each slot shows exactly one of its two buttons: the trash button when its image
            // control has a source, otherwise the plus button. This is called after every add and
            // delete so that the buttons follow the slot contents.
            if (!string.IsNullOrEmpty(image.UriSource))
            {     
                insertbtn.Visibility = Visibility.Collapsed;
                Delete.Visibility = Visibility.Visible;
            }
            else
            {
                Delete.Visibility = Visibility.Collapsed;
                insertbtn.Visibility = Visibility.Visible;
            }
            if (!string.IsNullOrEmpty(image2.UriSource))
            {
                insertbtn2.Visibility = Visibility.Collapsed;
                Delete2.Visibility = Visibility.Visible;
            }
            else
            {
                Delete2.Visibility = Visibility.Collapsed;
                insertbtn2.Visibility = Visibility.Visible;
            }
        }
        #endregion

        #region 保存图片
        /// <summary>
        /// 打开营销图说明
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OpenExplain_Click(object sender, RoutedEventArgs e)
        {
            // Opens the external explanation page through WebUtility.OpenUrl; nothing in the
            // window changes.
            WebUtility.OpenUrl("https://sell.aliexpress.com/zh/__pc/post_image_127468002.htm?spm=5261.product_publish.0.0.531654b2Zwgya0");
        }
        /// <summary>
        /// Command-handler form of save-as: records the usage, then saves the image whose location
        /// the menu item carries in its Tag; a null Tag is passed on as null.
        /// </summary>
        private void ImageSaveAs_Click(object sender, ExecutedRoutedEventArgs e)//保存图片
        {
            FunctionRecord.Current.Record(GtaFunctions.CpProductImageSavedTo, null);
            ImageUtility.SaveAs((sender as MenuItem).Tag?.ToString());
        }

        /// <summary>
        /// Command-handler form of copy: records the usage, then puts the menu item's Tag text on
        /// the clipboard.
        /// </summary>
        private void CopyText_Click(object sender, ExecutedRoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.CpProductImageCopiedTo, null);
            ClipboardUtility.SetText((sender as MenuItem).Tag?.ToString());
        }
        /// <summary>
        /// 主图
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Add_marketing_Click(object sender, RoutedEventArgs e)//从本地插入营销图
        {
            // The button's Tag selects the slot, "1" for the long image or "2" for the square one;
            // the three add handlers differ only in the image source they pass.
            var imageType=(sender as Button).Tag.ToString();  
            AddImagesS(SelectImageType.Local,imageType);
            HideImageButton();
        }
        private void Add_marketing1_Click(object sender, RoutedEventArgs e)//从网络地址插入营销图
        {
            var imageType=(sender as Button).Tag.ToString(); 
            AddImagesS(SelectImageType.Online,imageType);
            HideImageButton();
        }
        private void Add_marketing2_Click(object sender, RoutedEventArgs e)//从图片空间插入营销图
        {
            var imageType=(sender as Button).Tag.ToString(); 
            AddImagesS(SelectImageType.OnlineBank,imageType);
            HideImageButton();
        }

        #region 批量添加图片
        /// <summary>
        /// 添加图片
        /// </summary>
        /// <param name="type"></param>
        /// <param name="ImageType">1:长图;2方图</param>
        private void AddImagesS(SelectImageType type, string ImageType)
        {
            // Normalises the Tag text through an int, so "01" becomes "1"; a non-numeric Tag
            // throws a FormatException here.
            ImageType = Convert.ToInt32(ImageType).ToString();
            var args = new SelectImageUriEventArgs(JSON.GTA.AppContext.CurrentShop, type);
            // Image-bank picks come back as URL strings and are added inside this branch;
            // args.Images is not set on this path, so the loop below handles the local and web
            // picks.
            if (args.Type == SelectImageType.OnlineBank)
            {
                string[] urls;
                args.Cancel = !ImageManage.SelectOnlineImages(args.CurrentShop, out urls, false);
                if (!args.Cancel)
                {
                    for (int i = 0; i < urls.Length; i++)
                    {
                        AddMainImagesImg(urls[i], type, ImageType);
                    }
                }
            }
            else
            {
                IEnumerable<Uri> uris;
                if (args.Type == SelectImageType.Local)
                {
                    args.Cancel = !SelectImageHelper.SelectLocalImages(out uris, true, true, true);
                }
                else
                {
                    args.Cancel = !SelectImageHelper.SelectOnlineImages(out uris, true);
                }

                args.Images = uris;
            }

            // Each selected image goes through the size check in turn; because every accepted one
            // overwrites the same slot, only the last accepted image is kept.
            if (!args.Cancel && args.Images != null)
            {
                foreach (var item in args.Images)
                {
                    AddMainImagesImg(item.AbsoluteUri, type, ImageType);
                }
            }
        }
        /// <summary>
        /// 添加单张
        /// </summary>
        /// <param name="absoluteUri"></param>
        /// <param name="type">图片添加来源</param>
        /// <param name="ImageType">方长图</param>
        private void AddMainImagesImg(string absoluteUri, SelectImageType type, string ImageType) {
            var item = new MobileDetailForImageItem();
            // Makes sure the view model holds both slots before a value is written: when the
            // IsEmptyAndGreaterThanZero check fails, two empty slots are installed, and a single
            // entry is expanded to "1" and "2", keeping whatever value that entry had.
            if (!_viewModel.MarketImages.IsEmptyAndGreaterThanZero()) //只有在window里面绑定一组为null的时候 
            {
                var listMarket = new List<CommonModel>
                {
                    new CommonModel("1", null),
                    new CommonModel("2", null)
                };
                _viewModel.MarketImages = new System.Collections.ObjectModel.ReadOnlyCollection<CommonModel>(listMarket);
            }
            else if(_viewModel.MarketImages.Count()==1){
                   var  listmar=  new List<CommonModel>{
                       new CommonModel("1", _viewModel.MarketImages.FirstOrDefault(o => o.Name == "1")?.Value),
                       new CommonModel("2", _viewModel.MarketImages.FirstOrDefault(o => o.Name== "2")?.Value)
                   };
                    _viewModel.MarketImages = new System.Collections.ObjectModel.ReadOnlyCollection<CommonModel>(listmar);
            }
          // Reads the picture's width and height for the checks below, passing the source kind
          // converted to the entity enum.
          item = MobileDetailForImageItem.GetImageSize(new Uri(absoluteUri), (JSON.GTA.Entity.SelectImageType)type);
            // The square slot accepts only equal sides of at least 800: 800x800 or 1000x1000 pass,
            // while 799x799 or 800x801 are rejected.
            if (ImageType == "2" && item.Height == item.Width && item.Width >= 800)  
            {
                //方
               _viewModel.MarketImages.FirstOrDefault(o=>o.Name=="2").Value =absoluteUri;
              
            }
            else if (ImageType == "1" && ((double)item.Width / (double)item.Height) == 0.75 && item.Width >= 750)//长
            {
                // The long slot needs width/height exactly 0.75 and a width of at least 750:
                // 750x1000 passes, 750x999 (about 0.7508) fails the ratio, and 600x800 is too
                // narrow.
                _viewModel.MarketImages.FirstOrDefault(o=>o.Name=="1").Value=absoluteUri;
            }
            else
            {
               // A rejected image leaves the slot unchanged.
               MessageBoxHelper.ShowMessage("所选的图片不符合需要的尺寸");
             
            }

        }
        #endregion

        /// <summary>
        /// Click-handler form of the same save-as action as the command version above.
        /// </summary>
        private void ImageSaveAs_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.CpProductImageSavedTo, null);
            ImageUtility.SaveAs((sender as MenuItem).Tag?.ToString());
        }

        /// <summary>
        /// Click-handler form of the same copy action as the command version above.
        /// </summary>
        private void CopyText_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.CpProductImageCopiedTo, null);
            ClipboardUtility.SetText((sender as MenuItem).Tag?.ToString());
        }

        private void Delete2_Click(object sender, RoutedEventArgs e)//删除图片
        {
            // The Tag names the slot to clear, "1" or "2"; the entry is kept with a null Value, so
            // both positions stay in place.
            var imageType=(sender as Button).Tag.ToString(); 
            var listmar = new List<CommonModel>(_viewModel.MarketImages);
            foreach (var item in listmar)
            {
                if (item.Name == imageType)
                {
                    item.Value = null;
                }
            }
            // The cleared entries are the same objects, but wrapping them in a new collection
            // gives the MarketImages setter a different reference, so it raises PropertyChanged
            // and bindings refresh.
            _viewModel.MarketImages= new System.Collections.ObjectModel.ReadOnlyCollection<CommonModel>(listmar); 
            HideImageButton();
        }
        #endregion

        #region 批量修改
        /// <summary>
        /// 批量修改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UpdateProduct_Click(object sender, RoutedEventArgs e)
        {
            // Nothing starts unless the products were loaded and the view model's Error is blank;
            // otherwise that Error text is shown.
            if (aliProducts != null && string.IsNullOrWhiteSpace(_viewModel.Error))
            {
                // For Update, every ticked slot needs an image. Position 0 is the long slot and
                // position 1 the square slot, matching the order in which the lists are built.
                // Remove needs no images.
                if (_viewModel.SelectUpdateType == UpdateType.Update && _viewModel.Rectangle)
                {
                    if (_viewModel.MarketImages == null ||  string.IsNullOrWhiteSpace(_viewModel?.MarketImages[0]?.Value))
                    {
                        MessageBoxHelper.ShowMessage("请添加长图！");
                        return;
                    }
                }
                if (_viewModel.SelectUpdateType == UpdateType.Update && _viewModel.Square)
                {
                    if (_viewModel.MarketImages == null ||  string.IsNullOrWhiteSpace(_viewModel?.MarketImages[1]?.Value))
                    {
                        MessageBoxHelper.ShowMessage("请添加方图！");
                        return;
                    }
                }
                // The wait state is set before the worker starts and cleared in CallbackMethod.
                this._viewModel.IsWaiting = true;
                this._viewModel.WaitMessage = "修改数据中....";
                // UpdateMarktering runs with the loaded products through ThreadProxy, and
                // CallbackMethod receives the outcome.
                ThreadProxy.Execute<List<AliProduct>,bool>(_viewModel.UpdateMarktering, aliProducts, CallbackMethod, null);
                
            }
            else
            {
                MessageBoxHelper.ShowMessage(_viewModel.Error);
            }
        }
        #endregion
        #region 接收批量修改成功以后事件
        private void CallbackMethod(ThreadProxyCallbackResult obj)
        {
            // Clears the wait state whether or not the update failed, so the window never stays
            // busy after the result arrives.
            this._viewModel.IsWaiting = false;
            this._viewModel.WaitMessage = "";
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error);
            }
            else
            {
                MessageBoxHelper.ShowMessage("修改成功");
                // Setting DialogResult closes a dialog shown with ShowDialog and reports success
                // to its caller.
                this.DialogResult = true;

            }
        }
        #endregion

        #region 关闭窗体
        private void CancelUpdate_Click(object sender, RoutedEventArgs e)
        {
            // Closes without setting DialogResult.
            this.Close();
        }
        #endregion

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Remove clears the ticked slots without using any chosen image, so the image row is
            // collapsed to zero height; other types restore automatic height.
            if (this._viewModel.SelectUpdateType == UpdateType.Remove)
            {
                this.rowImages.Height = new GridLength(0);
            }
            else
            {
                this.rowImages.Height = new GridLength(0, GridUnitType.Auto);
            }
        }
    }
}
