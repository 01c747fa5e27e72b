/*
 * Wraps one product image reference with bindable state for its URI, its watermark flag and its
 * upload-failure flag. Instances are built only through the static factories, which drop or reject
 * blank strings and pass each accepted string through CompletionUri before storing it. The JSON
 * readers parse a serialized object or array and rebuild images from each object's ImageUri value
 * alone. As a result, the watermark and upload-failure flags always come back false after going
 * through them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json.Linq;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 阿里通用产品图片
    /// </summary>
    public class AliProductImage : INotifyPropertyChanged
    {
        #region Notify

        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion


        #region public string ImageUri

        private string _imageUri;

        public string ImageUri
        {
            get { return _imageUri; }

            private set
            {
                if (this._imageUri != value)
                {
                    _imageUri = value;

                    this.OnPropertyChanged("ImageUri");
                }
            }
        }

        #endregion


        #region public bool IsWatermark

        private bool _isWatermark;
        /// <summary>
        /// 得到水印的状态（是否已加水印）
        /// </summary>
        public bool IsWatermark
        {
            get { return _isWatermark; }

            set
            {
                if (this._isWatermark != value)
                {
                    _isWatermark = value;

                    this.OnPropertyChanged("IsWatermark");
                }
            }
        }


        #endregion



        #region public bool IsUploadFail

        private bool _isUploadFail;
        /// <summary>
        /// 是否上传失败
        /// </summary>
        public bool IsUploadFail
        {
            get { return _isUploadFail; }

            set
            {
                if (this._isUploadFail != value)
                {
                    _isUploadFail = value;

                    this.OnPropertyChanged("IsUploadFail");
                }
            }
        }

        #endregion


        /// <summary>
        /// An image counts as online when the stored URI contains "http" anywhere, ignoring case,
        /// so both http and https addresses match. Any other value, such as a local file path, is
        /// treated as not online.
        /// </summary>
        public bool IsOnline
        {
            get
            {
                return this.ImageUri.IndexOf("http", StringComparison.OrdinalIgnoreCase) > -1;
            }
        }



        /// <summary>
        /// 初始化一个新的阿里通用产品图片。
        /// </summary>
        /// <param name="imageUri">一个图片URI字符串</param>
        /// <param name="isWatermark">是否已加水印</param>
        private AliProductImage(string imageUri, bool isWatermark)
        {
            // Blank or whitespace-only input throws here, which is why the public factories filter
            // such strings out before calling this constructor.
            if (string.IsNullOrWhiteSpace(imageUri))
            {
                throw new ArgumentNullException("imageUri");
            }

            this.ImageUri = imageUri.CompletionUri();
            this.IsWatermark = isWatermark;
        }



        /// <summary>
        /// 从多个图片字符串创建一组阿里产品通用图片
        /// </summary>
        public static AliProductImage[] Create(IList<string> imageUris)
        {
            var results = new List<AliProductImage>();

            // Blank entries are skipped instead of throwing, so the returned array can be shorter
            // than the input. For example, three strings with one empty give two images. A null
            // list throws from the foreach.
            foreach (var item in imageUris)
            {
                if (!string.IsNullOrWhiteSpace(item))
                {
                    results.Add(new AliProductImage(item, false));
                }
            }

            return results.ToArray();
        }

        /// <summary>
        /// 从图片字符串创建一个阿里产品通用图片
        /// </summary>
        public static AliProductImage Create(string imageUri)
        {
            // Unlike the constructor, a blank string yields null rather than an exception.
            if (string.IsNullOrWhiteSpace(imageUri))
            {
                return null;
            }

            return new AliProductImage(imageUri, false);
        }



        /// <summary>
        /// 将字符串转为自定义的序列化实体类
        /// </summary>
        public static AliProductImage ToSerializable(string str)
        {
            if (string.IsNullOrWhiteSpace(str))
            {
                return null;
            }

            var jobject = JObject.Parse(str);

            return ToSerializable(jobject);
        }

        private static AliProductImage ToSerializable(JObject jobject)
        {
            // Only the ImageUri property is read. A missing or blank value produces null through
            // Create.
            return Create(jobject.Value<string>("ImageUri"));
        }

        /// <summary>
        /// 将JSON字符串转为自定义序列化实体类集
        /// </summary>
        public static AliProductImage[] ToSerializables(string str)
        {
            if (string.IsNullOrWhiteSpace(str))
            {
                return null;
            }

            var array = JArray.Parse(str);
            var list = new List<AliProductImage>();

            // Each array element is cast to JObject, so a non-object element throws
            // InvalidCastException. Objects without a usable ImageUri add null entries, which
            // keeps the result the same length as the JSON array.
            foreach (JObject jobject in array)
            {
                list.Add(ToSerializable(jobject));
            }

            return list.ToArray();
        }
    }
}
