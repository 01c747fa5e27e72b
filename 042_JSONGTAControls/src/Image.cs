/*
 * Loads the bitmap for UriSource each time UriSource or IsThumbnail changes, building a new
 * BitmapImage every time. A blank or unparsable string clears Source, and so does any exception
 * raised while the bitmap is built, so nothing is thrown to the caller.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace JSON.GTA.Controls
{
    /// <summary>
    /// An image shown from UriSource (a web address or a file). With IsThumbnail the picture is
    /// decoded at the control's width, which saves memory in long lists. A source that cannot be
    /// read leaves the image empty.
    /// </summary>
    public class Image : System.Windows.Controls.Image
    {
        public static readonly DependencyProperty UriSourceProperty =
            DependencyProperty.Register("UriSource", typeof(string), typeof(Image), new PropertyMetadata(null, OnSourceChanged));

        public static readonly DependencyProperty IsThumbnailProperty =
            DependencyProperty.Register("IsThumbnail", typeof(bool), typeof(Image), new PropertyMetadata(false, OnSourceChanged));

        public string UriSource
        {
            get { return (string)GetValue(UriSourceProperty); }
            set { SetValue(UriSourceProperty, value); }
        }

        public bool IsThumbnail
        {
            get { return (bool)GetValue(IsThumbnailProperty); }
            set { SetValue(IsThumbnailProperty, value); }
        }

        /// <summary>
        /// Both properties share this callback, so toggling IsThumbnail also reloads the picture,
        /// with or without the decode width.
        /// </summary>
        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((Image)d).LoadSource();
        }

        private void LoadSource()
        {
            Uri uri;
            if (string.IsNullOrWhiteSpace(UriSource) || !Uri.TryCreate(UriSource, UriKind.RelativeOrAbsolute, out uri))
            {
                Source = null;
                return;
            }
            try
            {
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.UriSource = uri;
                // OnLoad keeps the decoded picture in memory, so a local file is not held open
                // once loading ends.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                // Width is NaN when no explicit width is set, so a thumbnail without a fixed width
                // decodes at full size. A width of 120.7 decodes 120 pixels wide, because the cast
                // drops the fraction.
                if (IsThumbnail && !double.IsNaN(Width) && Width > 0)
                {
                    bitmap.DecodePixelWidth = (int)Width;
                }
                bitmap.EndInit();
                Source = bitmap;
            }
            catch (Exception)
            {
                Source = null;
            }
        }
    }
}
