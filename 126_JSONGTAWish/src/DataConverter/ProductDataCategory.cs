/*
 * Describes one product category for binding: its name and numeric ID, an array of
 * ProductAttributeConverter entries, and settings used when data is paged, namely a rate, an
 * operation and a price operation type. Every setter compares against the stored value and raises
 * PropertyChanged only on a real change. The handler backing field is kept out of binary
 * serialization in the same way as the other converter classes.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA.Wish.DataConverter
{
    public class ProductDataCategory : INotifyPropertyChanged
    {
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// 属性发生改变事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _propertyChanged += value;
            }
            remove
            {
                _propertyChanged -= value;
            }
        }
        /// <summary>
        /// 调用事件
        /// </summary>
        /// <param name="propertyName">属性名</param>
        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region 属性定义

        /// <summary>
        /// Name and ID start as null and 0, so assigning those defaults to a new object raises no
        /// notification.
        /// </summary>
        private string _categoryName;
        /// <summary>
        /// 类目的名称
        /// </summary>
        public string CategoryName
        {
            get
            {
                return _categoryName;
            }
            set
            {
                if (_categoryName != value)
                {
                    _categoryName = value;
                    OnPropertyChanged("CategoryName");
                }
            }
        }
        private long _categoryId;
        /// <summary>
        /// 类目Id
        /// </summary>
        public long CategoryId
        {
            get
            {
                return _categoryId;
            }
            set
            {
                if (_categoryId != value)
                {
                    _categoryId = value;
                    OnPropertyChanged("CategoryId");
                }
            }
        }
        /// <summary>
        /// The array is stored as given; only replacing it is observed.
        /// </summary>
        private ProductAttributeConverter[] _dataAttribute;
        /// <summary>
        /// 数据属性
        /// </summary>
        public ProductAttributeConverter[] DataAttribute
        {
            get
            {
                return _dataAttribute;
            }
            set
            {
                // Reference comparison: assigning the same array instance raises nothing, and
                // changing elements inside the array never notifies, so callers must assign a new
                // array for views to refresh.
                if (_dataAttribute != value)
                {
                    _dataAttribute = value;
                    OnPropertyChanged("DataAttribute");
                }
            }
        }
        #region 分页属性
        /// <summary>
        /// Compared with exact double equality, so only a bit-for-bit different rate counts as a
        /// change.
        /// </summary>
        private double _valueRate; //分页汇率
        public double ValueRate
        {
            get
            {
                return _valueRate;
            }
            set
            {
                if (_valueRate != value)
                {
                    _valueRate = value;
                    OnPropertyChanged("ValueRate");
                }
            }
        }

        /// <summary>
        /// Null until set. Nullable comparison treats null and any value as different, so moving
        /// between null and a value always notifies.
        /// </summary>
        private Operation? _operation;//操作类型
        public Operation? Operation
        {
            get
            {
                return _operation;
            }
            set
            {
                if (_operation != value)
                {
                    _operation = value;
                    OnPropertyChanged("Operation");
                }
            }
        }
        /// <summary>
        /// Also nullable. Setting it to null after a value raises a notification just as a new
        /// value does.
        /// </summary>
        private PriceOperation? _priceOperationType;//数据操作方式类型
        public PriceOperation? PriceOperationType
        {
            get
            {
                return _priceOperationType;
            }
            set
            {
                if (_priceOperationType != value)
                {
                    _priceOperationType = value;
                    OnPropertyChanged("PriceOperationType");
                }
            }
        }
        #endregion
        #endregion
    }
}
