/*
 * Holds one product being prepared for marketing images: a sequence id, subject and image list
 * fixed at construction, plus bindable selection and image slots. The constructor sets Image to
 * the first entry of the list, or to null when the list is empty; a caller may later point it at
 * another image. Two pairs of string properties each hold a source image and a result image.
 * Nothing here links a pair's two values, and every setter notifies only when the value changes.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Ali.Entity
{
    public class GenerateMarketingModel : INotifyPropertyChanged
    {
        [System.NonSerialized]
        private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged { add { _propertyChanged = (System.ComponentModel.PropertyChangedEventHandler)Delegate.Combine(_propertyChanged, value); } remove { _propertyChanged = (System.ComponentModel.PropertyChangedEventHandler)Delegate.Remove(_propertyChanged, value); } }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }


        /// <summary>
        /// images must not be null, since FirstOrDefault on a null sequence throws
        /// ArgumentNullException.
        /// </summary>
        public GenerateMarketingModel(int seqId, string subject, string[] images)
        {
            this.ProSeqId = seqId;
            this.Subject = subject;
            this.Images = images;
            this.Image = images.FirstOrDefault();
        }
        /// <summary>
        /// ProSeqId, Subject and Images have private setters, so only the constructor sets them and
        /// they never raise notifications.
        /// </summary>
        public int ProSeqId { get; private set; }

        public string Subject { get; private set; }

        /// <summary>
        /// The array reference is stored as passed, so later changes the caller makes to its
        /// elements show through here.
        /// </summary>
        public string[] Images { get; private set; }


        private bool _isSelect;
        public bool IsSelect
        {
            get
            {
                return _isSelect;
            }
            set
            {
                if (_isSelect != value)
                {
                    _isSelect = value;
                    OnPropertyChanged("IsSelect");
                }
            }
        }

        private string _image;
        public string Image
        {
            get
            {
                return _image;
            }
            set
            {
                // String comparison is by text, so setting the same image again raises nothing.
                if (_image != value)
                {
                    _image = value;
                    OnPropertyChanged("Image");
                }
            }
        }


        private string _marketSourceImage1;
        public string MarketSourceImage1
        {
            get
            {
                return _marketSourceImage1;
            }
            set
            {
                if (_marketSourceImage1 != value)
                {
                    _marketSourceImage1 = value;
                    OnPropertyChanged("MarketSourceImage1");
                }
            }
        }
        
        private string _marketImage1;
        public string MarketImage1
        {
            get
            {
                return _marketImage1;
            }
            set
            {
                if (_marketImage1 != value)
                {
                    _marketImage1 = value;
                    OnPropertyChanged("MarketImage1");
                }
            }
        }


        private string _marketSourceImage2;
        /// <summary>
        /// The property name uses a lowercase i, and the notification passes that same spelling,
        /// which bindings must use too.
        /// </summary>
        public string MarketSourceimage2
        {
            get
            {
                return _marketSourceImage2;
            }
            set
            {
                if (_marketSourceImage2 != value)
                {
                    _marketSourceImage2 = value;
                    OnPropertyChanged("MarketSourceimage2");
                }
            }
        }

        private string _marketImage2;
        public string MarketImage2
        {
            get
            {
                return _marketImage2;
            }
            set
            {
                if (_marketImage2 != value)
                {
                    _marketImage2 = value;
                    OnPropertyChanged("MarketImage2");
                }
            }
        }
    }
}
