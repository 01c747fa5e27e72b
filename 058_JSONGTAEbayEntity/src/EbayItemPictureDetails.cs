/*
 * Describes the picture and gallery settings of a listing: external picture addresses, gallery
 * type, duration and status, photo display mode and a list of picture entries. Every property
 * except URL goes through a setter that raises PropertyChanged only on a real change. Bindings
 * therefore stay in step with edits made through the properties, but not with in-place edits to
 * the arrays they return.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;

namespace JSON.GTA.Ebay.Entity
{
    public class EbayItemPictureDetails: INotifyPropertyChanged
    {
        #region INotifyPropertyChanged 成员
        /// <summary>
        /// Marked NonSerialized so that formatters honouring the attribute serialize only the data,
        /// not the subscriber list.
        /// </summary>
        [field: NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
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
        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
        private string[] _externalPictureURL;
        public string[] ExternalPictureURL
        {
            get { return _externalPictureURL; }
            set
            {
                // Arrays compare by reference. Replacing the array raises "ExternalPictureURL",
                // but writing to an element of the current array raises nothing, so a new array
                // must be assigned for bindings to notice.
                if (_externalPictureURL != value)
                {
                    _externalPictureURL = value;
                    OnPropertyChanged("ExternalPictureURL");
                }
            }
        }
        private EbayListingEnhancementDurationCode _galleryDuration;
        public EbayListingEnhancementDurationCode GalleryDuration
        {
            get { return _galleryDuration; }
            set
            {
                // Enum values compare by their underlying number, so assigning the same member
                // again raises nothing.
                if (_galleryDuration != value)
                {
                    _galleryDuration = value;
                    OnPropertyChanged("GalleryDuration");
                }
            }
        }
        private string _galleryErrorInfo;
        public string GalleryErrorInfo
        {
            get { return _galleryErrorInfo; }
            set
            {
                // String comparison here is ordinal and case-sensitive, so a value that differs
                // only in letter case counts as a change.
                if (_galleryErrorInfo != value)
                {
                    _galleryErrorInfo = value;
                    OnPropertyChanged("GalleryErrorInfo");
                }
            }
        }
        private string _galleryStatus;
        public string GalleryStatus
        {
            get { return _galleryStatus; }
            set
            {
                if (_galleryStatus != value)
                {
                    _galleryStatus = value;
                    OnPropertyChanged("GalleryStatus");
                }
            }
        }
        private EbayGalleryTypeCode _galleryType;
        public EbayGalleryTypeCode GalleryType
        {
            get { return _galleryType; }
            set
            {
                if (_galleryType != value)
                {
                    _galleryType = value;
                    OnPropertyChanged("GalleryType");
                }
            }
        }
        private string _galleryURL;
        public string GalleryURL
        {
            get { return _galleryURL; }
            set
            {
                if (_galleryURL != value)
                {
                    _galleryURL = value;
                    OnPropertyChanged("GalleryURL");
                }
            }
        }
        private EbayPhotoDisplayCode _photoDisplay;
        public EbayPhotoDisplayCode PhotoDisplay
        {
            get { return _photoDisplay; }
            set
            {
                if (_photoDisplay != value)
                {
                    _photoDisplay = value;
                    OnPropertyChanged("PhotoDisplay");
                }
            }
        }
        private string _pictureSource;
        public string PictureSource
        {
            get { return _pictureSource; }
            set
            {
                if (_pictureSource != value)
                {
                    _pictureSource = value;
                    OnPropertyChanged("PictureSource");
                }
            }
        }

        /// <summary>
        /// Unlike the other properties, URL is a plain auto-property with no change notification,
        /// so anything bound to it is not refreshed when code assigns it.
        /// </summary>
        public string URL
        {
            get;
            set;
        }

        private EbayPictures[] _picture;
        public EbayPictures[] Picture
        {
            get { return _picture; }
            set
            {
                // Follows the same reference rule as ExternalPictureURL: only assigning a
                // different array instance raises "Picture".
                if (_picture != value)
                {
                    _picture = value;
                    OnPropertyChanged("Picture");
                }
            }
        }
    }
}
