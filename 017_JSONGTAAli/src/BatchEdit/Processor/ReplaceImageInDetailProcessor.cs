/*
 * Replaces chosen images inside product detail descriptions, in the web detail, the mobile detail
 * or both, for one locale at a time. ReplaceImageInDetailImageInDetailProcessor is the argument.
 * It pairs each non-null image in imageUrls, by position, with a replacement URL in
 * ReplaceImageUrls, and flags which detail sides to edit. ReplaceImageInDetailProcessor picks the
 * locale's entry, runs the list-level Convert on each enabled side and writes the result back. The
 * list-level Convert rewrites URLs in HTML contents, image modules and text-image modules. The
 * images class is a bindable holder for one replacement URL.
 */
using HtmlAgilityPack;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Commands;
using JSON.GTA.Entity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using JSON.GTA.BatchEditBase;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    /// <summary>
    /// Argument for detail image replacement. It is bound for editing, validated through
    /// IDataErrorInfo, and saved and restored as JSON.
    /// </summary>
    internal class ReplaceImageInDetailImageInDetailProcessor : ProcessorConvert, System.ComponentModel.IDataErrorInfo
    {
        /// <summary>
        /// Images to look for. Their order after dropping null entries decides which
        /// ReplaceImageUrls entry replaces each one.
        /// </summary>
        ObservableCollection<DetailImageInfo> _imageUrls = new ObservableCollection<DetailImageInfo>();
        ObservableCollection<Processor.images> _replaceImageUrls = new ObservableCollection<images>();
        /// <summary>
        /// Both sides default to on; validation fails only when both are switched off.
        /// </summary>
        bool _isMobileDetail = true;
        bool _IsWebDetail = true;

        /// <summary>
        /// 替换前图片列表
        /// </summary>
        public ObservableCollection<DetailImageInfo> imageUrls
        {
            get
            {
                return _imageUrls;
            }
            set
            {
                if (_imageUrls != value)
                {
                    _imageUrls = value;
                    OnPropertyChanged("imageUrls");
                }
            }
        }
        public ObservableCollection<images> ReplaceImageUrls
        {

            get
            {
                return _replaceImageUrls;
            }
            set
            {
                if (_replaceImageUrls != value)
                {
                    _replaceImageUrls = value;
                    OnPropertyChanged("ReplaceImageUrls");
                }
            }
        }
        /// <summary>
        /// 移动详情描述
        /// </summary>
        public bool IsMobileDetail
        {

            get
            {
                return _isMobileDetail;
            }
            set
            {
                if (_isMobileDetail != value)
                {
                    _isMobileDetail = value;
                    OnPropertyChanged("IsMobileDetail");
                }
            }
        }

        /// <summary>
        /// 网站详情
        /// </summary>
        public bool IsWebDetail
        {

            get
            {
                return _IsWebDetail;
            }
            set
            {
                if (_IsWebDetail != value)
                {
                    _IsWebDetail = value;
                    OnPropertyChanged("IsWebDetail");
                }
            }
        }

        public string Error
        {
            get
            {
                // Only these three keys are checked. Each failing key adds its message on its own
                // line, so unticking both flags yields the same message twice.
                string[] errors = new string[] { this["IsMobileDetail"], this["IsWebDetail"], this["imageUrls"] };
                return string.Join(Environment.NewLine, errors.Where(o => !string.IsNullOrEmpty(o)));
            }
        }
        public string this[string columnName]
        {
            get
            {
                string result = string.Empty;
                switch (columnName)
                {
                    case "IsMobileDetail":
                        if (!IsMobileDetail && !IsWebDetail)
                        {
                            return "请勾选详情描述和手机描述";
                        }
                        break;
                    case "IsWebDetail":
                        if (!IsMobileDetail && !IsWebDetail)
                        {
                            return "请勾选详情描述和手机描述";
                        }
                        break;
                    case "imageUrls":
                    // Both image keys share one rule. More than two blank replacement URLs fails.
                    // So does imageUrls holding at most one entry, which is the state
                    // GetArgumentDefault starts in, with its single null seed.
                    case "ReplaceImageUrls":
                        if (ReplaceImageUrls.Where(o => string.IsNullOrWhiteSpace(o?.Images)).Count() > 2)
                        {
                            return "替换项不能为空";
                        }
                        if (imageUrls.Count() <= 1)
                        {
                            return "替换项不能为空";
                        }
                        break;
                }
                return result;
            }
        }
        public override string SerializeObject()
        {
            // Both collections are embedded as JSON strings inside the outer object, so
            // DeserializeObject parses them as strings and then deserializes each one again.
            return base.SerializeObject(new { IsWebDetail, IsMobileDetail, ReplaceImageUrls = JsonConvert.SerializeObject(ReplaceImageUrls), imageUrls = JsonConvert.SerializeObject(imageUrls) });
        }
        public override void DeserializeObject(string Data)
        {

            var data = JObject.Parse(Data);
            // The flags are restored before the lists. Each property setter raises PropertyChanged
            // only when the restored value differs.
            this.IsWebDetail = data.Value<bool>("IsWebDetail");
            this.IsMobileDetail = data.Value<bool>("IsMobileDetail");
            var merger = data.Value<string>("ReplaceImageUrls");
            this.ReplaceImageUrls = JsonConvert.DeserializeObject<ObservableCollection<Processor.images>>(merger);
            var imageUrl = data.Value<string>("imageUrls");
            this.imageUrls = JsonConvert.DeserializeObject<ObservableCollection<DetailImageInfo>>(imageUrl);
        }
        public override string ToString()
        {
            return "替换指定图片";
        }
    }
    /// <summary>
    /// Processor that applies the replacement. Process hands the pair to the inherited Convert
    /// overload, and the two Convert overrides below do the per-locale and per-list work.
    /// </summary>
    internal class ReplaceImageInDetailProcessor : DetailMultilingual<ReplaceImageInDetailImageInDetailProcessor>
    {
        public ReplaceImageInDetailProcessor(OnlineShop currentShop)
        {
            CurrentShop = currentShop;
        }
        /// <summary>
        /// The web side runs before the mobile side. If the web branch adds a new entry for the
        /// locale, the mobile branch then finds that entry and fills in MobileDetail instead of
        /// adding a second entry.
        /// </summary>
        public override void Convert(List<DeTailLocale> values, Locale locale, ReplaceImageInDetailImageInDetailProcessor argument)
        {
            if (argument?.IsWebDetail == true)
            {
                // When the locale has no entry yet, null is passed in as the detail list, and
                // whatever Convert returns becomes the new entry's WebDetail.
                var weballDetail = Convert(values?.FirstOrDefault(o => o.LocaleType == locale)?.WebDetail, argument);
                if (values?.FirstOrDefault(o => o.LocaleType == locale) != null)
                {
                    values.FirstOrDefault(o => o.LocaleType == locale).WebDetail = weballDetail;
                }
                else
                {
                    values.Add(new DeTailLocale()
                    {
                        LocaleType = locale,
                        WebDetail = weballDetail,
                    });
                }
            }
            if (argument?.IsMobileDetail == true)
            {
                var allDetail = Convert(values?.FirstOrDefault(o => o.LocaleType == locale)?.MobileDetail, argument);
                if (values?.FirstOrDefault(o => o.LocaleType == locale) != null)
                {
                    values.FirstOrDefault(o => o.LocaleType == locale).MobileDetail = allDetail;
                }
                else
                {
                    values.Add(new DeTailLocale()
                    {
                        LocaleType = locale,
                        MobileDetail = allDetail
                    });
                }
            }
        }
        public OnlineShop CurrentShop { private set; get; }
        public override string Title
        {
            get
            {
                return lang.ReplaceImageInDetailProcessorTitle;
            }
        }
        public override string DataTemplateKey
        {
            get
            {
                return "ReplaceImageInDetailProcessor";
            }
        }
        /// <summary>
        /// The collection initializer calls imageUrls.Add(null), so the default argument starts
        /// with one null placeholder. The list-level Convert filters that placeholder out before
        /// pairing images with replacements.
        /// </summary>
        protected override ReplaceImageInDetailImageInDetailProcessor GetArgumentDefault()
        {
            return new ReplaceImageInDetailImageInDetailProcessor()
            {
                imageUrls =
                { null }
            };
        }
        // 替换详情图片
        protected override List<ProductDetailNew> Convert(List<ProductDetailNew> value, ReplaceImageInDetailImageInDetailProcessor argument)
        {
            // merger holds only the non-null images. The position of an item in merger, not in
            // imageUrls, selects its replacement, so ReplaceImageUrls must line up with the
            // filtered order.
            var merger = argument.imageUrls.Where(o => o != null);
            if (value.IsEmptyAndGreaterThanZero() && merger.IsEmptyAndGreaterThanZero())
            {
                foreach (var temp in value)
                {
                    if (temp is ProductDetailNewForHtml)
                    {
                        var temp2 = temp as ProductDetailNewForHtml;
                        // HTML entries with empty contents are skipped, because there is nothing
                        // to rewrite.
                        if (string.IsNullOrEmpty(temp2.Contents))
                            continue;
                        foreach (var item in merger)
                        {
                            // An image carrying an ImageMergeList has every listed URL replaced
                            // with the same replacement. Otherwise only its Src is replaced.
                            if (item.ImageMergeList.IsEmptyAndGreaterThanZero())
                            {
                                foreach (string src in item.ImageMergeList)
                                {
                                    Uri uri;
                                    var src1 = src;
                                    if (!(uri = new Uri(src1)).IsLoopback && Regex.IsMatch(src1, @"https?://ae[\d]+.alicdn.com"))
                                    {
                                        temp2.Contents = Regex.Replace(temp2.Contents, @"https?://ae[\d]+.alicdn.com" + uri.AbsolutePath, argument.ReplaceImageUrls[merger.IndexOf(item)].Images, RegexOptions.IgnoreCase);
                                    }
                                    else
                                    {
                                        // For any other URL, the escaped src is matched literally,
                                        // case-insensitively, wherever it appears in the HTML.
                                        temp2.Contents = Regex.Replace(temp2.Contents, Regex.Escape(src1), argument.ReplaceImageUrls[merger.IndexOf(item)].Images, RegexOptions.IgnoreCase);
                                    }
                                }
                            }
                            else
                            {
                                // Same host-pattern or literal rule as above, applied to the
                                // image's single Src.
                                Uri uri;
                                var src1 = item.Src;
                                if (!(uri = new Uri(item.Src)).IsLoopback && Regex.IsMatch(src1, @"https?://ae[\d]+.alicdn.com"))
                                {
                                    temp2.Contents = Regex.Replace(temp2.Contents, @"https?://ae[\d]+.alicdn.com" + uri.AbsolutePath, argument.ReplaceImageUrls[merger.IndexOf(item)].Images, RegexOptions.IgnoreCase);
                                }
                                else
                                {
                                    temp2.Contents = Regex.Replace(temp2.Contents, Regex.Escape(src1), argument.ReplaceImageUrls[merger.IndexOf(item)].Images, RegexOptions.IgnoreCase);
                                }
                            }
                        }
                    }
                    else if (temp is ProductDetailNewForImge)
                    {
                        var temp2 = temp as ProductDetailNewForImge;
                        if (temp2.Images.IsEmptyAndGreaterThanZero())
                        {
                            // The images are copied into a list, their URLs are rewritten, and the
                            // result is assigned back as a new array.
                            var images = temp2.Images.ToList();
                            foreach (var item in images)
                            {
                                Uri imgUri = new Uri(item.ImgUrl);
                                // For a loopback URI the local path is the lookup key; otherwise
                                // the merge list is compared against the full URI and Src against
                                // the path only. In image modules, Src only needs to contain that
                                // key. The first matching image in merger gives the replacement
                                // index, and -1 leaves the URL unchanged.
                                var index = merger.IndexOf(o => (o.ImageMergeList?.Contains(imgUri.IsLoopback ? imgUri.LocalPath : imgUri.AbsoluteUri) ?? false) || (o.Src.Contains(imgUri.IsLoopback ? imgUri.LocalPath : imgUri.AbsolutePath)));
                                if (index >= 0)
                                {
                                    item.ImgUrl = argument.ReplaceImageUrls[index].Images;
                                }

                            }
                            temp2.Images = images.ToArray();
                        }
                    }
                    else if (temp is ProductDetailNewFroTextImage)
                    {
                        var emp = (temp as ProductDetailNewFroTextImage);
                        if (emp.Images.IsEmptyAndGreaterThanZero())
                        {
                            var images = emp.Images.ToList();
                            foreach (var item in images)
                            {
                                Uri imgUri = new Uri(item.ImgUrl);
                                // Same lookup as for image modules, except that Src must equal the
                                // key exactly rather than merely contain it.
                                var index = merger.IndexOf(o => (o.ImageMergeList?.Contains(imgUri.IsLoopback ? imgUri.LocalPath : imgUri.AbsoluteUri) ?? false) || (o.Src == (imgUri.IsLoopback ? imgUri.LocalPath : imgUri.AbsolutePath)));
                                if (index >= 0)
                                {
                                    item.ImgUrl = argument.ReplaceImageUrls[index].Images;
                                }

                            }
                            emp.Images = images.ToArray();
                        }
                    }
                }
            }
            return value;
        }

        protected override KeyValuePair<ReadOnlyCollection<DeTailLocale>, string> Process(KeyValuePair<ReadOnlyCollection<DeTailLocale>, string> value, ReplaceImageInDetailImageInDetailProcessor argument)
        {
            return Convert(value, argument);
        }
    }

    /// <summary>
    /// Bindable holder for one replacement URL; Images raises PropertyChanged only when the string
    /// changes.
    /// </summary>
    public class images : INotifyPropertyChanged
    {
        /// <summary>
        /// NonSerialized keeps the subscriber list out of binary serialization of this object.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        private string _images;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public string Images
        {
            get
            {
                return _images;
            }
            set
            {
                if (_images != value)
                {
                    _images = value;
                    OnPropertyChanged("Images");
                }
            }
        }
    }
}
