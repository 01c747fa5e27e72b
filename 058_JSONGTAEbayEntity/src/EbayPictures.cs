/*
 * Describes one picture of an eBay listing for data binding. It records where the picture comes
 * from (an external URL or a local file), its name, format, size and expiry, its upload and
 * watermark flags, and the message from a failed upload. Every property except SeqID raises
 * PropertyChanged with its own name when set to a different value. HasError is computed from
 * LongMessage rather than stored.
 */
using System;

using System.ComponentModel;

namespace JSON.GTA.Ebay.Entity
{
    public class EbayPictures : INotifyPropertyChanged
    {
        /// <summary>
        /// Explicit backing field so that NonSerialized can apply; serializers that honor the
        /// attribute leave the subscribers out.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged = null;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _propertyChanged += value;
            }
            remove
            {
                _propertyChanged -= value;
            }
        }
        /// <summary>
        /// Raises PropertyChanged for the given name and does nothing while no handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// A plain auto-property: unlike the other properties here, changing SeqID raises no
        /// PropertyChanged.
        /// </summary>
        public int SeqID { get; set; }
        private string _externalPictureURL;
        public string ExternalPictureURL
        {
            get { return _externalPictureURL; }
            set
            {
                // Strings compare ordinally, so an equal string raises nothing, but going from
                // null to "" counts as a change.
                if (_externalPictureURL != value)
                {
                    _externalPictureURL = value;
                    OnPropertyChanged("ExternalPictureURL");
                }
            }
        }
        private bool _isLocalPicture;
        public bool IsLocalPicture
        {
            get { return _isLocalPicture; }
            set
            {
                if (_isLocalPicture != value)
                {
                    _isLocalPicture = value;
                    OnPropertyChanged("IsLocalPicture");
                }
            }
        }
        private string _baseURL;
        public string BaseURL
        {
            get { return _baseURL; }
            set
            {
                if (_baseURL != value)
                {
                    _baseURL = value;
                    OnPropertyChanged("BaseURL");
                }
            }
        }
        private string _pictureName;
        public string PictureName
        {
            get { return _pictureName; }
            set
            {
                if (_pictureName != value)
                {
                    _pictureName = value;
                    OnPropertyChanged("PictureName");
                }
            }
        }
        private string _pictureFormat;
        public string PictureFormat
        {
            get { return _pictureFormat; }
            set
            {
                if (_pictureFormat != value)
                {
                    _pictureFormat = value;
                    OnPropertyChanged("PictureFormat");
                }
            }
        }

        private string _pictureSet;
        public string PictureSet
        {
            get { return _pictureSet; }
            set
            {
                if (_pictureSet != value)
                {
                    _pictureSet = value;
                    OnPropertyChanged("PictureSet");
                }
            }
        }

        /// <summary>
        /// Ints compare by value and start at 0, so setting 0 before any other value raises
        /// nothing.
        /// </summary>
        private int _pictureHeight;
        public int PictureHeight
        {
            get { return _pictureHeight; }
            set
            {
                if (_pictureHeight != value)
                {
                    _pictureHeight = value;
                    OnPropertyChanged("PictureHeight");
                }
            }
        }

        private int _pictureWidth;
        public int PictureWidth
        {
            get { return _pictureWidth; }
            set
            {
                if (_pictureWidth != value)
                {
                    _pictureWidth = value;
                    OnPropertyChanged("PictureWidth");
                }
            }
        }

        private DateTime? _useByDate;
        public DateTime? UseByDate
        {
            get { return _useByDate; }
            set
            {
                // Uses the lifted comparison on the nullable date: null to a date and a date to
                // null both count as changes, and two equal dates raise nothing.
                if (_useByDate != value)
                {
                    _useByDate = value;
                    OnPropertyChanged("UseByDate");
                }
            }
        }

        private string _fullURL;
        public string FullURL
        {
            get { return _fullURL; }
            set
            {
                if (_fullURL != value)
                {
                    _fullURL = value;
                    OnPropertyChanged("FullURL");
                }
            }
        }

        private bool _isVariation;

        /// <summary>
        /// 标识是否为变体中的一员
        /// </summary>
        public bool IsVariation
        {
            get { return _isVariation; }
            set
            {
                if (_isVariation != value)
                {
                    _isVariation = value;
                    OnPropertyChanged("IsVariation");
                }
            }
        }

        /// <summary>
        /// HasError is computed from this field, but the setter raises only "LongMessage"; no
        /// "HasError" name is raised anywhere in the class. For HasError, null or "" gives false,
        /// while " " gives true because the check is IsNullOrEmpty, not a whitespace check.
        /// </summary>
        private string _longMessage;
        /// <summary>
        /// 上传的错误信息
        /// </summary>
        public string LongMessage
        {
            get { return _longMessage; }
            set
            {
                if (_longMessage != value)
                {
                    _longMessage = value;
                    OnPropertyChanged("LongMessage");
                }
            }
        }

        private bool _isUpload;

        /// <summary>
        /// 标识是否上传
        /// </summary>
        public bool IsUpload
        {
            get { return _isUpload; }
            set
            {
                if (_isUpload != value)
                {
                    _isUpload = value;
                    OnPropertyChanged("IsUpload");
                }
            }
        }

        /// <summary>
        /// This is only a flag stored with the picture; nothing in this class applies a watermark.
        /// </summary>
        private bool _addWatermark;

        /// <summary>
        /// 标识是否添加水印
        /// </summary>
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
        /// 表示是否存在Error
        /// </summary>
        public bool HasError { get { return !string.IsNullOrEmpty(LongMessage); } }
    }
}
