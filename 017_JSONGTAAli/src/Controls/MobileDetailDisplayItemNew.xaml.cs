/*
 * Keeps the ImageWidth dependency property equal to the control's rendered width while its content
 * is a ProductDetailNewForImge. It recomputes the width both when the content is replaced and when
 * the render size changes.
 */
using JSON.GTA.Ali.Entity;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// MobileDetailDisplayItemNew.xaml 的交互逻辑
    /// </summary>
    public partial class MobileDetailDisplayItemNew : UserControl
    {
        /// <summary>
        /// Defaults to NaN and stays NaN until matching content is present and a content or size
        /// change has run CalcImageWidth.
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty = DependencyProperty.Register("ImageWidth", typeof(double), typeof(MobileDetailDisplayItemNew), new PropertyMetadata(double.NaN));

        public MobileDetailDisplayItemNew()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 图片宽度
        /// </summary>
        public double ImageWidth
        {
            get
            {
                return (double)GetValue(ImageWidthProperty);
            }
            set
            {
                SetValue(ImageWidthProperty, value);
            }
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            CalcImageWidth();
        }

        /// <summary>
        /// 计算图片宽度
        /// </summary>
        private void CalcImageWidth()
        {
            // SetCurrentValue changes the value without removing a binding or local value set on
            // ImageWidth. For any other content type, the last computed width is left in place.
            if (Content is ProductDetailNewForImge)
            {
                (this as MobileDetailDisplayItemNew).SetCurrentValue(MobileDetailDisplayItemNew.ImageWidthProperty, ActualWidth);
            }
        }

        /// <summary>
        /// Runs after each layout resize, so ImageWidth follows ActualWidth as the control grows or
        /// shrinks.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            CalcImageWidth();
        }
    }
}
