/*
 * Collects images from two sources: local files picked through SelectImageHelper, and URLs typed
 * one per line. Each batch is checked on a worker thread by ViewModel.VerifyImageDatas through
 * ThreadProxy, and the entries not flagged IsException are appended to ViewModel.ImageDatas, the
 * shared pending list. Every handler works on that one view model, which is also the DataContext,
 * so list changes reach the screen through bindings. After a checked batch the cancel button's
 * caption becomes "继续上传", and Cancel_Click reads that caption to choose between closing and
 * running another batch. OK_Click enforces the count limit, copies the list into ImageUrls and
 * ImageDatas, then sets DialogResult so callers can read both after the dialog closes.
 */
using JSON.GTA.Controls;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JSON.GTA.BasicLibrary;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// NewAddImages.xaml 的交互逻辑
    /// </summary>
    public partial class NewAddImages : BaseWindow
    {
        /// <summary>
        /// The one view model that all handlers read and write. It is assigned in the constructor,
        /// before any event handler can run.
        /// </summary>
        NewAddImagesViewModel ViewModel;

        /// <summary>
        /// count is the largest number of images allowed. Zero means no limit: it is shown as "∞"
        /// and the check in OK_Click is skipped. The other arguments pass straight on to the view
        /// model, together with this window.
        /// </summary>
        public NewAddImages(Func<string[]> getImages, OnlineShop CurrentShop, int count = 1, Entity.SelectImageType selectImageType = Entity.SelectImageType.Local, bool isImmobilization = false)
        {
            InitializeComponent();
            DataContext = ViewModel = new NewAddImagesViewModel(getImages, CurrentShop, count, selectImageType, this, isImmobilization);
            if (count == 0)
            {
                this._Count.Text = "∞";
            }
            else
            {
                this._Count.Text = count.ToString();
            }
            // Fills the reference combo box with every value of HasReferenceImage.
            cmbReference.ItemsSource = Enum.GetValues(typeof(HasReferenceImage));
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            OnHyperLinkClick();
        }

        /// <summary>
        /// Shared by the hyperlink, both border clicks and the continue path of the cancel button
        /// when the local type is active. Nothing happens if the picker returns false.
        /// </summary>
        private void OnHyperLinkClick()
        {

            IEnumerable<Uri> uris;
            if (SelectImageHelper.SelectLocalImages(out uris, true, true, true))
            {
                // Files are passed on as absolute URI strings, the same form as typed online URLs,
                // so VerifyImageDatas takes one kind of input for both sources.
                IEnumerable<string> localUris = uris.Select(item => item.AbsoluteUri);
                ViewModel.IsWaiting = true;
                ViewModel.WaitMessage = "正在校验....";
                // The callback clears the waiting state before anything else, so the busy
                // indicator goes away on both error and success.
                ThreadProxy.Execute(ViewModel.VerifyImageDatas, localUris, (ThreadProxyCallbackResult obj) =>
                {
                    ViewModel.IsWaiting = false;
                    ViewModel.WaitMessage = "";
                    if (obj.HasError)
                    {
                        MessageBoxHelper.ShowMessage(obj.Error.Message);
                        return;
                    }
                    // The dialog now shows the local result view, and the cancel button turns into
                    // a continue button; Cancel_Click tells the two apart only by this caption.
                    ViewModel.IsLocalUploading = true;
                    this._cancel.Content = "继续上传";
                    try
                    {
                        // The good and failed entries are counted separately. For example, 5
                        // checked files with 1 exception show 4 and 1, and only the 4 are
                        // appended.
                        ViewModel.LocalUploadingDatas = obj.Result as ImageDatas[];
                        this._succeedLocalLength.Text = ViewModel.LocalUploadingDatas.Where(o => !o.IsException).Count().ToString();
                        this._failLocalLength.Text = ViewModel.LocalUploadingDatas.Where(o => o.IsException).Count().ToString();
                        var temp = ViewModel.LocalUploadingDatas.Where(o => !o.IsException);
                        // New items go after those already in the list instead of replacing them,
                        // so repeated batches add up.
                        if (temp.IsEmptyAndGreaterThanZero())
                        {
                            foreach (var item in temp)
                            {
                                ViewModel.ImageDatas.Add(item);
                            }
                        }
                        ViewModel.OnSelectedVisibility(false);
                    }
                    catch (Exception)
                    {
                    }
                },null);
            }
        }
        /// <summary>
        /// Filled by OK_Click with the absolute URI of each chosen image, in the list's current
        /// order.
        /// </summary>
        public string[] ImageUrls { get; set; }

        /// <summary>
        /// A null group clears the selected group. A group with a negative GroupId is ignored and
        /// keeps the previous selection. A GroupId of zero or more becomes the selection.
        /// </summary>
        public void RefrehGroupsPic(AliImageGroup2 group)
        {
            if (this.ViewModel != null)
            {
                if (group == null)
                {
                    this.ViewModel.SelectedGroup = null;
                    return;
                }
                if (group.GroupId >= 0)
                {
                    this.ViewModel.SelectedGroup = group;
                }

            }
        }
        /// <summary>
        /// Array of the chosen items, copied in OK_Click at the same time as ImageUrls.
        /// </summary>
        public ImageDatas[] ImageDatas { get; set; }
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // With Count 3 and four images chosen, a message is shown and the dialog stays open.
            // With Count 0, any number passes.
            if (this.ViewModel.Count != 0 && ViewModel.ImageDatas.Count > this.ViewModel.Count)
            {
                MessageBoxHelper.ShowMessage("所选图片超出限制数量");
                return;
            }

            // The order follows ViewModel.ImageDatas, so drag reordering in Grid_Drop decides the
            // output order.
            ImageUrls = ViewModel.ImageDatas.Select(o => o.ImageUrl.AbsoluteUri).ToArray();
            ImageDatas = ViewModel.ImageDatas.ToArray();

            this.DialogResult = true;
        }

        /// <summary>
        /// A caption of "取消" closes the dialog with DialogResult false. Any other caption, such as
        /// the "继续上传" set after a batch, starts another batch for the active select type.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Button but = sender as Button;
            if (but.Content.ToString() == "取消")
            {
                this.DialogResult = false;
                return;
            }

            switch (ViewModel.SelectImageType)
            {
                //---------------------当前只有右边上传本地图片触发当前操作---------------------// 
                case Entity.SelectImageType.Local:
                    OnHyperLinkClick();
                    break;

                //---------------------当前只有左边上传网络图片触发当前操作---------------------// 
                case Entity.SelectImageType.Online:
                    // For the online type, the online result view is hidden and the caption goes
                    // back to "取消", so the next click closes the dialog.
                    ViewModel.IsOnlineUploading = false;
                    but.Content = "取消";
                    break;
            }
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag holds the ImageDatas item. The item is removed from the pending
            // list and unmarked so it no longer shows as selected.
            ImageDatas a = (sender as ImageButton).Tag as ImageDatas;
            ViewModel.ImageDatas.Remove(a);
            a.Selected = false;
            ViewModel.OnSelectedVisibility(true);
        }

        /// <summary>
        /// Same branching as the continue path of Cancel_Click, but started by a click on the
        /// border, so the caption is reset on _cancel directly.
        /// </summary>
        private void _border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            switch (ViewModel.SelectImageType)
            {
                //---------------------当前只有右边上传本地图片触发当前操作---------------------// 
                case Entity.SelectImageType.Local:
                    OnHyperLinkClick();
                    break;

                //---------------------当前只有左边上传网络图片触发当前操作---------------------// 
                case Entity.SelectImageType.Online:
                    ViewModel.IsOnlineUploading = false;
                    this._cancel.Content = "取消";
                    break;
            }
        }

        private void AddOnlineImages_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(ViewModel.OnlineUrlsText))
            {
                // The text is split on CR and LF and blank pieces are dropped, so "a\r\n\r\nb"
                // gives two URLs.
                var urls = ViewModel.OnlineUrlsText.Split(new[] { '\r', '\n' }).Where(o => !string.IsNullOrWhiteSpace(o)).ToArray();
                ViewModel.IsWaiting = true;
                ViewModel.WaitMessage = "正在校验....";
                ThreadProxy.Execute(ViewModel.VerifyImageDatas, urls, (ThreadProxyCallbackResult obj) =>
                {
                    ViewModel.IsWaiting = false;
                    ViewModel.WaitMessage = "";
                    if (obj.HasError)
                    {
                        MessageBoxHelper.ShowMessage(obj.Error.Message);
                        return;
                    }
                    ViewModel.IsOnlineUploading = true;
                    // The input box is cleared only after a batch passes verification, so on error
                    // the typed URLs remain for correction.
                    ViewModel.OnlineUrlsText = null;
                    this._cancel.Content = "继续上传";
                    try
                    {
                        ViewModel.OnlineUploadingDatas = obj.Result as ImageDatas[];
                        this._succeedUploadingLength.Text = ViewModel.OnlineUploadingDatas.Where(o => !o.IsException).Count().ToString();
                        this._failUploadingLength.Text = ViewModel.OnlineUploadingDatas.Where(o => o.IsException).Count().ToString();
                        var temp = ViewModel.OnlineUploadingDatas.Where(o => !o.IsException);
                        if (temp.IsEmptyAndGreaterThanZero())
                        {
                            foreach (var item in temp)
                            {
                                ViewModel.ImageDatas.Add(item);
                            }
                        }
                        ViewModel.OnSelectedVisibility(false);
                    }
                    catch (Exception ex)
                    {
                        MessageBoxHelper.ShowMessage(ex.Message);
                    }
                }, null);

            }
            else
            {
                MessageBoxHelper.ShowMessage("请输入需要添加的Url");
            }
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // The checkbox's Tag carries its ImageDatas item, and the checked state is copied into
            // Selected.
            ImageDatas ids = (sender as CheckBox).Tag as ImageDatas;
            ids.Selected = true;
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            ImageDatas ids = (sender as CheckBox).Tag as ImageDatas;
            ids.Selected = false;
        }

        /// <summary>
        /// Here the Tag holds a ListBoxItem, and unchecking deselects that row in the list.
        /// </summary>
        private void CheckBox_Unchecked_1(object sender, RoutedEventArgs e)
        {
            ((sender as CheckBox).Tag as ListBoxItem).IsSelected = false;
        }

        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            AliImageGroup2 g2 = e.NewValue as AliImageGroup2;
            this.RefrehGroupsPic(g2);
        }

        private void TreeViewItem_Expanded(object sender, RoutedEventArgs e)
        {
            AliImageGroup2 g2 = ((TreeViewItem)sender).Header as AliImageGroup2;
            // Child groups are loaded only when a group with a positive GroupId is expanded and
            // its ChildrenGroups is still the same instance as AliImageGroup2.EmptyArray, which is
            // a reference comparison, not a length test.
            if (g2 != null && g2.GroupId > 0 && g2.ChildrenGroups == AliImageGroup2.EmptyArray)
            {
                this.ViewModel.RefrehGroups(g2);
            }
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            OnHyperLinkClick();
        }

        /// <summary>
        /// Starts a move drag carrying the pressed Border's DataContext. DoDragDrop does not return
        /// until the drag operation ends.
        /// </summary>
        private void Grid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.ButtonState == MouseButtonState.Pressed)
                {
                    if (sender is Border)
                    {
                        var item = sender as Border;
                        System.Windows.DragDrop.DoDragDrop(item, item.DataContext, DragDropEffects.Move);
                    }
                }
            }
            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// Swaps the dragged item with the one it is dropped on. Dragging the item at index 0 onto
        /// index 2 swaps those two, and the item at index 1 stays in place.
        /// </summary>
        private void Grid_Drop(object sender, DragEventArgs e)
        {
            ImageDatas sourceItemVM = e.Data.GetData(typeof(ImageDatas)) as ImageDatas;
            if (sender is Border)
            {
                ImageDatas targetItemVM = ((Border)sender).DataContext as ImageDatas;
                if ((sourceItemVM != null) && (targetItemVM != null))
                {
                    var sourceIndex = ViewModel.ImageDatas.IndexOf(sourceItemVM);
                    var targetIndex = ViewModel.ImageDatas.IndexOf(targetItemVM);
                    ViewModel.ImageDatas[sourceIndex] = targetItemVM;
                    ViewModel.ImageDatas[targetIndex] = sourceItemVM;
                }
            }
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // Sets Selected on every item in GroupsImages to match the header checkbox. An
            // indeterminate (null) state counts as unchecked.
            if (((CheckBox)sender).IsChecked == true)
            {
                foreach (var item in ViewModel.GroupsImages)
                {
                    item.Selected = true;
                }
            }
            else
            {
                foreach (var item in ViewModel.GroupsImages)
                {
                    item.Selected = false;
                }
            }
        }

        private void QueryImage_Click(object sender, RoutedEventArgs e)
        {
            // Reloads the group images through the view model for the current query.
            ViewModel.OnGroupsImages();
        }

        /// <summary>
        /// Hides both result views, unmarks the product images, then empties the pending list and
        /// the list box selection. SelectedVisibility is set to the string "Collapsed" to hide the
        /// selected-images panel.
        /// </summary>
        private void empty_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.IsLocalUploading = false;
            ViewModel.IsOnlineUploading = false;
            if (ViewModel.ProductImageDatas.IsEmptyAndGreaterThanZero())
            {
                foreach (var item in ViewModel.ProductImageDatas)
                {
                    item.Selected = false;
                }
            }
            ViewModel.ImageDatas.Clear();
            _listBoxGroups.SelectedItems.Clear();
            ViewModel.SelectedVisibility = "Collapsed";
            MessageBoxHelper.ShowMessage("清空成功");
        }
    }

}
