/*
 * Code-behind for a dialog that shows a set of ImagesData one at a time, with
 * PreviewImageViewModels as its data context and a list offering two view options. The previous
 * and next arrows move the model's Index within bounds. EnabledConvert then swaps the arrow
 * bitmaps to mark the first and last positions. Closing sets DialogResult to true, and datas hands
 * the model's images back to the caller.
 */
using JSON.GTA.Utilities;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace JSON.GTA.ControlLibrary.MelroDex
{
    /// <summary>
    /// 图片预览
    /// </summary>
    public partial class PreviewImage : BaseWindow
    {
        PreviewImageViewModels viewModels;
        /// <summary>
        /// JSON.GTA.ControlLibrary.MelroDex.PreviewImage
        /// </summary>
        /// <param name="index">展示图片索引</param>
        /// <param name="imagesDatas">展示图片集合</param>
        public PreviewImage(int index, ImagesData[] imagesDatas)
        {
            InitializeComponent();
            this.DataContext = viewModels = new PreviewImageViewModels(index, imagesDatas);
            this.EnabledConvert();

            _listBox.ItemsSource = new string[] { "译图", "原图" };

            this.Closed += PreviewImage_Closed;
        }

        private void PreviewImage_Closed(object sender, EventArgs e)
        {
            DialogResult = true;
        }

        /// <summary>
        /// 保存的图片
        /// </summary>
        public ImagesData[] datas { get { return viewModels.ImagesDatas; } }

        public void EnabledConvert()
        {
            // The first position uses the alternate previous-arrow bitmap and the last uses the
            // alternate next-arrow bitmap. With a single image, Index 0 takes only the first
            // branch, so the next arrow keeps its normal bitmap.
            if (viewModels.Index == 0)
            {
                _Reduction.Source =this.FindResource("_Reduction(1)") as BitmapImage;
                _Add.Source = this.FindResource("_Add") as BitmapImage;

            }
            else if (viewModels.Index == viewModels.ImagesDatas.Count() - 1)
            {
                _Reduction.Source = this.FindResource("_Reduction") as BitmapImage;
                _Add.Source = this.FindResource("_Add(1)") as BitmapImage;
            }
            else
            {
                _Reduction.Source = this.FindResource("_Reduction") as BitmapImage;
                _Add.Source = this.FindResource("_Add") as BitmapImage;
            }
        }

        private void _Reduction_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Index never goes below 0; EnabledConvert runs after each move to refresh both
            // arrows.
            if (viewModels.Index !=0)
            {
                viewModels.Index--;
                this.EnabledConvert();
            }
        }

        private void _Add_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Index stops at the image count minus one: with three images it moves 0, 1, 2 and
            // then stays.
            if (viewModels.Index != viewModels.ImagesDatas.Count() - 1)
            {
                viewModels.Index++;
                this.EnabledConvert();
            }
        }
    }
}
