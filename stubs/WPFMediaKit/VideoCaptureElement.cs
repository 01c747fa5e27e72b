// Stand-in for WPFMediaKit (not served here). A camera is a device: this plain stand-in lists no
// video inputs, and its element shows an empty picture that can be played and paused.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WPFMediaKit.DirectShow.Controls
{
    public static class MultimediaUtil
    {
        /// <summary>The names of the cameras found: none here.</summary>
        public static string[] VideoInputNames
        {
            get { return new string[0]; }
        }
    }

    public class VideoCaptureElement : Image
    {
        public VideoCaptureElement()
        {
            Source = new DrawingImage(new GeometryDrawing(Brushes.Black, null, new RectangleGeometry(new Rect(0, 0, 640, 480))));
        }

        public string VideoCaptureSource { get; set; }

        public bool IsPlaying { get; private set; }

        public void Play()
        {
            IsPlaying = true;
        }

        public void Pause()
        {
            IsPlaying = false;
        }
    }
}
