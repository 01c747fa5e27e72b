/*
 * Browses and manages one shop's image bank through an ImageBLL that is also the DataContext and
 * does the loading, syncing, searching, deleting and exporting. Most handlers record a
 * function-usage code and then delegate to it. Choosing another shop replaces the ImageBLL and
 * reruns the same load sequence as the constructor: groups, bank info, then the first page of
 * images. SelectOnlineImages hosts the page in a CommonWindow with the quote button shown.
 * Quoting, by button or by double-click, sets that window's DialogResult to true, and the caller
 * then reads the URLs of the selected images from the list box.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Controls;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// ImageManage.xaml 的交互逻辑
    /// </summary>
    public partial class ImageManage : Page
    {
        /// <summary>
        /// Replaced whenever the shop changes, so handlers always act on the instance for the shop
        /// that is currently selected.
        /// </summary>
        private ImageBLL _imageBLL;
        /// <summary>
        /// The first SelectionChanged of the sort combo box only sets this flag; every later one
        /// reloads the image page.
        /// </summary>
        bool isSumit;
        public ImageManage(JSON.GTA.Entity.OnlineShop currentShop,bool isLazada=false)
        {
            // The BLL is built and starts loading only at runtime, and before InitializeComponent,
            // so bindings resolve against an already assigned DataContext.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                AutoBuildSkuButton ab = new AutoBuildSkuButton();
                this.DataContext = _imageBLL = new ImageBLL(currentShop);
                _imageBLL.RefrehGroups(null);
                _imageBLL.GetPhotoBankInfo();
                _imageBLL.ListImagePagination();
            }
            InitializeComponent();
            // For Lazada the shop combo box gets no items. Otherwise it lists the associated Ali
            // shops and selects the current one, and its handler reloads only when that selection
            // differs from _imageBLL.CurrentShop.
            if (!isLazada)
            {
                _currentShops.ItemsSource = AppContext.AssociatedShops.Where(o => o.ShopType == ShopType.Ali);
                _currentShops.SelectedItem = currentShop;
            }
            // Offers every value of the HasReferenceImage enum as a filter choice.
            cmbReference.ItemsSource = Enum.GetValues(typeof(Entity.HasReferenceImage));
        }

        private void ImageBarkThin_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ToBark_W_017009);
            new QueryUnUseImages(_imageBLL) { Owner = Window.GetWindow(this) }.ShowDialog();
        }

        private void RefreshGroup_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ToLoad_W_017003);
            _imageBLL.RefrehGroups(null);
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so an indeterminate state unselects everything, the
            // same as unchecked.
            if (select.IsChecked==true)
            {
                listBox.SelectAll();
            }
            else
            {
                listBox.UnselectAll();
            }
        }

        private void QuoteImage_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ToUse_W_017006);
            QuoteImage();
        }

        private void QuoteImage()
        {
            // Setting DialogResult closes the host window and is valid only when that window was
            // opened with ShowDialog, as SelectOnlineImages does.
            if (CheckIsSelected())
            {
                Window win = Window.GetWindow(this);
                win.DialogResult = true;
            }
        }

        /// <summary>
        /// Returns true with the URLs of the selected images when the dialog is confirmed; on
        /// cancel it returns false and imageURLs is null.
        /// </summary>
        public static bool SelectOnlineImages(JSON.GTA.Entity.OnlineShop currentShop, out string[] imageURLs, bool isLazada = false)
        {
            CommonWindow win = new CommonWindow();
            ImageManage img = new ImageManage(currentShop, isLazada);
            win.Content = img;
            img.quoteImage.Visibility = Visibility.Visible;
            if (win.ShowDialog()==true)
            {
                // OfType skips any selected entry that is not an AliImage2.
                imageURLs = img.listBox.SelectedItems.OfType<AliImage2>().Select(img2 => img2.Url).ToArray();
                return true;
            }
            imageURLs = null;
            return false;
        }
        /// <summary>
        /// Opens a NewAddImages dialog in BrowserImage mode with getImages, the shop and count. The
        /// out array is its ImageUrls when the dialog returns true, otherwise null.
        /// </summary>
        public static bool NewSelectOnlineImages(Func<string[]> getImages,JSON.GTA.Entity.OnlineShop currentShop, out string[] imageURLs, bool isLazada = false, int count = 0)
        {
            var win = new NewAddImages(getImages,currentShop,count, JSON.GTA.Entity.SelectImageType.BrowserImage);
            if (win.ShowDialog()==true)
            {
                imageURLs = win.ImageUrls;
                return true;
            }
            imageURLs = null;
            return false;
        }

        private void RefreshImageBankSize_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ToReFresh_W_017010);
            _imageBLL.GetPhotoBankInfo();
        }

        private void TreeViewItem_Expanded(object sender, RoutedEventArgs e)
        {
            // Children are loaded lazily, and only for real groups (GroupId > 0) whose
            // ChildrenGroups is still the shared EmptyArray instance, compared by reference.
            var item = (sender as TreeViewItem).Header as AliImageGroup2;
            if (item != null && item.GroupId>0 && item.ChildrenGroups==AliImageGroup2.EmptyArray)
            {
                _imageBLL.RefrehGroups(item);
            }
        }

        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var item = e.NewValue as AliImageGroup2;
            RefrehGroupsPic(item);
        }

        public void RefrehGroupsPic(AliImageGroup2 group)
        {
            // A null group clears the selection. A negative GroupId leaves the previous selection
            // in place, so a group with GroupId -1 changes nothing, while 0 and above become
            // selected.
            if (group == null)
            {
                _imageBLL.SelectedGroup = null;
                return;
            }
            if (group.GroupId >= 0)
            {
                _imageBLL.SelectedGroup = group;
            }
        }

        private void DeleteSelect_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ToDelect_W_017008);
            // Only images with ReferenceCount 0 can be deleted, and referenced ones in the
            // selection are skipped silently. For example, 5 selected with 2 referenced gives a
            // confirmation for 3 images, warning that they are also deleted from the store
            // backend.
            var items = listBox.GetSelectedItems<AliImage2>().Where(item => item.ReferenceCount == 0).ToArray();
            if (items.Length > 0)
            {
                if (MessageBoxHelper.Confirm(string.Format("确定删除当前选中的<B>{0}</B>张未引用的图片（<Font Color='Red'>同时会删除速卖通后台，删除后<B>7日内</B>可以从速卖通后台<B>图片回收站</B>中还原</Font>）?", items.Length)))
                {
                    _imageBLL.DelUnUse(items);
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("只能删除未引用的图片，请选择未引用的图片。");
            }
        }
        private bool CheckIsSelected()
        {
            if (listBox.SelectedItem == null)
            {
                MessageBoxHelper.ShowMessage(Lang.NoSelectOption);
                return false;
            }
            return true;
        }

        private void AddPic_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ToAddPic_W_017007);
            // A null result means no group was chosen. ExecImages is passed as a callback that
            // asks the user to sync the new images manually.
            var groups = SelectImagesGroup.SelectGroup(_imageBLL);
            if (groups != null)
            {
                var win2 = new SelectPictures(_imageBLL, groups, ExecImages);
                win2.ShowDialog();
            }
        }
        private void ExecImages()
        {
            MessageBoxHelper.ShowMessage("图片银行有新图片添加，请手动同步图片到本地！");
        }

        private void SynchronousImage_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ToLoad_W_017002);
            _imageBLL.SynchronousImages(null);
        }

        private void QueryImage_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ToSearch_W_017005);
            if (string.IsNullOrWhiteSpace(TxtPicName.Text))
            {
                MessageBoxHelper.ShowMessage("请输入你要搜索的图片名称！");
                return;
            }
            //获取搜索到的图片
            _imageBLL.SearchImagesFromData(TxtPicName.Text);
        }

        private void CmbSortingWayName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isSumit)
            {
                _imageBLL.ListImagePagination();
            }
            else
            {
                isSumit = true;
            }
        }

        private void TxtPicName_KeyUp(object sender, KeyEventArgs e)
        {
            // Search runs on Enter, and also on any key release that leaves the box blank, so
            // clearing the text reruns the search. QueryImage_Click, by contrast, refuses blank
            // text.
            if(e.Key == Key.Return|| string.IsNullOrWhiteSpace(TxtPicName.Text)) 
            {
                FunctionRecord.Current.Record(GtaFunctions.ToSearch_W_017004);
                //获取搜索到的图片
                _imageBLL.SearchImagesFromData(TxtPicName.Text);
            }   
        }

        private void Item_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-click quoting works only with the left button while the page is in picker
            // mode, which is when the quote button is visible.
            if (e.ChangedButton != MouseButton.Left || !this.IsInitialized || !quoteImage.IsVisible)
            {
                return;
            }
            // Walks up from the clicked element to the ListBoxItem (e.Source) and ignores the
            // double-click if a CheckBox lies on that path. Content elements such as text runs are
            // not visuals, so their logical Parent is used instead of VisualTreeHelper.
            var temp = e.OriginalSource as DependencyObject;
            while (temp != null && temp != e.Source)
            {
                if (temp is CheckBox)
                {
                    return;
                }
                if (temp is FrameworkContentElement)
                {
                    temp = (temp as FrameworkContentElement).Parent;
                }
                else
                {
                    temp = VisualTreeHelper.GetParent(temp);
                }
            }
            // The double-clicked item becomes the selection, so the quote returns that image.
            var item = (ListBoxItem)sender;
            listBox.SelectedItem = item.Content;
            QuoteImage();
        }

        private void Query_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ToLoad_W_017001);
            // The hyperlink's Tag carries the group to synchronize; any other Tag is ignored.
            var group = (sender as Hyperlink).Tag as AliImageGroup2;
            if (group != null)
            {
                _imageBLL.SynchronousImages(group);
            }
        }

        private void _currentShops_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var currentShop = (sender as ComboBox).SelectedItem as JSON.GTA.Entity.OnlineShop;
            // A new ImageBLL replaces the old one for the new shop, and the DataContext is reset
            // so every binding follows it.
            if (currentShop!=_imageBLL.CurrentShop)
            {
                new AutoBuildSkuButton();
                this.DataContext = _imageBLL = new ImageBLL(currentShop);
                _imageBLL.RefrehGroups(null);
                _imageBLL.GetPhotoBankInfo();
                _imageBLL.ListImagePagination();
            }
        }

        private void ExportPic_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ToOutput_W_017011);
            if (CheckIsSelected())
            {
                var fileDialog = new Microsoft.Win32.SaveFileDialog();
                fileDialog.Title = "打开文件";
                fileDialog.Filter = "文件（.xlsx）|*.xlsx|所有文件|*.*";
                var result = fileDialog.ShowDialog();
                if (result == true)
                {
                    //启动异步线程导出文件
                    _imageBLL.IsWaiting = true;
                    _imageBLL.WaitMessage = "正在导出....";
                    var selectedPics = listBox.GetSelectedItems<AliImage2>().ToArray();
                    // ImportImageData receives the selected images and the chosen .xlsx path on a
                    // worker thread; DefaultCallBack then clears the wait message.
                    ThreadProxy.Execute(_imageBLL.ImportImageData, selectedPics, fileDialog.FileName, DefaultCallBack);
                }
            }
        }

        private void DefaultCallBack(ThreadProxyCallbackResult result)
        {
            // With a null result the waiting state stays set.
            if (result != null)
            {
                _imageBLL.IsWaiting = false;
                _imageBLL.WaitMessage = string.Empty;
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }
            }
        }

    }
}
