/*
 * Defines the common machinery for every batch-edit model: a title, a lazily built processor
 * array, a selected processor index that raises PropertyChanged, and a Process pipeline.
 * Subclasses supply GenProcessors, GetValue, SetValue and the value-level Process. The public
 * Process reads the property with GetValue, transforms it with the processor at the given index,
 * and stores the result with SetValue. IsUnique and IsTop default to false for subclasses to
 * override.
 */
using JSON.GTA.Wish.Entity;
using JSON.GTA.Plugins.BatchEditBase;
using System.ComponentModel;

namespace JSON.GTA.Wish.BatchEdit.Model {
    /// <summary>
    /// 所有批量修改模型的基类
    /// </summary>
    /// <typeparam name="T1">处理目标类型</typeparam>
    /// <typeparam name="T2">操作负责人或修改器的目标类型</typeparam>
    public abstract class ModelBase<T1, T2> : IModel, INotifyPropertyChanged {
        #region - INotifyPropertyChanged Members and methods -
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName) {
            var handler = PropertyChanged;
            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// 模型标题显示在DataGrid顶部
        /// </summary>
        public abstract string Title { get; }

        /// <summary>
        /// Starts at 0, which selects the first processor.
        /// </summary>
        private int _selectionProcessorIndex;
        public int SelectedProcessorIndex {
            get { return _selectionProcessorIndex; }
            set {
                if (_selectionProcessorIndex != value) {
                    _selectionProcessorIndex = value;
                    OnPropertyChanged("SelectedProcessorIndex");
                }
            }
        }

        /// <summary>
        /// 获取选中的修改器
        /// </summary>
        /// <returns></returns>
        public IProcessor GetSelectedProcessor() {
            // Indexes Processors directly, so a selection outside 0 to Processors.Length - 1
            // throws IndexOutOfRangeException.
            return Processors[SelectedProcessorIndex];
        }

        /// <summary>
        /// Used by the public Process so that the index the caller passes, not the current
        /// selection, picks the processor.
        /// </summary>
        private IProcessor GetSelectedProcessor(int selectedProcessorIndex) {
            return Processors[selectedProcessorIndex];
        }

        /// <summary>
        /// 获取是否拥有此能力
        /// </summary>
        public virtual bool IsUnique {
            get { return false; }
        }
        public virtual bool IsTop {
            get { return false; }
        }

        private IProcessor[] _processors;
        /// <summary>
        /// 所有的批量修改处理器都在此属性中
        /// </summary>
        public IProcessor[] Processors {
            get {
                // GenProcessors runs only once, on the first access; the same array and processor
                // instances are returned afterwards.
                if (_processors == null) {
                    _processors = GenProcessors();
                }
                return _processors;
            }
        }

        /// <summary>
        /// 产生批量操作器
        /// </summary>
        /// <returns></returns>
        protected abstract IProcessor[] GenProcessors();

        /// <summary>
        /// 处理值
        /// </summary>
        /// <param name="processor"></param>
        /// <param name="argument">处理值对象,例如文本值或者进行运算值对象.</param>
        /// <returns></returns>
        protected abstract T1 Process(T1 value, IProcessor processor, object argument);

        /// <summary>
        /// 取得产品属性值
        /// </summary>
        protected abstract T1 GetValue(WishProduct product);

        /// <summary>
        /// 设置产品属性值
        /// </summary>
        protected abstract void SetValue(ref WishProduct product, T1 value);

        /// <summary>
        /// 处理
        /// </summary>
        public void Process(ref WishProduct product, int selectedProcessorIndex, object argument) {
            // GetValue reads the current property first, the chosen processor transforms it with
            // the argument, and SetValue then writes the result back; each subclass's SetValue
            // decides how a null result is handled.
            SetValue(ref product
                , Process(GetValue(product), GetSelectedProcessor(selectedProcessorIndex), argument));
        }
    }
}
