/*
 * Argument for inserting an image into product detail content: the image path and which
 * descriptions, web and mobile, it applies to. Both flags start true, and validation fails only
 * when both are cleared. All three values are serialised to JSON and read back under the same
 * keys.
 */
using System.Linq;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using Newtonsoft.Json.Linq;
using System.ComponentModel;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    public class ImageInDetailProcessor : ProcessorConvert, IDataErrorInfo
    {
        private string _imageUrl;
        /// <summary>
        /// Both flags default to true, so a fresh instance, such as the one
        /// AddImageInDetailProcessor creates on each image pick, targets both web and mobile.
        /// </summary>
        private bool _isMobileDetail = true;
        private bool _IsWebDetail = true;

        public string imageUrl
        {
            get { return _imageUrl; }
            set
            {
                if (_imageUrl != value)
                {
                    _imageUrl = value;
                    OnPropertyChanged("imageUrl");
                }

            }
        }

        public bool IsMobileDetail
        {
            get { return _isMobileDetail; }
            set
            {
                if (_isMobileDetail != value)
                {
                    _isMobileDetail = value;
                    OnPropertyChanged("IsMobileDetail");
                }

            }
        }

        public bool IsWebDetail
        {
            get { return _IsWebDetail; }
            set
            {
                if (_IsWebDetail != value)
                {
                    _IsWebDetail = value;
                    OnPropertyChanged("IsWebDetail");
                }

            }
        }

        /// <summary>
        /// The keys are the property names, including the lowercase imageUrl, and DeserializeObject
        /// reads those same keys.
        /// </summary>
        public override string SerializeObject()
        {
            return base.SerializeObject(new { IsMobileDetail, IsWebDetail, imageUrl });
        }

        public override void DeserializeObject(string Data)
        {
            var json = JObject.Parse(Data);
            this.imageUrl = json.Value<string>("imageUrl");
            this.IsMobileDetail = json.Value<bool>("IsMobileDetail");
            this.IsWebDetail = json.Value<bool>("IsWebDetail");
        }

        /// <summary>
        /// Joins both column messages with CRLF without filtering out empty ones.
        /// </summary>
        public string Error => string.Join("\r\n", new[] { this["IsMobileDetail"], this["IsWebDetail"] });

        public string this[string columnName]
        {
            get
            {
                string text = string.Empty;
                // Both columns return the same message, so each checkbox shows the error when
                // neither is ticked. imageUrl is not validated here.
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

                }
                return text;

            }
        }

        /// <summary>
        /// Display text is a fixed prefix followed by the image path.
        /// </summary>
        public override string ToString()
        {
            return "图片：" + this.imageUrl;
        }
    }
}
