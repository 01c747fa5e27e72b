/*
 * Holds one picture for a rich-text editor as a bindable model, built from a URI or read back from
 * an mshtml img element, and turns it into img markup. Setting UriSource raises change events and,
 * for a local file path, reads the file to fill IsFile, FileSize and Width. ToHtml writes the alt
 * text into title and writes the watermark flag, and the element constructor reads both back, so
 * those values survive a round trip through the editor.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace JSON.GTA.ControlLibrary.Editor.Model
{
    public class Image : System.ComponentModel.INotifyPropertyChanged
    {

        /// <summary>
        /// Assigning UriSource here runs OnUriSourceChanged, so a local file is opened and measured
        /// during construction.
        /// </summary>
        public Image(string uriSource)
        {
            UriSource = uriSource;
        }


        /// <summary>
        /// Width is set after UriSource, so the element's own width replaces any width just
        /// measured from a local file.
        /// </summary>
        private Image(mshtml.IHTMLImgElement imgElement)
        {
            var element = imgElement as mshtml.IHTMLElement;

            // The src is URL-decoded before it is stored, so an escaped path such as a%20b.png is
            // kept as a b.png.
            UriSource = System.Web.HttpUtility.UrlDecode(imgElement.src);
            Alt = imgElement.alt;
            // An empty alt falls back to the title attribute, which is where ToHtml writes the alt
            // text.
            if (string.IsNullOrEmpty(Alt))
            {
                Alt = element.getAttribute("title", 0) as string;
            }
            Width = imgElement.width;
            var watermark = element.getAttribute("watermark", 0);
            if (watermark != null)
            {
                // Any casing of true turns the flag on; any other value, or a missing attribute,
                // leaves it off.
                this.AddWatermark = watermark.ToString().ToLower() == "true";
            }
            else
            {
                this.AddWatermark = false;
            }
        }

       



        private string _error;
        /// <summary>
        /// Error and FileSize, like the other bound properties here, raise PropertyChanged only
        /// when the value really changes.
        /// </summary>
        public string Error
        {
            set
            {
                if (_error != value)
                {
                    _error = value;
                    OnPropertyChanged("Error");
                }
            }
            get
            {
                return _error;
            }
        }

        private long _fileSize;
        public long FileSize
        {
            set
            {
                if (_fileSize != value)
                {
                    _fileSize = value;
                    OnPropertyChanged("FileSize");
                }
            }
            get
            {
                return _fileSize;
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        private string _uriSource;
        /// <summary>
        /// A new value raises its own event first and then re-derives IsFile, FileSize and Width;
        /// setting the same string again does neither.
        /// </summary>
        public string UriSource
        {
            set
            {
                if (_uriSource != value)
                {
                    _uriSource = value;
                    OnPropertyChanged("UriSource");
                    OnUriSourceChanged();
                }
            }
            get
            {
                return _uriSource;
            }
        }

        public bool IsFile { get; private set; }

        /// <summary>
        /// Only a file URI is inspected; a web address, or any exception such as a malformed URI, a
        /// missing file or an image that cannot be loaded, leaves IsFile false and FileSize 0 and
        /// keeps the previous Width.
        /// </summary>
        private void OnUriSourceChanged()
        {
            try
            {
                var uri = new Uri(UriSource);
                if (uri.IsFile)
                {
                    IsFile = true;
                    // Size is kept in whole kilobytes by integer division: a 2,500-byte file gives
                    // 2, and anything under 1,024 bytes gives 0.
                    FileSize = new System.IO.FileInfo(uri.LocalPath).Length / 1024;
                    using (var image = Utilities.ImageUtility.GetImage(uri.LocalPath))
                    {
                        Width = image.Width;
                    }
                }
                else
                {
                    IsFile = false;
                    FileSize = 0;
                }


            }
            catch
            {
                IsFile = false;
                FileSize = 0;
            }

        }

        private int _width;
        public int Width
        {
            get { return _width; }
            set
            {
                if (_width != value)
                {
                    _width = value;
                    OnPropertyChanged("Width");
                }
            }
        }

        private string _alt;
        public string Alt
        {
            get { return _alt; }
            set
            {
                if (_alt != value)
                {
                    _alt = value;
                    OnPropertyChanged("Alt");
                }
            }

        }

        private bool _addWatermark;

        public bool AddWatermark
        {
            get { return _addWatermark; }
            set
            {
                if (_addWatermark != value)
                {
                    _addWatermark = value;
                    OnPropertyChanged("AddWatermark");
                }
            }
        }

        /// <summary>
        /// Wraps a self-closing img tag in a paragraph. The source goes into both src and
        /// data-ke-src, a non-null Alt is HTML-encoded into title, and a style width is added only
        /// when Width is above 0, so Width 300 with a null Alt gives width:300px and no title.
        /// </summary>
        public string ToHtml()
        {
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.Append("<P>");
            strBuilder.Append("<Img");
            strBuilder.Append(" src=\"");
            strBuilder.Append(UriSource);
            strBuilder.Append("\"");

            strBuilder.Append(" data-ke-src=\"");
            strBuilder.Append(UriSource);
            strBuilder.Append("\"");
            if (Alt != null)
            {
                strBuilder.Append(" title=\"");
                strBuilder.Append(System.Web.HttpUtility.HtmlEncode(Alt));
                strBuilder.Append("\"");
            }
            if (Width > 0)
            {
                strBuilder.Append(" style =\"width:");
                strBuilder.Append(Width);
                strBuilder.Append("px\"");
            }

            if (AddWatermark)
            {
                strBuilder.Append(" watermark=\"true\"");
            }

            strBuilder.Append("/>");
            strBuilder.Append("</P>");
            return strBuilder.ToString();
        }

        /// <summary>
        /// Makes one Image per element in the same order; an empty array yields an empty array.
        /// </summary>
        public static Image[] CreateImages(mshtml.IHTMLImgElement[] imgElements)
        {
            var images = new Image[imgElements.Length];
            for (int i = 0; i < imgElements.Length; i++)
            {
                images[i] = new Image(imgElements[i]);
            }
            return images;
        }
    }
}
