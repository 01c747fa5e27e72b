/*
 * Inserts one picture reference into an item's picture list at a requested position. The picture
 * address is chosen through a command and checked through a bindable argument object. The
 * SelectImage command asks the injected picker for an online or local image and writes its
 * absolute URI into Argument.Uri. Process copies the existing pictures into a new list, places a
 * new entry carrying that URI, and writes the list back as an array. Info holds the URI and the
 * zero-based position, raises change notifications for binding and reports one validation message
 * per property.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Commands;
using JSON.GTA.Entity;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Ebay.ViewModel;
using JSON.GTA.ControlLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace JSON.GTA.Ebay.BatchEdit.Processor
{
    /// <summary>
    /// 定义增加图片处理器的类。
    /// </summary>
    class AddImageProcessor : ProcessorBase<EbayItemBusinessProduct, AddImageProcessor.Info>
    {
        /// <summary>
        /// Picker injected by the caller; the constructor checks it for null, so the command
        /// handler calls it directly.
        /// </summary>
        private Func<OnlineShop, SelectImageType, Uri> _selectImageUrl;

        private ProductImagesViewModel _model;

        /// <summary>
        /// 实例化一个<see cref="AddImageProcessor"/>类的新实例。
        /// </summary>
        /// <param name="currentShop">当前平台。</param>
        /// <param name="selectImageUrl">选择图片服务。</param>
        /// <exception cref="ArgumentNullException"><paramref name="selectImageUrl"/>是<c>null</c>。</exception>
        public AddImageProcessor(OnlineShop currentShop, Func<OnlineShop, SelectImageType, Uri> selectImageUrl)
        {
            if (selectImageUrl == null) { throw new ArgumentNullException("selectImageUrl"); }

            _selectImageUrl = selectImageUrl;
            // Bound command whose string parameter names the image source.
            this.SelectImage = new RelayCommand<string>(this.SelectImageExected);

            this.CurrentShop = currentShop;

            this._model = new ProductImagesViewModel(12, MessageBoxHelper.Confirm);
        }

        /// <summary>
        /// 选择图片服务。
        /// </summary>
        /// <param name="type">选择图片来源。</param>
        private void SelectImageExected(string type)
        {
            // Both sources store AbsoluteUri, so a local pick is kept as a file URI rather than a
            // plain path. Any type other than Online or Local, or a null result, leaves
            // Argument.Uri unchanged.
            Uri url = null;
            if (type == "Online")
            {
                url = _selectImageUrl(this.CurrentShop, SelectImageType.Online);
            }
            else if (type == "Local")
            {
                url = _selectImageUrl(this.CurrentShop, SelectImageType.Local);
            }

            if (url != null)
            {
                this.Argument.Uri = url.AbsoluteUri;
            }
        }

        /// <summary>
        /// 平台信息。
        /// </summary>
        public OnlineShop CurrentShop { get; private set; }

        /// <summary>
        /// 选择图片。
        /// </summary>
        public RelayCommand<string> SelectImage { get; private set; }

        /// <summary>
        /// Title属性。
        /// </summary>
        public override string Title
        {
            get { return lang.AddImageProcessor; }
        }

        /// <summary>
        /// 返回对应数据呈现模板的键。
        /// </summary>
        public override string DataTemplateKey
        {
            get { return "AddImageProcessor"; }
        }

        /// <summary>
        /// 返回图片参数。
        /// </summary>
        /// <returns>附有默认值的图片参数</returns>
        protected override AddImageProcessor.Info GetArgumentDefault()
        {
            // A fresh argument starts with a null Uri and position 0, so validation reports the
            // missing picture until one is chosen.
            return new AddImageProcessor.Info();
        }

        /// <summary>
        /// 处理值。
        /// </summary>
        /// <param name="value">值。</param>
        /// <param name="argument">图片参数。</param>
        /// <returns>处理过的值。</returns>
        protected override EbayItemBusinessProduct Process(EbayItemBusinessProduct value, AddImageProcessor.Info argument)
        {
            // Works on a copy, so the existing array is not modified but replaced at the end; a
            // null picture array is treated as empty.
            List<EbayPictures> pictures = new List<EbayPictures>();
            if (value.PictureDetails.Picture != null)
            {
                pictures.AddRange(value.PictureDetails.Picture);
            }

            EbayPictures newPicture = new EbayPictures();
            newPicture.FullURL = argument.Uri;

            // Position is zero-based, and a position past the last index appends instead of
            // inserting. Example: with 3 pictures and Postion 5, 3 - 1 = 2 < 5, so the picture is
            // added at index 3. Postion 1 inserts at index 1 and moves the old second and third
            // pictures down by one.
            if (value.SiteID != 201)
            {
                if (pictures.Count - 1 < argument.Postion)
                {
                    pictures.Add(newPicture);
                }
                else
                {
                    pictures.Insert(argument.Postion, newPicture);
                }
            }
            else
            {
                // For site 201 only positions 0 to 5 place the picture; a higher position adds
                // nothing, but the array is still rewritten below.
                if (argument.Postion < 6)
                {
                    if (pictures.Count - 1 < argument.Postion)
                    {
                        pictures.Add(newPicture);
                    }
                    else
                    {
                        pictures.Insert(argument.Postion, newPicture);
                    }
                }
            }

            value.PictureDetails.Picture = pictures.ToArray();
            return value;
        }

        /// <summary>
        /// 带有数据验证功能的增加图片类。
        /// </summary>
        public new class Info : INotifyPropertyChanged, IDataErrorInfo
        {
            public event PropertyChangedEventHandler PropertyChanged;

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            private string _uri;

            /// <summary>
            /// 图片的URI。
            /// </summary>
            public string Uri
            {
                get { return _uri; }
                set
                {
                    // Notifies only on a real change, so assigning the same text raises no event.
                    if (_uri != value)
                    {
                        _uri = value;
                        this.OnPropertyChanged("Uri");
                    }
                }
            }

            private int _postion;

            /// <summary>
            /// 获取或设置图片的位置。
            /// </summary>
            public int Postion
            {
                get
                {
                    return this._postion;
                }
                set
                {
                    if (this._postion != value)
                    {
                        this._postion = value;
                        OnPropertyChanged("Postion");
                    }
                }
            }

            #region IDataErrorInfo
            /// <summary>
            /// 获取或设置选择的站点信息。
            /// </summary>
            public int? SelectedSite
            {
                get { return _selectedSite; }
                // Every assignment, changed or not, resets the stored position: to 12 for any site
                // other than 201 and to 6 for site 201. The field is written directly, so only
                // SelectedSite is announced.
                set
                {
                    if (_selectedSite != value)
                    {
                        _selectedSite = value;
                    }
                    if (_selectedSite.Value != 201)
                    {
                        this._postion = 12;
                    }
                    else
                    {
                        this._postion = 6;
                    }

                    OnPropertyChanged("SelectedSite");
                }
            }

            private int? _selectedSite;

            /// <summary>
            /// 获取此对象的错误信息。
            /// </summary>
            public string Error
            {
                // Collects the Uri and Postion messages and joins the non-blank ones with
                // newlines; an empty string means both are valid.
                get
                {
                    string[] properties = new string[]
                    {
                        this["Uri"],
                        this["Postion"]
                    };

                    return string.Join(Environment.NewLine, properties.Where(e => !string.IsNullOrWhiteSpace(e)));
                }
            }

            /// <summary>
            /// 获取指定属性的错误信息。
            /// </summary>
            /// <param name="columnName">属性名称。</param>
            /// <returns>错误消息。</returns>
            public string this[string columnName]
            {
                get
                {
                    switch (columnName)
                    {
                        case "Uri":
                            if (string.IsNullOrWhiteSpace(this.Uri))
                            {
                                return "请选择图片";
                            }
                            break;
                        case "Postion":
                            // Postion is stored zero-based but shown as 1 to 12, so the check adds
                            // one. Postion 0 to 11 passes: 11 + 1 = 12 is the largest accepted,
                            // while 12 + 1 = 13 fails.
                            if (this.Postion + 1 < 1 || this.Postion + 1 > 12)
                            {
                                return "请输入1-12的数字";
                            }
                            break;
                    }

                    // Unknown property names and valid values both give an empty string, which
                    // IDataErrorInfo consumers read as no error.
                    return string.Empty;
                }
            }
            #endregion

            /// <summary>
            /// 返回该实例的描述。
            /// </summary>
            /// <returns></returns>
            public override string ToString()
            {
                // Shows the stored zero-based position as it is.
                return string.Format("位置：{0}，图片：{1}", this.Postion, this.Uri);
            }
        }
    }
}
