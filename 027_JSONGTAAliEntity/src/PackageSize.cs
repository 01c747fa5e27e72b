using System;
using System.Linq;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 包裹尺寸
    /// </summary>
    [Serializable]
    public class PackageSize : System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.IDataErrorInfo
    {
        /// <summary>
        /// The handler field is left out of serialization so subscribers, such as bound UI objects,
        /// are not written along with the package; after deserialization it starts out null.
        /// </summary>
        [NonSerialized]
        private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// Explicit add/remove accessors are needed so the event can use the non-serialized backing
        /// field declared above.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Raising is skipped when nobody has subscribed, which is also the state after
            // deserialization.
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        #region GoodsWeight(包裹重量)
        private string _goodsWeight;
        /// <summary>
        /// 包裹重量(可空,类型必须为Double)
        /// </summary>
        public string GoodsWeight
        {
            get { return this._goodsWeight; }
            set
            {
                // Notification fires only on a real change; assigning the same text again, or null
                // over null, raises nothing.
                if (this._goodsWeight != value)
                {
                    this._goodsWeight = value;
                    this.OnPropertyChanged("GoodsWeight");
                }
            }
        }

        public double? GetGoodsWeight()
        {
            return this.GoodsWeight.ToDouble();
        }
        #endregion

        #region GoodsLength(包裹长)
        private string _goodsLength;
        /// <summary>
        /// 包裹长(可空,类型必须为Int)
        /// </summary>
        public string GoodsLength
        {
            get { return this._goodsLength; }
            set
            {
                if (this._goodsLength != value)
                {
                    this._goodsLength = value;
                    this.OnPropertyChanged("GoodsLength");
                }
            }
        }
        /// <summary>
        /// Same pattern as the weight, but through ToInt32 for the integer dimensions.
        /// </summary>
        public int? GetGoodsLength()
        {
            return this.GoodsLength.ToInt32();
        }
        #endregion

        #region GoodsWidth(包裹宽)
        private string _goodsWidth;
        /// <summary>
        /// 包裹宽(可空,类型必须为Int)
        /// </summary>
        public string GoodsWidth
        {
            get { return this._goodsWidth; }
            set
            {
                if (this._goodsWidth != value)
                {
                    this._goodsWidth = value;
                    this.OnPropertyChanged("GoodsWidth");
                }
            }
        }
        public int? GetGoodsWidth()
        {
            return this.GoodsWidth.ToInt32();
        }
        #endregion

        #region GoodsHeight(包裹高)
        private string _goodsHeight;
        /// <summary>
        /// 包裹高(可空,类型必须为Int)
        /// </summary>
        public string GoodsHeight
        {
            get { return this._goodsHeight; }
            set
            {
                if (this._goodsHeight != value)
                {
                    this._goodsHeight = value;
                    this.OnPropertyChanged("GoodsHeight");
                }
            }
        }
        public int? GetGoodsHeight()
        {
            return this.GoodsHeight.ToInt32();
        }
        #endregion

        #region IsMerge(是否合并)
        private bool isMerge;
        /// <summary>
        /// 是否合并
        /// </summary>
        public bool IsMerge
        {
            get { return this.isMerge; }
            set
            {
                if (this.isMerge != value)
                {
                    this.isMerge = value;
                    this.OnPropertyChanged("IsMerge");
                }
            }
        }
        #endregion

        #region Error(错误)
        public string Error
        {
            get
            {
                // Only the four size fields are checked and blank messages are dropped, so Error
                // is an empty string when every field passes, and two failing fields give two
                // lines.
                string[] keys = { "GoodsWeight", "GoodsLength", "GoodsWidth", "GoodsHeight" };
                return String.Join(Environment.NewLine, keys.Select(key => this[key]).Where(e => !String.IsNullOrWhiteSpace(e)));
            }
        }
        #endregion

        #region this[String columnName](索引访问器)
        public string this[String columnName]
        {
            get
            {
                
                // Only a value that converts and is below zero yields a message. Blank text, zero,
                // a null conversion result and any other column name all fall through to an empty
                // string.
                switch (columnName)
                {
                    case "GoodsWeight":
                        if (!String.IsNullOrWhiteSpace(this.GoodsWeight))
                        {
                            var v = this.GetGoodsWeight();
                            if (v.HasValue && v < 0d)
                            {
                                return "包裹重量必须是数字，且大于零";
                            }
                        }
                        break;
                    case "GoodsLength":
                        if (!String.IsNullOrWhiteSpace(this.GoodsLength))
                        {
                            var v = this.GetGoodsLength();
                            // For example, GoodsLength "-5" yields the length message, while "0"
                            // and "5" pass.
                            if (v.HasValue && v < 0)
                            {
                                return "包裹长必须是正整数，且大于零";
                            }
                        }
                        break;
                    case "GoodsWidth":
                        if (!String.IsNullOrWhiteSpace(this.GoodsWidth))
                        {
                            var v = this.GetGoodsWidth();
                            if (v.HasValue && v < 0)
                            {
                                return "包裹宽必须是正整数，且大于零";
                            }
                        }
                        break;
                    case "GoodsHeight":
                        if (!String.IsNullOrWhiteSpace(this.GoodsHeight))
                        {
                            var v = this.GetGoodsHeight();
                            if (v.HasValue && v < 0)
                            {
                                return "包裹高必须是正整数，且大于零";
                            }
                        }
                        break;
                }
                return String.Empty;
            }
        }
        #endregion
    }
}
