/*
 * Describes one image entry of a mobile detail layout (address, size, margin mode, jump link,
 * upload and deletion flags) and supports data binding through change notifications and
 * IDataErrorInfo validation. Each setter notifies only when the value really changes. GetImageSize
 * creates a new entry from a local file or a web address, loading the image to fill Width and
 * Height. The Error property and the indexer check the jump link against a regex and reject
 * negative sizes.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Net;

using System.IO;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 手机端：图片设置项
    /// </summary>
    public class MobileDetailForImageItem : INotifyPropertyChanged, IDataErrorInfo
    {
        private string _imgUrl;
        /// <summary>
        /// 正文图片地址
        /// </summary>
        public string ImgUrl
        {
            get { return _imgUrl; }
            set
            {
                if (_imgUrl != value)
                {
                    _imgUrl = value;
                    OnPropertyChanged("ImgUrl");
                }
            }
        }

        private bool _isUploadFail;
        /// <summary>
        /// 上传失败
        /// </summary>
        public bool IsUploadFail
        {
            get { return _isUploadFail; }
            set
            {
                if (_isUploadFail != value)
                {
                    _isUploadFail = value;
                    OnPropertyChanged("IsUploadFail");
                }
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

        private bool _isHasMargin;
        /// <summary>
        /// 图片模式（true：负边距模式，false：自适应）
        /// </summary>
        public bool IsHasMargin
        {
            get { return _isHasMargin; }
            set
            {
                if (_isHasMargin != value)
                {
                    _isHasMargin = value;
                    OnPropertyChanged("IsHasMargin");
                }
            }
        }

        private string _targetUrl;
        /// <summary>
        /// 图片跳转链接
        /// </summary>
        public string TargetUrl
        {
            get { return _targetUrl; }
            set
            {
                if (_targetUrl != value)
                {
                    _targetUrl = value;
                    OnPropertyChanged("TargetUrl");
                    // HasTargetUrl is derived from TargetUrl, so it is announced here as well;
                    // without this, bound views would keep showing its old value.
                    OnPropertyChanged("HasTargetUrl");
                }
            }
        }

        /// <summary>
        /// Starts true, so a new entry counts as original until this is cleared.
        /// </summary>
        private bool _isThereAre = true;
        /// <summary>
        /// 是否原始设置项，false时为已删除
        /// </summary>
        public bool IsThereAre
        {
            get { return _isThereAre; }
            set
            {
                if (_isThereAre != value)
                {
                    _isThereAre = value;
                    OnPropertyChanged("IsThereAre");
                }
            }
        }

        /// <summary>
        /// 是否有跳转链接
        /// </summary>
        public bool HasTargetUrl
        {
            get { return !string.IsNullOrWhiteSpace(TargetUrl); }
        }


        public static MobileDetailForImageItem GetImageSize(Uri uri, SelectImageType type)
        {
            MobileDetailForImageItem item = new MobileDetailForImageItem();
            Image img = null;
            try
            {

                // Local images are read from uri.LocalPath; any other type is fetched over the
                // network by its absolute URI.
                if (type == SelectImageType.Local)
                {
                    item.ImgUrl = uri.LocalPath;
                    img = Image.FromFile(uri.LocalPath);
                }
                else
                {
                    item.ImgUrl = uri.AbsoluteUri;
                    WebRequest webRequest = WebRequest.Create(uri.AbsoluteUri);
                    // 如果连接的是需要身份验证的受 Internet 资源，则为请求提供身份验证信息。
                    webRequest.Credentials = CredentialCache.DefaultCredentials;
                    System.IO.Stream stream = webRequest.GetResponse().GetResponseStream();
                    // One Read call copies at most 74373 bytes into this fixed buffer, and the
                    // MemoryStream decoded below is built over that buffer.
                    byte[] imgBytes = new byte[74373];
                    System.IO.MemoryStream ms = new System.IO.MemoryStream(imgBytes);
                    stream.Read(imgBytes, 0, 74373); //设置好ms的大小
                    stream.Close();
                    try
                    {
                        img = Image.FromStream(ms);
                    }
                    catch
                    {
                        // When decoding the buffer throws, the image is downloaded again in full
                        // with WebClient and decoded from those bytes.
                        using (WebClient ws = new WebClient())
                        {
                            img = Image.FromStream(new MemoryStream(ws.DownloadData(uri.AbsoluteUri)));
                        }
                    }
                }
                // Reached only after an image was loaded; if loading throws, the empty catch skips
                // these lines.
                item.Width = img.Width;
                item.Height = img.Height;
            }
            catch { }
            // On failure ImgUrl is kept if it was already assigned, while Width and Height stay 0.
            return item;
        }

        #region INotifyPropertyChanged 成员

        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// Raises PropertyChanged with the given name only when there is a subscriber; the name
        /// must match a property name for bindings to pick it up.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion


        #region IDataErrorInfo 成员

        public string Error
        {
            get
            {
                // Collects the three per-field messages and joins the non-blank ones with new
                // lines; an item with all fields valid gives an empty string.
                string[] errors = new[] { this["TargetUrl"], this["Width"], this["Height"] };
                return string.Join(Environment.NewLine, errors.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "TargetUrl":
                        // An empty or whitespace link is valid; only a non-blank link must match
                        // RegexKinds.HaveANameRegex.
                        if (!string.IsNullOrWhiteSpace(TargetUrl) && !RegexHelper.IsMatch(RegexKinds.HaveANameRegex, TargetUrl))
                        {
                            return "图片跳转链接无效";
                        }
                        break;
                    case "Width":
                        // Only negative sizes are errors; 0, as left by a failed GetImageSize,
                        // passes.
                        if (Width < 0) { return "图片宽度必须大于0"; }
                        break;
                    case "Height":
                        if (Height < 0) { return "图片高度必须大于0"; }
                        break;
                }
                // Any other column name, and every valid value, yields an empty string, meaning no
                // error.
                return string.Empty;
            }
        }


        #endregion
    }
}
