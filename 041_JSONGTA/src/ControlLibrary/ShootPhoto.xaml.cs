/*
 * Runs a camera dialog that lists the video inputs, shows the live feed and captures a still
 * photo. A shot renders the video element's current picture to a bitmap, saves it as a JPEG named
 * by the time in the Photos folder under AppUtility.ExecPath, and pauses the feed. Retaking
 * deletes that file, clears ImagePath and resumes the feed. OK closes with DialogResult true only
 * when ImagePath is set, and the caller reads ImagePath for the photo.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using WPFMediaKit.DirectShow.Controls;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// ShootPhoto.xaml 的交互逻辑
    /// </summary>
    public partial class ShootPhoto : BaseWindow
    {
        public ShootPhoto()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            cmbCamera.ItemsSource = MultimediaUtil.VideoInputNames;
            if (MultimediaUtil.VideoInputNames.Length > 0)
            {
                // Choosing the first camera fires the selection change that connects the video
                // element to it.
                cmbCamera.SelectedIndex = 0;
            }
            else
            {
                MessageBoxHelper.ShowMessage("电脑没有安装任何摄像头");
            }
        }

        public string ImagePath { get; set; }





        private void Shoot_Click(object sender, RoutedEventArgs e)
        {
            // The bitmap is sized to the element's on-screen size at 96 DPI, so it is one pixel
            // per device-independent unit.
            RenderTargetBitmap bmp = new RenderTargetBitmap((int)video.ActualWidth, (int)video.ActualHeight, 96d, 96d, PixelFormats.Default);
            // Measure and Arrange bring the element's layout up to date before it is rendered into
            // the bitmap.
            video.Measure(video.RenderSize);
            video.Arrange(new Rect(video.RenderSize));

            bmp.Render(video);
            // The captured frame is encoded as JPEG.
            BitmapEncoder encoderPng = new JpegBitmapEncoder();
            encoderPng.Frames.Add(BitmapFrame.Create(bmp));
            using (MemoryStream memoryStream = new MemoryStream())
            {
                encoderPng.Save(memoryStream);
                byte[] imageBytes = memoryStream.ToArray();//保存图片

                string folder=Path.Combine(AppUtility.ExecPath,"Photos");
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                // Names are precise to the second, so two shots in the same second share a path,
                // and the later one overwrites the earlier.
                this.ImagePath = Path.Combine(folder, DateTime.Now.ToString("yyyyMMddHHmmss") + ".jpg");
                File.WriteAllBytes(this.ImagePath, imageBytes);
            }
            // Pausing keeps the captured picture on screen until a retake.
            video.Pause();
        }

        private void cmbCamera_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The capture source is set by the device name shown in the list.
            video.VideoCaptureSource = cmbCamera.SelectedItem as string;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(this.ImagePath))
            {
                this.DialogResult = true;
            }
            else
            {
                MessageBoxHelper.ShowMessage("未拍摄图片，请拍摄！");
            }
        }

        private void RepeatShoot_Click(object sender, RoutedEventArgs e)
        {
            if (File.Exists(this.ImagePath))
            {
                File.Delete(this.ImagePath);
            }
            // Clearing the path makes OK refuse until a new shot is taken.
            this.ImagePath = string.Empty;
            video.Play();
        }


    }
}
