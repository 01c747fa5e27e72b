/*
 * Pairs a product from a batch edit with the results of submitting it, and announces when the
 * results array is replaced.
 */
using System.ComponentModel;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 批量修改的产品提交的数据结构
    /// </summary>
    public class ProductSubmitItem : INotifyPropertyChanged
    {
        /// <summary>
        /// The event uses an explicit backing field so it can carry NonSerialized, which keeps
        /// subscribers out of binary serialization.
        /// </summary>
        [System.NonSerialized]
        System.ComponentModel.PropertyChangedEventHandler _propertyChanged;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }
        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        SubmitResult[] _results;
        public ProductSubmitItem(AliProduct product)
        {
            this.Product = product;
        }
        /// <summary>
        /// 产品
        /// </summary>
        public AliProduct Product
        {
            get;
            private set;
        }
        /// <summary>
        /// 提交结果集合
        /// </summary>
        public SubmitResult[] Results
        {
            get
            {
                return this._results;
            }
            set
            {
                // Change is detected by array reference, so editing elements of the current array
                // raises nothing.
                if (this._results != value)
                {
                    this._results = value;
                    this.OnPropertyChanged("Results");
                }
            }
        }
    }
}
