/*
 * Holds the state of an image-edit view for one image URL. The constructor records the URL as both
 * source and new image, switches IsWaiting on and hands init to ThreadProxy, whose callback
 * switches it off and shows any error. init downloads the bytes, keeps them in ImageByte and
 * publishes the pixel width, height and a size label; every public setter raises PropertyChanged
 * only when the value differs.
 */
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;

namespace JSON.GTA.ControlLibrary
{
    public class EditImageViewModel : INotifyPropertyChanged
    {
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        private bool _isWaiting;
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

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }



        public EditImageViewModel(string imageUrl)
        {
            // Both properties hold the same URL until NewImage is reassigned.
            NewImage = SourceImage = imageUrl;
            IsWaiting = true;

            // The URL is captured in the lambda; if DownloadImage or GetImageSize throws before
            // the assignments in init, Width, Height and SourceSize keep 0, 0 and null, and the
            // callback only shows the message.
            ThreadProxy.Execute(() => this.init(imageUrl), (result) =>
            {
                IsWaiting = false;
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }
            });


        }


        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    OnPropertyChanged(nameof(IsWaiting));
                }
            }
        }



        /// <summary>
        ///  源图片
        /// </summary>
        public string SourceImage { get; private set; }


        private ImageProportionType _selectProportionType;

        public ImageProportionType SelectProportionType
        {
            get { return _selectProportionType; }
            set
            {
                if (_selectProportionType != value)
                {
                    _selectProportionType = value;

                    OnPropertyChanged(nameof(SelectProportionType));
                }

            }
        }

        private string _newImage;

        public string NewImage
        {
            get { return _newImage; }
            set
            {
                if (_newImage != value)
                {
                    _newImage = value;
                    OnPropertyChanged(nameof(NewImage));
                }
            }
        }

        private int _width;

        public int Width
        {
            get
            {
                return _width;
            }

            set
            {
                if (_width != value)
                {
                    _width = value;
                    OnPropertyChanged(nameof(Width));
                }

            }
        }

        private int _height;

        public int Height
        {
            get
            {
                return _height;
            }

            set
            {
                if (_height != value)
                {
                    _height = value;
                    OnPropertyChanged(nameof(Height));
                }
            }
        }



        private string _sourceSize;

        public string SourceSize
        {
            get
            {
                return _sourceSize;
            }

            set
            {
                if (_sourceSize != value)
                {
                    _sourceSize = value;
                    OnPropertyChanged(nameof(SourceSize));
                }
            }
        }

        /// <summary>
        /// Raw bytes from the last init call, kept alongside the URL and not readable outside the
        /// class.
        /// </summary>
        private byte[] ImageByte { get; set; }

        public void init(string imageUrl)
        {
            ImageByte = ImageUtility.DownloadImage(imageUrl);
            // Size is read from the downloaded bytes, so it describes the image actually fetched
            // rather than anything implied by the URL.
            var image = ImageUtility.GetImageSize(ImageByte);
            Width = image.Width;
            Height = image.Height;
            // Joins the just-assigned Width and Height with a multiplication sign padded by hair
            // spaces (U+200A), so 800 and 600 give "800 × 600" with narrow gaps.
            SourceSize = ($"{Width}\u200A×\u200A{Height}");
        }


    }
}
