/*
 * A dialog for browsing image groups in a tree and confirming one. The constructor makes the given
 * ImageBLL the DataContext and loads the root groups before InitializeComponent. Expanding a group
 * loads its child groups on demand, and selecting a node sets ImageBLL.SelectedGroup. Query runs
 * the unreferenced-image check for that group on ThreadProxy; on success the dialog closes with
 * true, and on error the message is shown and the dialog stays open. ShowWindow moves the call
 * onto the UI thread when needed.
 */
using System;
using System.Windows;
using JSON.GTA.Ali.Entity;

using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 目前提供给业务员的是一个简单的界面
    /// </summary>
    public partial class ImageBankThin : JSON.GTA.ControlLibrary.BaseWindow
    {
        /// <summary>
        /// 当前选择的图片分组
        /// </summary>
        private AliImageGroup2 group;

        /// <summary>
        /// 图片管理类
        /// </summary>
        public JSON.GTA.Ali.BLL.ImageBLL ImageBLL { get; private set; }

        /// <summary>
        /// 构造
        /// </summary>
        public ImageBankThin(JSON.GTA.Ali.BLL.ImageBLL imageBLL)
        {
            //获取图片分组列表
            this.DataContext = ImageBLL = imageBLL;

            // 默认刷新跟目录分组
            ImageBLL.RefrehGroups(null);

            InitializeComponent();
        }

        #region 公开的调用窗口方法

        /// <summary>
        /// 显示窗口
        /// </summary>
        /// <param name="imageBll"></param>
        /// <param name="currentShop"></param>
        /// <returns></returns>
        internal static bool ShowWindow(JSON.GTA.Ali.BLL.ImageBLL imageBll, JSON.GTA.Entity.ONLINE_SHOP currentShop)
        {
            // On the UI thread the window is built and shown modally here. Any other thread
            // re-enters this method synchronously through the Dispatcher, so the window is always
            // created on the UI thread.
            if (ApplicationExt.IsUIThread(Application.Current))
            {
                var window = new ImageBankThin(imageBll);
                return window.ShowDialog() == true;
            }

            Func<JSON.GTA.Ali.BLL.ImageBLL, JSON.GTA.Entity.ONLINE_SHOP, bool> func = ShowWindow;
            return (bool)Application.Current.Dispatcher.Invoke(func, imageBll, currentShop);
        }

        #endregion 公开的调用窗口方法

        #region 事件处理

        /// <summary>
        /// 订阅分组节点的拓展事件
        /// </summary>
        private void TreeViewItem_Expanded(object sender, RoutedEventArgs e)
        {
            // The handler expects a TreeViewItem as sender; any other sender throws on this cast.
            var treeViewItem = (System.Windows.Controls.TreeViewItem)sender;
            // Only nodes holding an AliImageGroup2 can trigger a load. The check below also skips
            // the root and groups whose children were already loaded.
            var groupInfo = treeViewItem.Header as AliImageGroup2;

            //1. 可视树节点是图片组节点
            //2. 图片组不是根节点
            //3. 图片组下面没有子分组（如果图片组下面有子分组，则为非空）
            if (groupInfo != null && groupInfo.GroupId > 0 &&
                groupInfo.ChildrenGroups == AliImageGroup2.EmptyArray)
            {
                //如果是可视树的根节点，则拓展事件就意味着加载其下面的所有分组
                //不需要额外的处理
                ImageBLL.RefrehGroups(groupInfo);
            }
        }

        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Selecting a node that is not a group yields null, which clears
            // ImageBLL.SelectedGroup.
            group = e.NewValue as AliImageGroup2;

             //刷新当前分组的图片列表数据
            RefrehGroupsPic(group);
        }

        /// <summary>
        /// 改变TreeView的当前正在选择的图片分组值<br />移除以前正在显示的分页列表，通知组件显示正在载入数据，改变选择分组值
        /// </summary>
        public void RefrehGroupsPic(AliImageGroup2 group)
        {
            if (group == null)
            {
                ImageBLL.SelectedGroup = null;
                return;
            }
            // Negative ids leave SelectedGroup unchanged, while id 0 is accepted.
            if (group.GroupId >= 0)
            {
                ImageBLL.SelectedGroup = group;
            }
        }

        private void Query_Click(object sender, RoutedEventArgs e)
        {
            // Needs a tree selection first; otherwise only a message is shown.
            if (this.treeView.SelectedItem == null)
            {
                ControlLibrary.MessageBoxHelper.ShowMessage("请先选择图片分组");
                return;
            }
            ThreadProxy.Execute(QueryImages,DefaultCallback);
            
        }

        private void QueryImages()
        {
            // A true result becomes an exception, so DefaultCallback shows its message and the
            // dialog stays open. A false result lets the dialog close with true.
            if (ImageBLL.GetGroupUnreferencedImages(ImageBLL.SelectedGroup))
            {
                throw new Exception("当前分组没有未引用的图片！");
            }
        }

        private void DefaultCallback(ThreadProxyCallbackResult result)
        {
            if (result.HasError)
            {
                ControlLibrary.MessageBoxHelper.ShowMessage(result.Error.Message);
                return;
            }

            // Setting DialogResult closes the modal window and makes ShowWindow return true.
            this.DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing without a DialogResult makes ShowDialog return false, so ShowWindow returns
            // false.
            this.Close();
        }

        #endregion 事件处理
    }
}
