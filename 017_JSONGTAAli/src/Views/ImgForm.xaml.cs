/*
 * Window that shows the pictures used when an SKU attribute image is replaced: SetImages binds the
 * sequence it is given to the list, and IsFromWhichMethod records where those pictures came from.
 */
using System.Collections.Generic;
using JSON.GTA.ControlLibrary;
using JSON.GTA.ControlLibrary.MelroDex;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 替换 SKU 属性图时用到的图片（替换图的地址及下载到本机的文件）
    /// </summary>
    public partial class ImgForm : BaseWindow
    {
        /// <summary>
        /// 图片的来源
        /// </summary>
        public enum FromWhichMethod
        {
            /// <summary>
            /// 由本程序下载（没有设置图片处理服务时）
            /// </summary>
            BlueCrawling
        }

        public ImgForm()
        {
            this.InitializeComponent();
        }

        public FromWhichMethod IsFromWhichMethod { get; set; }

        /// <summary>
        /// 显示这些图片
        /// </summary>
        public void SetImages(IEnumerable<ImagesData> images)
        {
            // Each call replaces the list shown before, and a null argument leaves the list empty.
            this.listImages.ItemsSource = images;
        }
    }
}
