/*
 * A modal dialog lets the user pick an image group from a tree bound to an ImageBLL, loading child
 * groups only when a node is expanded. The static SelectGroup opens the dialog and returns the
 * chosen group, switching to the UI thread first when it is called from another thread.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// SelectImagesGroup.xaml 的交互逻辑
    /// </summary>
    public partial class SelectImagesGroup
    {
        readonly ImageBLL _imageBLL;
        /// <summary>
        /// In design mode the BLL is neither stored nor refreshed, so DataContext ends up null and
        /// Tips stays null; otherwise the top-level groups are requested with a null parent before
        /// the tree is built.
        /// </summary>
        public SelectImagesGroup(ImageBLL imageBll,string tips)
        {
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                _imageBLL = imageBll;
                _imageBLL.RefrehGroups(null);
                Tips = tips;
            }
            InitializeComponent();
            DataContext = _imageBLL;
        }
        public string Tips { get; }

        private void TreeViewItem_Expanded(object sender, RoutedEventArgs e)
        {
            var item = ((TreeViewItem)sender).Header as AliImageGroup2;
            // Children are fetched only while ChildrenGroups is still the shared EmptyArray
            // instance (a reference comparison) and GroupId is positive, so a node whose children
            // are already loaded is not fetched again when it is expanded a second time.
            if (item != null && item.GroupId > 0 && item.ChildrenGroups == AliImageGroup2.EmptyArray)
            {
                _imageBLL.RefrehGroups(item);
            }
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to true closes the window and makes ShowDialog return true;
            // without a selected group the dialog stays open.
            if (treeView.SelectedItem != null && treeView.SelectedItem is AliImageGroup2)
            {
                this.DialogResult = true;
            }
            else
            {
                MessageBoxHelper.ShowDialogMessage("请选择一个图片分组");
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Off the UI thread, this method calls itself through Dispatcher.Invoke, so the caller
        /// blocks until the dialog closes; it returns null on cancel.
        /// </summary>
        internal static AliImageGroup2 SelectGroup(ImageBLL imageBll,string tips=null)
        {
            if (Application.Current.IsUIThread()) 
            {
                var win = new SelectImagesGroup(imageBll,tips);
                if (win.ShowDialog() == true)
                {
                    return win.treeView.SelectedItem as AliImageGroup2;
                }
                return null;
            }
            else
            {
                return (AliImageGroup2)Application.Current.Dispatcher.Invoke(new Func<ImageBLL, string, AliImageGroup2>(SelectGroup), imageBll,tips);
            }
        }
    }
}
