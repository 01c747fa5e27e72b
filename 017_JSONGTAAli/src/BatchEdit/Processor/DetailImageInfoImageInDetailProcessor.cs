/*
 * Holds the settings for a batch step that removes chosen images from product detail descriptions:
 * the list of images, and whether the mobile and the web description are targeted. Bound views
 * read the properties, get change notices through OnPropertyChanged and ask the IDataErrorInfo
 * indexer for validation messages. SerializeObject and DeserializeObject store and restore the
 * three settings as JSON, with the image list nested as a JSON string inside the outer object.
 */
using System.Linq;
using JSON.GTA.BatchEditBase;
using System.Collections.ObjectModel;
using JSON.GTA.ComponentModel;
using System.ComponentModel;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    class DetailImageInfoImageInDetailProcessor : ProcessorConvert, IDataErrorInfo
    {
        private ObservableCollection<DetailImageInfo> _imageUrls = new ObservableCollection<DetailImageInfo>();
        /// <summary>
        /// 图片链接
        /// </summary>
        public ObservableCollection<DetailImageInfo> imageUrls
        {
            get { return _imageUrls; }
            // A change notice is raised only when a different collection instance is assigned;
            // adding or removing items in the current collection does not pass through this
            // setter.
            set
            {
                if (_imageUrls != value)
                {
                    _imageUrls = value;
                    this.OnPropertyChanged("imageUrls");
                }
            }
        }

        /// <summary>
        /// Both targets default to true, so a new instance starts valid on the two flag columns.
        /// </summary>
        private bool _isMobileDetail = true;
        /// <summary>
        /// 手机端详情描述
        /// </summary>
        public bool IsMobileDetail
        {
            get { return _isMobileDetail; }
            set
            {
                if (_isMobileDetail != value)
                {
                    _isMobileDetail = value;
                    this.OnPropertyChanged("IsMobileDetail");
                }
            }
        }

 
        private bool _IsWebDetail = true;

        public bool IsWebDetail
        {
            get { return _IsWebDetail; }
            set
            {
                if (_IsWebDetail!=value)
                {
                    _IsWebDetail = value;
                    this.OnPropertyChanged("IsWebDetail");
                }
            }
        }

        #region IDataErrorInfo 成员

        public string Error
        {
            // Joins the three column messages with CRLF; a column that passes contributes an empty
            // string.
            get { return string.Join("\r\n", this["IsMobileDetail"], this["IsWebDetail"], this["imageUrls"]); }
        }

        public string this[string columnName]
        {
            get
            {
                string vv = string.Empty;
                switch (columnName)
                {
                    case "IsMobileDetail":
                        // Both flag columns report the same message when neither target is ticked,
                        // so the error shows on either checkbox.
                        if (!IsMobileDetail&&!IsWebDetail)
                        {
                            return "请勾选详情描述和手机描述";
                        }
                        break; 
                    case "IsWebDetail":
                        if (!IsMobileDetail&&!IsWebDetail)
                        {
                            return "请勾选详情描述和手机描述";
                        }
                        break;
                    case "imageUrls":
                        // The image column's rule rests entirely on the result of the
                        // IsEmptyAndGreaterThanZero extension.
                        if (!imageUrls.IsEmptyAndGreaterThanZero())
                        {
                            return "需选择移除的图片";
                        }
                        break;
                    default:
                        break;
                }
                return vv;
            }
        }
        #endregion

        public override string SerializeObject()
        {
            // The image list is serialized on its own first, so the stored JSON holds it as a
            // string value rather than as a nested array.
            return base.SerializeObject(new
            {
                imageUrls = JsonConvert.SerializeObject(this.imageUrls) ,
                IsMobileDetail = this.IsMobileDetail,
                IsWebDetail = this.IsWebDetail,
            });
        }

        public override void DeserializeObject(string Data)
        {
            var jo = JObject.Parse(Data);
            this.IsMobileDetail = jo.Value<bool>("IsMobileDetail");
            this.IsWebDetail = jo.Value<bool>("IsWebDetail");
            // Reads imageUrls as a string and parses it a second time, matching the nested form
            // written by SerializeObject; changing one side without the other breaks stored
            // settings.
            var images = jo.Value<string>("imageUrls");
            this.imageUrls = JsonConvert.DeserializeObject<ObservableCollection<DetailImageInfo>>(images);

        }
        public override string ToString()
        {
            // Fixed label for the step, independent of which images are chosen.
            return "移除指定的图片";
        }
    }
}
