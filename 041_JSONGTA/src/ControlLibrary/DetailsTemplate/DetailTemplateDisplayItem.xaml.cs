/*
 * Hosts one detail-template item. When its content is a TemplateImage, it copies its own rendered
 * width into ImageWidth so the image can size to the item. The width is refreshed both when the
 * content is replaced and every time the control is resized.
 */
using System;
using JSON.GTA.DetailsTemplate;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary.DetailsTemplate
{
    /// <summary>
    /// DetailTemplateDisplayItem.xaml 的交互逻辑
    /// </summary>
    public partial class DetailTemplateDisplayItem : UserControl
    {
        /// <summary>
        /// Defaults to NaN and is only written while the content is a TemplateImage, so later
        /// non-image content keeps the last value written.
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty = DependencyProperty.Register(
    "ImageWidth", typeof(double), typeof(DetailTemplateDisplayItem),
                                    new PropertyMetadata(Double.NaN));
        public DetailTemplateDisplayItem()
        {
            InitializeComponent();
        }

        public double ImageWidth
        {
            set { SetValue(ImageWidthProperty, value); }
            get { return (double)GetValue(ImageWidthProperty); }
        }

        /// <summary>
        /// 容器的值修改了，视图重新计算
        /// </summary>
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            CalcImageWidth();
        }

        private void CalcImageWidth()
        {
            if (Content is TemplateImage)
            {
                // SetCurrentValue changes the value without replacing any binding or style setter
                // on ImageWidth, as SetValue would.
                SetCurrentValue(ImageWidthProperty, this.ActualWidth);
            }
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            CalcImageWidth();
        }
    }
}
