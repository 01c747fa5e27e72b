/*
 * Holds the settings for an image-mirroring batch edit of product detail descriptions: an
 * ImageHttpsInDetail rule object plus two flags that choose whether the mobile description, the
 * web detail description or both are updated. The class is itself the argument object, deriving
 * from ProcessorConvert, and through IDataErrorInfo it reports an error when neither description
 * is selected. SerializeObject saves its settings and DeserializeObject restores them, and the two
 * must agree on the nested encoding of the rule object.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

using System.ComponentModel;
using Newtonsoft.Json;
using JSON.GTA.BatchEditBase;
namespace JSON.GTA.Ali.BatchEdit.Processor
{
    /// <summary>
    /// 阿里批量操作：商品详情图片镜像。
    /// </summary>
    class ImageHttpsInDetailDetailProcessor : ProcessorConvert, IDataErrorInfo
    {
        #region 属性定义
        /// <summary>
        /// Starts as a new rule object, so the property is non-null before any deserialization or
        /// binding.
        /// </summary>
        private ImageHttpsInDetail _imageUrl = new ImageHttpsInDetail();
        /// <summary>
        /// 图片镜像格式规则
        /// </summary>
       public ImageHttpsInDetail imageUrl
        {
            get
            {
                return _imageUrl;
            }
            set
            {
                if (_imageUrl != value)
                {
                    _imageUrl = value;
                    this.OnPropertyChanged("imageUrl");
                }
            }
        }
        /// <summary>
        /// Both flags default to true, so a fresh argument passes validation.
        /// </summary>
        private bool _isMobileDetail = true;
        /// <summary>
        /// 指示是否更新手机描述中的图片镜像。
        /// </summary>
        public bool IsMobileDetail
        {
            get
            {
                return this._isMobileDetail;
            }
            set
            {
                if (this._isMobileDetail != value)
                {
                    this._isMobileDetail = value;
                    this.OnPropertyChanged("IsMobileDetail");
                }
            }
        }

        private bool _IsWebDetail = true;
        /// <summary>
        /// 指示是否更新详情描述中的图片镜像。
        /// </summary>
        public bool IsWebDetail
        {
            get
            {
                return this._IsWebDetail;
            }
            set
            {
                if (this._IsWebDetail != value)
                {
                    this._IsWebDetail = value;
                    this.OnPropertyChanged("IsWebDetail");
                }
            }
        }
        #endregion

        #region 实现 IDataErrorInfo 接口的错误信息处理

        public string Error
        {
            get
            {
                // When both flags are false, each of the two columns returns the same message, so
                // Error holds it twice, separated by CRLF. With at least one flag set, both
                // lookups are empty and Error is an empty string.
                return string.Join("\r\n", new string[] { this["IsMobileDetail"], this["IsWebDetail"] }.Where(e => !string.IsNullOrEmpty(e)));
            }
        }

        public string this[string columnName]
        {
            get
            {
                // Unknown column names fall through the switch and return this empty string.
                string value = string.Empty;
                switch (columnName)
                {
                    case "IsMobileDetail":
                        if (!this.IsMobileDetail && !this.IsWebDetail)
                        {
                            return "请勾选详情描述和手机描述";
                        }
                        break;
                    case "IsWebDetail":
                        if (!this.IsMobileDetail && !this.IsWebDetail)
                        {
                            return "请勾选详情描述和手机描述";
                        }
                        break;

                }
                return value;
            }
        }

        #endregion
        #region  重写保存处理器参数方法
        /// <summary>
        /// 序列化为保存处理器参数。
        /// </summary>
        /// <returns>已序列化为所有属性值的 JSON 字符串。</returns>
        public override string SerializeObject()
        {
            // The rule object is first serialized to its own JSON text and stored as a string
            // value, so the saved data holds JSON inside a JSON string. DeserializeObject reverses
            // this in two steps.
            return base.SerializeObject(new { this.IsMobileDetail, this.IsWebDetail, imageUrl = Newtonsoft.Json.JsonConvert.SerializeObject(imageUrl) });
        }


        /// <summary>
        /// 反序列化处理器参数。
        /// </summary>
        /// <param name="Data">已序列化为所有属性值的 JSON 字符串。</param>
        public override void DeserializeObject(string Data)
        {
            Newtonsoft.Json.Linq.JObject jsonModel = Newtonsoft.Json.Linq.JObject.Parse(Data);
            this.IsMobileDetail = jsonModel.Value<Boolean>("IsMobileDetail");
            this.IsWebDetail = jsonModel.Value<Boolean>("IsWebDetail");
            // Reads the nested JSON text stored by SerializeObject and parses it a second time
            // into an ImageHttpsInDetail.
            string _imgUrl = jsonModel.Value<String>("imageUrl");
            this.imageUrl = JsonConvert.DeserializeObject<ImageHttpsInDetail>(_imgUrl);
        }
        #endregion
    }
}
