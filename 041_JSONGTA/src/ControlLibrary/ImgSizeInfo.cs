/*
 * Describes one selectable output size: width, height and a selection flag raise PropertyChanged
 * when they change, and two read-only strings format the size and its reduced proportions for
 * display. FormatSize and Radio are computed on every read and raise no change event of their own.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA.ControlLibrary
{
    public class ImgSizeInfo : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged members

        [field: NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// property changed handler
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// raise property changed event
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Varable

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

        private int _height;

        public int Height
        {
            get { return _height; }
            set
            {
                if (_height != value)
                {
                    _height = value;
                    OnPropertyChanged("Height");
                }
            }
        }

        private bool _isSelect;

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

        #endregion

        /// <summary>
        /// "宽×高", as the size list shows it.
        /// </summary>
        public string FormatSize
        {
            get { return string.Format("{0}×{1}", Width, Height); }
        }

        /// <summary>
        /// The proportions, reduced (800×600 gives "4:3").
        /// </summary>
        public string Radio
        {
            get
            {
                // Euclid's algorithm leaves the greatest common divisor in a: 1920×1080 gives 120
                // and "16:9". With both sides zero a stays 0, and the empty string avoids dividing
                // by it; a zero on one side only gives "0:1" or "1:0".
                int a = Width, b = Height;
                while (b != 0)
                {
                    int t = a % b;
                    a = b;
                    b = t;
                }
                return a == 0 ? string.Empty : string.Format("{0}:{1}", Width / a, Height / a);
            }
        }
    }
}
