/*
 * Models the elements of a mobile product description, text blocks, image rows and a separator, as
 * bindable objects whose Display text summarises each one. CreateInstance parses a JSON object
 * holding a mobileDetail array into these elements. ConvertTo writes an element array back into
 * the same shape by string building, with fixed version fields at the end. Parsing recognises only
 * the text and image types, so it never produces separators, and ConvertTo writes no body for
 * them.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using JSON.GTA.Utilities;
using JSON.GTA.BasicLibrary;
using System.Drawing;
using System.Web;
using System.Text.RegularExpressions;


namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 阿里详情元素
    /// </summary>
    public abstract class MobileDetail : INotifyPropertyChanged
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

        /// <summary>
        /// 类型
        /// </summary>
        public MobileDetailType Type { get; private set; }

        public MobileDetail(MobileDetailType type)
        {
            this.Type = type;
        }

        /// <summary>
        /// 显示
        /// </summary>
        public string Display
        {
            get
            {
                // Display forwards to the subclass ToString override. This is why the subclasses
                // also raise Display whenever a value that ToString reads changes.
                return this.ToString();
            }
        }


        /// <summary>
        /// 将JSON字符串转为所有元素组成的集合
        /// </summary>
        public static MobileDetail[] CreateInstance(string jsonString)
        {
            // Blank input and any parse or conversion exception both give null, so callers cannot
            // tell malformed JSON apart from no input.
            if (!string.IsNullOrWhiteSpace(jsonString))
            {
                try
                {
                    var jsonObject = JObject.Parse(jsonString)
                                            .Value<JArray>("mobileDetail");

                    // The result keeps the source length. An element whose type is neither text
                    // nor image stays null in its slot.
                    var result = new MobileDetail[jsonObject.Count];

                    for (int i = 0; i < jsonObject.Count; i++)
                    {
                        var item = jsonObject[i];

                        var type = item.Value<string>("type");
                        var col = item.Value<int>("col");

                        if (type == "text")
                        {
                            var item2 = new MobileDetailForText();
                            item2.Type = MobileDetailType.Text;
                            item2.Content = item.Value<string>("content");

                            result[i] = item2;
                        }
                        else if (type == "image")
                        {

                            var item2 = new MobileDetailForImage();
                            var images = item.Value<JArray>("images");

                            item2.Type = MobileDetailType.Image;
                            item2.Col = col;


                            //创建元素
                            var images2 = new MobileDetailForImageItem[images.Count];

                            for (int ii = 0; ii < images.Count; ii++)
                            {
                                MobileDetailForImageItem imageItem = new MobileDetailForImageItem();
                                JToken jsonImg = images[ii];

                                #region 图片URL

                                var _imgUrl = jsonImg.Value<string>("imgUrl").UrlDecode();
                                Uri _temp;
                                if (Uri.TryCreate(_imgUrl.CompletionUri(), UriKind.Absolute, out _temp) && _temp.IsFile == false)
                                {
                                    _imgUrl = Regex.IsMatch(_imgUrl, "^(http|https)://(.+)?$") ? _imgUrl : "http:" + _imgUrl;
                                }

                                imageItem.ImgUrl = _imgUrl;

                                #endregion


                                // The target URL goes through UrlDecode like the image URL, while
                                // height and width are read as given.
                                imageItem.TargetUrl = jsonImg.Value<string>("targetUrl").UrlDecode();
                                imageItem.Height = jsonImg.Value<int>("height");
                                imageItem.Width = jsonImg.Value<int>("width");

                                images2[ii] = imageItem;
                            }

                            item2.Images = images2;
                            result[i] = item2;
                        }
                    }


                    return result;
                }
                catch (Exception)
                {

                }
            }

            return null;
        }

        public static string ConvertTo(MobileDetail[] items)
        {
            // Null or empty input gives null rather than an empty mobileDetail document.
            if (items == null || items.Length == 0)
            {
                return null;
            }

            var str = new StringBuilder();
            str.Append("{\"mobileDetail\":[ ");

            for (int i = 0; i < items.Length; i++)
            {
                // Null entries are skipped. The separating comma is written for every non-null
                // entry after index 0.
                if (items[i] != null)
                {
                    if (i > 0)
                        str.Append(",");

                    if (items[i].Type == MobileDetailType.Text) //文本
                    {
                        var element = items[i] as MobileDetailForText;
                        if (element != null)
                        {
                            str.Append("{");
                            // The text goes through JavaScriptStringEncode so quotes, backslashes
                            // and line breaks cannot end the JSON string early.
                            str.AppendFormat("\"content\":\"{0}\"", HttpUtility.JavaScriptStringEncode(element.Content));
                            str.AppendFormat(",\"type\":\"text\"");
                            str.Append("}");
                        }
                    }

                    if (items[i].Type == MobileDetailType.Image) //图片
                    {
                        var element = items[i] as MobileDetailForImage;
                        if (element != null)
                        {
                            str.Append("{");
                            // col is written as a quoted string, while height and width are
                            // written as bare numbers.
                            str.AppendFormat("\"col\":\"{0}\"", element.Col);

                            str.Append(",\"images\":[");

                            for (int ii = 0; ii < element.Images.Length; ii++)
                            {
                                if (ii > 0)
                                    str.Append(",");

                                str.Append("{");
                                str.AppendFormat("\"imgUrl\": \"{0}\"", HttpUtility.JavaScriptStringEncode(element.Images[ii].ImgUrl));

                                // targetUrl is written only when it is non-blank, and height and
                                // width only when positive, so missing values are omitted rather
                                // than written as empty or zero.
                                if (!string.IsNullOrWhiteSpace(element.Images[ii].TargetUrl))
                                {
                                    str.AppendFormat(",\"targetUrl\":\"{0}\"", HttpUtility.JavaScriptStringEncode(element.Images[ii].TargetUrl));
                                }

                                if (element.Images[ii].Height > 0)
                                {
                                    str.AppendFormat(",\"height\":{0}", element.Images[ii].Height);
                                }

                                if (element.Images[ii].Width > 0)
                                {
                                    str.AppendFormat(",\"width\":{0}", element.Images[ii].Width);
                                }

                                str.Append("}");
                            }

                            str.Append("]");

                            str.AppendFormat(",\"type\":\"image\"");

                            str.Append("}");
                        }
                    }
                }
            }

            str.Append("],\"version\": \"1.0\",\"versionNum\": 1}");

            return str.ToString();
        }

    }

    /// <summary>
    /// 图片详情元素
    /// </summary>
    public class MobileDetailForImage : MobileDetail
    {
        public MobileDetailForImage()
            : base(MobileDetailType.Image)
        {

        }

        #region public MobileDetailForImageItem[] Images

        private MobileDetailForImageItem[] _images;
        /// <summary>
        /// 图片
        /// </summary>
        public MobileDetailForImageItem[] Images
        {
            get { return _images; }

            set
            {
                if (this._images != value)
                {
                    _images = value;

                    this.OnPropertyChanged("Images");
                    this.OnPropertyChanged("Display");
                }
            }
        }

        #endregion

        #region public int Col

        /// <summary>
        /// Defaults to 1, so an image element whose Col is never set reports one image per column.
        /// </summary>
        private int col = 1;

        public int Col
        {
            get { return col; }

            set
            {
                if (this.col != value)
                {
                    col = value;

                    this.OnPropertyChanged("Col");
                    this.OnPropertyChanged("Display");
                }
            }
        }

        #endregion

        /// <summary>
        /// 要显示的字符串
        /// </summary>
        public override string ToString()
        {
            // A null Images array formats its count as empty text. For example, with Col 2 the
            // count slot is blank.
            return string.Format("共 {0} 张图片，每列 {1} 张", this.Images?.Length, this.Col);
        }
    }


    /// <summary>
    /// 分隔详情元素
    /// </summary>
    public class MobileDetailForSeparator : MobileDetail
    {
        public MobileDetailForSeparator(string tagName)
            : base(MobileDetailType.Separator)
        {
            this.TagName = tagName;
        }

        /// <summary>
        /// 类型名
        /// </summary>
        public string TagName { get;private set; }

        /// <summary>
        /// 要显示的字符串
        /// </summary>
        public override string ToString()
        {
            return this.TagName;
        }
    }


    /// <summary>
    /// 文本详情元素
    /// </summary>
    public class MobileDetailForText : MobileDetail
    {
        public MobileDetailForText()
            : base(MobileDetailType.Text)
        {

        }

        #region public string Content

        private string _content;
        /// <summary>
        /// 文本内容
        /// </summary>
        public string Content
        {
            get { return _content; }

            set
            {
                if (this._content != value)
                {
                    _content = value;

                    this.OnPropertyChanged("Content");
                    this.OnPropertyChanged("Display");
                }
            }
        }

        #endregion


        /// <summary>
        /// 要显示的字符串
        /// </summary>
        public override string ToString()
        {
            // Shows the text length and its first 30 characters. A null Content leaves both slots
            // empty.
            return string.Format("共 {0} 个文字，以“{1}”开头)", this.Content?.Length, this.GetLeft(30));
        }

        private string GetLeft(int length)
        {
            // Content?.Length > length is false for null, so null and short text fall through to
            // the else branch. For example, 45 characters give the first 30 with CRLF pairs turned
            // into spaces, plus "...". Text of 30 or fewer characters is returned unchanged, line
            // breaks included.
            if (this.Content?.Length >length)
            {
                return this.Content.Substring(0, length).Replace("\r\n", " ") + "...";
            }
            else
            {
                return this.Content;
            }
        }
    }

}
