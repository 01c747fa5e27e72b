/*
 * Lists the images of one group, bound to a DataModle built from two ImageBLL instances, with a
 * select-all box and two delete actions. Deleting the selection keeps only selected images that
 * have no references and a blank title. Deleting the group takes every model item with a blank
 * title. Both actions confirm with the count before passing the array to DataModle.DelUnUse.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// SelectedGroupingNoReferenceImages.xaml 的交互逻辑
    /// </summary>
    public partial class SelectedGroupingNoReferenceImages : BaseWindow
    {
        private DataModle _dataModle;
        private ImageBLL _imageBll;
        public SelectedGroupingNoReferenceImages(ImageBLL imgBll, ImageBLL imgBll2)
        {
            _imageBll = imgBll;
            InitializeComponent();
            // The view's DataContext and _dataModle are the same instance, so the handlers act on
            // what the view is bound to.
            this.DataContext = _dataModle = new DataModle(imgBll,this,imgBll2);
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            
            // IsChecked is a nullable bool; only true selects, so null or false unselects all.
            if (((CheckBox) sender).IsChecked == true)
            {
                listBox.SelectAll();
            }
            else
            {
                listBox.UnselectAll();
            }
        }



        private void BtnDelCheckedPic_Click(object sender, RoutedEventArgs e)
        {
            // A selected image qualifies only if ReferenceCount is 0 and its Title is blank.
            var items = listBox.GetSelectedItems<AliImage2>()
                .Where(item => (item.ReferenceCount == 0 && string.IsNullOrWhiteSpace(item.Title)))
                .ToArray();
            if (items.Length > 0)
            {
                if (
                    MessageBoxHelper.Confirm(
                        string.Format("确定删除当前选中的<B>{0}</B>张未引用的图片（<Font Color='Red'>同时会删除速卖通后台，删除后<B>7日内</B>可以从速卖通后台<B>图片回收站</B>中还原</Font>）?", items.Length)))
                {
                    _dataModle.DelUnUse(items); 
                }
            }
            else
            {
                // Reached when nothing qualifies, including when nothing is selected.
                MessageBoxHelper.ShowMessage("选中的图片已被删除");
            }
        }

        private void BtnDelPic_Click(object sender, RoutedEventArgs e)
        {
            // Filters on a blank Title only and does not check ReferenceCount.
            var items = _dataModle.Items
               .Where(s => string.IsNullOrWhiteSpace(s.Title))
               .ToArray();

            
            // The confirmation shows the count; declining deletes nothing.
            if (items.Length > 0)
            {
                if (
                    MessageBoxHelper.Confirm(
                        string.Format("确定删除当前组<B>{0}</B>张未引用的图片（<Font Color='Red'>同时会删除速卖通后台，删除后<B>7日内</B>可以从速卖通后台<B>图片回收站</B>中还原</Font>）?", items.Length)))
                {
                    _dataModle.DelUnUse(items);
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("当前没有图片要删除");
            }
        }


    }
}
