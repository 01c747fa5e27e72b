/*
 * A window where the user picks an image group in a tree and queries that group's unreferenced
 * images on a background thread. It then queues a task that deletes those images one by one.
 * Query_Click passes Query to ThreadProxy with QueryCallback as the callback. QueryCallback builds
 * a task label from the selected group and adds DelUnUseImages to TaskEngine with the images as
 * its argument. Child groups are loaded when a tree node expands, and the window cannot be closed
 * while the BLL reports it is busy.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using JSON.GTA.Utilities;
using JSON.GTA.Ali.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Tasks;
using JSON.GTA.Ali.Entity;


namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// QueryUnUseImages.xaml 的交互逻辑
    /// </summary>
    public partial class QueryUnUseImages : BaseWindow
    {
        private readonly ViewModel _viewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="QueryUnUseImages"/> class.
        /// </summary>
        /// <param name="imageBLL">The image BLL.</param>
        public QueryUnUseImages(ImageBLL imageBLL)
        {
            InitializeComponent();
            // The same view model instance is the data context of both the window and the tree.
            this.treeView.DataContext = this.DataContext = _viewModel = new ViewModel(imageBLL);
        }

        /// <summary>
        /// Raises the <see cref="E:Closing"/> event.
        /// </summary>
        /// <param name="e">The <see cref="System.ComponentModel.CancelEventArgs"/> instance containing the event data.</param>
        protected override void OnClosing(CancelEventArgs e)
        {
            // The busy check reads ImageBLL.IsWaiting, not the view model's flag. Setting e.Cancel
            // keeps the window open, and base.OnClosing still runs.
            if (_viewModel.ImageBLL.IsWaiting) { e.Cancel = true; MessageBoxHelper.ShowMessage("正在处理中，请稍后..."); }
            base.OnClosing(e);
        }
        /// <summary>
        /// Gets the images.
        /// </summary>
        /// <value>The images.</value>
        public AliImage2[] Images { get { return _viewModel.Images; } }
        /// <summary>
        /// Gets the selected group.
        /// </summary>
        /// <value>The selected group.</value>
        public AliImageGroup2 SelectedGroup { get { return _viewModel.SelectedGroup; } }
       private void TreeViewItem_Expanded(object sender, RoutedEventArgs e)
       {
           var group = ((TreeViewItem)sender).Header as AliImageGroup2;
           // A group whose ChildrenGroups is still the shared EmptyArray instance (a reference
           // comparison) has not been loaded yet. Groups with GroupId 0 or less are never
           // refreshed here.
           if (group != null && group.GroupId > 0 && group.ChildrenGroups == AliImageGroup2.EmptyArray)
           {
               _viewModel.ImageBLL.RefrehGroups(group);
           }
       }
       private void Query_Click(object sender, RoutedEventArgs e)
       {
           if (this.treeView.SelectedItem != null)
           {
               // Nothing happens without a selection. A selected item that is not an
               // AliImageGroup2 is passed to Query as null.
               ThreadProxy.Execute(this.Query, treeView.SelectedItem as AliImageGroup2, QueryCallback, null);
           }
       }

        /// <summary>
        /// Querys the specified group.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <returns>AliImage2[].</returns>
        public AliImage2[] Query(AliImageGroup2 group)
        {
            try
            {
                // The flag is set before the message because setting IsWaiting clears Message.
                _viewModel.IsWaiting = true;
                _viewModel.Message = "正在获取未引用的图片,图片越多时间越长……";
                _viewModel.SelectedGroup = group;
                _viewModel.Images = _viewModel.ImageBLL.GetImageDatas2(group).ToArray();
                return _viewModel.Images;
            }
            finally {
                // The finally block resets the waiting state and message even when GetImageDatas2
                // throws.
                _viewModel.IsWaiting = false; _viewModel.Message = string.Empty;
            }
        }
        private void QueryCallback(ThreadProxyCallbackResult result)
        {
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
                return;
            }
            var images = result.Result as AliImage2[];
            // Both a null result and an empty array lead to the not-found message instead of a
            // task.
            if (null != images && images.Any())
            {
                string message = string.Empty;
                // With no selected group, the task is labelled as covering all groups.
                if (null == _viewModel.SelectedGroup)
                {
                    message = "正在删除【所有分组】未引用图片...";
                }
                else
                {
                    message = "正在删除【" + _viewModel.SelectedGroup.GroupName + "】未引用图片...";
                }
                // The images array is wrapped in an object array as the task arguments, matching
                // the Action's first parameter.
                TaskEngine.AddTask(new GTATask(message, new Action<AliImage2[],GTATask>(this.DelUnUseImages), true, false, new object[] { images }));
            }
            else {
                MessageBoxHelper.ShowMessage("未查询到未引用图片,请重试或检查图片银行!");
            }
        }
        private void DelUnUseImages(AliImage2[] images,GTATask task)
        {
            // A failure is counted when DelUnUse returns false or throws, and the loop carries on.
            // For example, 10 images with 2 failures reports 8 succeeded and 2 failed.
            int error = 0;
            for (int i = 0; i < images.Length; i++)
            {
                try
                {
                    // Progress is numbered from 1, so the first image shows as 1/N.
                    task.Message = string.Format("正在删除第 {0}/{1} 张图片……", i + 1, images.Length);
                    if (!_viewModel.ImageBLL.DelUnUse(images[i])) { error++; }
                }
                catch {
                    error++;
                }
            }
            if (0 == error)
            {
                task.Message =  string.Format( string.Format("删除未引用图片完成,删除成功:{0}张", images.Length));
            }
            else{
                task.Message = string.Format(string.Format("删除未引用图片完成,删除成功:{0}张,删除失败:{1}张", images.Length - error, error));
            }
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
