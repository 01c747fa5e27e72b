/*
 * Holds one product source entry: a Guid identity, title, source link, remark, state name and list
 * index, each exposed as a property that raises PropertyChanged only when its value changes.
 * Validation rules are declared as attributes for the VerifyObject base. The title is required and
 * limited to 100 bytes; the link is required and checked with a 0 to 1000 length range and the
 * ShopUri pattern kind; the remark is limited to 2000 bytes. StateEnabled is computed from Uri,
 * ToString shows the state name, and CompareTo only separates equal state names from all others.
 */
using JSON.GTA.Verification;
using System;

using System.Text.RegularExpressions;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 表示一个商品来源的信息。
    /// </summary>
    public class AliProductSource : VerifyObject<AliProductSource>, System.IComparable
    {
        #region AliProductSource

        public AliProductSource()
        {
            // Every new instance gets a fresh Guid, so entries can be told apart before any Id is
            // assigned; the Id setter can still overwrite it.
            this.Id = Guid.NewGuid();
        }

        #endregion

        #region Id (Guid)

        private System.Guid _id;
        /// <summary>
        /// 获取或设置来源标识。
        /// </summary>
        public System.Guid Id
        {
            get { return this._id; }
            set
            {
                if (this._id != value)
                {
                    this._id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }

        #endregion

        #region Title (String)

        private string _title;
        /// <summary>
        /// 获取或设置商品来源标题。
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required(ErrorMessageResourceName = "ProductSourceTitleRequired", ErrorMessageResourceType = typeof(RSEntity))]
        [ByteLength(100, ErrorMessageResourceName = "ProductSourceTitleGreaterThan100BytesMessage", ErrorMessageResourceType = typeof(RSEntity))]
        public string Title
        {
            get { return this._title; }
            set
            {
                if (this._title != value)
                {
                    this._title = value;
                    this.OnPropertyChanged("Title");
                }
            }
        }

        #endregion

        #region Uri (String)


        private string _uri;
        /// <summary>
        /// 获取或设置商品来源链接。
        /// </summary>
        [System.ComponentModel.DataAnnotations.Required(ErrorMessageResourceName = "ProductSourceUriRequired", ErrorMessageResourceType = typeof(RSEntity))]
        [StringValidation("来源链接", 0, 1000, Utilities.RegexKinds.ShopUri)]
        public string Uri
        {
            get { return this._uri; }
            set
            {
                if (this._uri != value)
                {
                    this._uri = value;
                    this.OnPropertyChanged("Uri");
                    // StateEnabled is computed from Uri, so it is announced as changed whenever
                    // the link changes.
                    this.OnPropertyChanged("StateEnabled");

                }
            }
        }

        #endregion

        #region Remark (string)
        private string _remark;
        /// <summary>
        /// 获取或设置备注。
        /// </summary>
        [ByteLength(2000, ErrorMessageResourceName = "ProductSourceRemarkGreaterThan2000BytesMessage", ErrorMessageResourceType = typeof(RSEntity))]
        public string Remark
        {
            get { return this._remark; }
            set
            {
                if (this._remark != value)
                {
                    this._remark = value;
                    this.OnPropertyChanged("Remark");
                }
            }
        }
        #endregion

        #region StateName(string)
        private string _stateName;
        /// <summary>
        /// 获取或设置商品来源链接状态名称。
        /// </summary>
        public string StateName
        {
            get { return this._stateName; }
            set
            {
                if (this._stateName != value)
                {
                    this._stateName = value;
                    this.OnPropertyChanged("StateName");
                }
            }
        }

        #endregion

        /// <summary>
        /// An anchored pattern: the link must start with http: or https:, have at least one
        /// character before a fixed host suffix, and then continue with a slash.
        /// </summary>
        private static string regex = @"^(http:|https:).+.1688.com/.*$";

        #region StateEnabled (bool)

        private bool _stateEnabled;
        /// <summary>
        /// 获取或设置商品来源是否可用。
        /// </summary>
        public bool StateEnabled
        {
            get
            {
                // The result depends only on Uri: true for a non-blank link that matches the
                // pattern above, and false for a null, blank or non-matching link.
                if (!string.IsNullOrWhiteSpace(this.Uri)
                    && Regex.IsMatch(this.Uri, regex))
                {
                    return true;
                }
                return false;
            }
            set
            {
                if (this._stateEnabled != value)
                {
                    this._stateEnabled = value;
                    this.OnPropertyChanged("StateEnabled");
                }
            }
        }

        #endregion
        #region  List Index (int)

        /// <summary>
        /// 获取或设置列表中索引。
        /// </summary>
        private int _index;
        /// <summary>
        /// 获取或设置列表中索引。
        /// </summary>
        public int Index
        {
            get { return this._index; }
            set
            {
                if (this._index != value)
                {
                    // The list position is stored as given; nothing here checks it against the
                    // real order of the list.
                    this._index = value;
                    this.OnPropertyChanged("Index");
                }
            }
        }

        #endregion

        #region IComparable接口 实现

        /// <summary>
        /// Returns 0 when both state names are equal, with two null names also counting as equal.
        /// Otherwise it returns -1, including for a null argument, and it never returns a positive
        /// value.
        /// </summary>
        public int CompareTo(object obj)
        {
            var productSource = obj as AliProductSource;
            if (obj == null)
            {
                return -1;
            }
            else if (this.StateName == productSource.StateName)
            {
                return 0;
            }
            return -1;
        }

        #endregion

        /// <summary>
        /// 获取商品来源对象代表的字符串内容。
        /// </summary>
        /// <returns>对象代表的字符串内容。</returns>
        public override string ToString()
        {
            // A null or blank state name is shown as 未知 ("unknown").
            if (string.IsNullOrWhiteSpace(this.StateName))
            {
                return "未知";
            }
            return this.StateName;
        }

    }
}
