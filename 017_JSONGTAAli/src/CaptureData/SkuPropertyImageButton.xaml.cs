using JSON.GTA.Entity;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using System;

namespace JSON.GTA.Ali.CaptureData
{
    /// <summary>
    /// 包含文本的按钮：
    /// </summary>
    public partial class SkuPropertyImageButton : UserControl
    {
        /// <summary>
        /// 选择本地图片。
        /// </summary>
        public event EventHandler<RoutedEventArgs> selectLocalImageClick;

        /// <summary>
        /// 选择网络图片。
        /// </summary>
        public event EventHandler<RoutedEventArgs> selectOnlineImageClick;

        /// <summary>
        /// 图片银行。
        /// </summary>
        public event EventHandler<RoutedEventArgs> selectImageBankClick;

        /// <summary>
        /// 删除图片。
        /// </summary>
        public event EventHandler<RoutedEventArgs> removeImageClick;

        /// <summary>
        /// 构造函数
        /// </summary>
        public SkuPropertyImageButton()
        {
            // Each of the four inner ImageButtons forwards its Click to one event. In order they
            // are local image, online image, image bank and remove.
            InitializeComponent();
        }

        /// <summary>
        /// 选择本地图片。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void selectLocalImage_Click(object sender, RoutedEventArgs e)
        {
            // With no subscriber the click is ignored. The inner ImageButton is passed as sender,
            // and the original RoutedEventArgs is shared, so a subscriber that sets Handled stops
            // the Click from bubbling further.
            if (selectLocalImageClick != null)
            {
                selectLocalImageClick(sender, e);
            }
        }

        /// <summary>
        /// 选择网络图片。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void selectOnlineImage_Click(object sender, RoutedEventArgs e)
        {
            if (selectOnlineImageClick != null)
            {
                selectOnlineImageClick(sender, e);
            }
        }

        /// <summary>
        /// 图片银行。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void selectImageBank_Click(object sender, RoutedEventArgs e)
        {
            if (selectImageBankClick != null)
            {
                selectImageBankClick(sender, e);
            }
        }

        /// <summary>
        /// 删除图片。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void removeImage_Click(object sender, RoutedEventArgs e)
        {
            // Only this button has a name, so code-behind can reach it as removeImage.
            if (removeImageClick != null)
            {
                removeImageClick(sender, e);
            }
        }
    }
}
