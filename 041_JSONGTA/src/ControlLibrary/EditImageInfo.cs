using System.Windows;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// One picture in the batch image editor: where it comes from, the part of it chosen in
    /// ImgEditor (ViewBox, in the picture's 96-DPI units, with Zoom in percent; Zoom 0 means the
    /// picture was never placed, so the default centred crop applies) and, after cropping, the
    /// file it was cropped to.
    /// </summary>
    public class EditImageInfo : PropertyChangedObject
    {
        private string _displayImageUrl;
        private bool _isSelect;
        private int _zoom;
        private string _targerImageUrl;

        public EditImageInfo(string originImageUrl, bool isPoor)
        {
            OriginImageUrl = originImageUrl;
            IsPoor = isPoor;
            _displayImageUrl = originImageUrl;
        }

        /// <summary>
        /// The address the caller passed in; ImgResult is keyed by it.
        /// </summary>
        public string OriginImageUrl { get; private set; }

        /// <summary>
        /// The address shown and cropped: the original, or the picture it was replaced with.
        /// </summary>
        public string DisplayImageUrl
        {
            get { return _displayImageUrl; }
            set
            {
                if (_displayImageUrl != value)
                {
                    _displayImageUrl = value;
                    OriginLocalImageUrl = null;
                    OnPropertyChanged("DisplayImageUrl");
                }
            }
        }

        /// <summary>
        /// 原始高清大图 (the tooltip of the thumbnail)
        /// </summary>
        public string OriginImage
        {
            get { return OriginImageUrl; }
        }

        /// <summary>
        /// 精品图片
        /// </summary>
        public bool IsPoor { get; private set; }

        /// <summary>
        /// The downloaded file of DisplayImageUrl, once ImgEditor has shown it.
        /// </summary>
        public string OriginLocalImageUrl { get; set; }

        public bool IsSelect
        {
            get { return _isSelect; }
            set
            {
                if (_isSelect != value)
                {
                    _isSelect = value;
                    OnPropertyChanged("IsSelect");
                }
            }
        }

        /// <summary>
        /// 放大倍数 in percent; 0 until the picture is placed in the editor.
        /// </summary>
        public int Zoom
        {
            get { return _zoom; }
            set
            {
                if (_zoom != value)
                {
                    _zoom = value;
                    OnPropertyChanged("Zoom");
                }
            }
        }

        public double ZoomRatio { get; set; }

        public Rect ViewBox { get; set; }

        public Size DefaultSize { get; set; }

        /// <summary>
        /// The cropped file (set by BatchCutImage).
        /// </summary>
        public string TargerImageUrl
        {
            get { return _targerImageUrl; }
            set
            {
                if (_targerImageUrl != value)
                {
                    _targerImageUrl = value;
                    OnPropertyChanged("TargerImageUrl");
                }
            }
        }
    }
}
