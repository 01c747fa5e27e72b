/*
 * Holds a product template's groups, online state, title, product ids and a selected index,
 * raising PropertyChanged only when a value really changes so a bound form refreshes. Through
 * IDataErrorInfo it validates the title: a title over 128 characters is an error only while
 * SelectIndex is 1. Error gathers the per-property messages into one text for the form.
 */
using System;
using System.Linq;
using JSON.GTA.ComponentModel;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 产品模板
    /// </summary>
    public class Templat : System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.IDataErrorInfo
    {
        /// <summary>
        /// NonSerialized keeps subscribers out of binary serialization; after deserialization the
        /// field is null.
        /// </summary>
        [NonSerialized]
        private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// 属性变更通知
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        private SortReadOnlyCollection<long> _groupIds;
        /// <summary>
        /// 产品的分组
        /// </summary>
        public SortReadOnlyCollection<long> GroupIds
        {
            get { return _groupIds; }
            set
            {
                // Compared by reference, so only assigning a different collection object raises
                // GroupIds.
                if (_groupIds != value)
                {
                    _groupIds = value;
                    OnPropertyChanged("GroupIds");
                }
            }
        }

        private ProductOnlineState _state;

        /// <summary>
        /// 产品上下架状态
        /// </summary>
        public ProductOnlineState State
        {
            get { return _state; }
            set
            {
                if (_state != value)
                {
                    _state = value;
                    OnPropertyChanged("State");
                }
            }
        }

        private string _title;
        /// <summary>
        /// 产品标题
        /// </summary>
        public string Title
        {
            get { return _title; }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    OnPropertyChanged("Title");
                }
            }
        }

        private string _productIds;

        /// <summary>
        /// 产品Id组
        /// </summary>
        public string ProductIds
        {
            get { return _productIds; }
            set
            {
                if (_productIds != value)
                {
                    _productIds = value;
                    OnPropertyChanged("ProductIds");
                }
            }
        }

        /// <summary>
        /// Also steers validation: only the value 1 makes the 128-character title limit apply.
        /// </summary>
        private int _selectIndex;
        /// <summary>
        /// 选择的启动方式
        /// </summary>
        public int SelectIndex
        {
            get { return _selectIndex; }
            set
            {
                if (_selectIndex != value)
                {
                    _selectIndex = value;
                    OnPropertyChanged("SelectIndex");
                }
            }
        }

        public string Error
        {
            get
            {
                // Collects messages for Title and ProductIds, drops blank ones and joins the rest
                // with line breaks; the indexer returns an empty string for ProductIds, so at most
                // the Title message can appear.
                string[] strs = new[] { this["Title"], this["ProductIds"] };
                var errs = from s in strs where !string.IsNullOrWhiteSpace(s) select s;
                string errstr = string.Join(Environment.NewLine, errs);
                return errstr;
            }
        }

        /// <summary>
        /// Gets the error message for the property with the given name.
        /// </summary>
        /// <param name="columnName">属性的名称.</param>
        /// <returns>错误信息,如果不存在返回字符串为空</returns>
        public string this[string columnName]
        {
            get
            {
                // Example: a 130-character title with SelectIndex 1 gives "标题最多为128个字符", the same
                // title with SelectIndex 0 gives an empty string, and exactly 128 characters
                // passes; a null title never reports an error.
                if (columnName == "Title")
                {
                    if (Title != null)
                    {
                        if (Title.Length > 128 && SelectIndex == 1)
                        {
                            return "标题最多为128个字符";
                        }
                    }
                }
                return string.Empty;
            }
        }
    }

}
