/*
 * Shared base for batch-edit fields: a subclass names the field, builds its processors and says
 * how to read and write a value of type T1 on a WishProduct. The public Process reads that value,
 * runs it through one processor and writes the result back, in that order. Processors are built on
 * first use and then reused.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Wish.Entity;
using System.ComponentModel;

namespace JSON.GTA.Wish.BatchEdit.Model
{
    public abstract class ModelBase<T1, T2> : IModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Starts at 0, so the first processor is selected until the index is set.
        /// </summary>
        private int _selectionProcessorIndex;
        private IProcessor[] _processors;

        public abstract string Title { get; }

        protected abstract IProcessor[] GenProcessors();

        protected abstract T1 Process(T1 value, IProcessor processor, object argument);

        protected abstract T1 GetValue(WishProduct product);

        protected abstract void SetValue(ref WishProduct product, T1 value);

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copying the handler to a local first means a subscriber removed between the null check
        /// and the call cannot cause a null invocation.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            var temp = PropertyChanged;
            if (temp != null)
            {
                temp(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 获取或设置处理器选项索引
        /// </summary>
        public int SelectedProcessorIndex
        {
            get
            {
                return _selectionProcessorIndex;
            }
            set
            {
                // Setting the same index again raises no PropertyChanged.
                if (_selectionProcessorIndex != value)
                {
                    _selectionProcessorIndex = value;
                    OnPropertyChanged("SelectedProcessorIndex");
                }
            }
        }

        /// <summary>
        /// 获取选定的处理器
        /// </summary>
        /// <returns></returns>
        public IProcessor GetSelectedProcessor()
        {
            // An index outside the Processors array throws IndexOutOfRangeException.
            return Processors[SelectedProcessorIndex];
        }

        /// <summary>
        /// 是否唯一
        /// </summary>
        public virtual bool IsUnique
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// 新添加的处理器是否在顶部
        /// </summary>
        public virtual bool IsTop
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// 获取处理器集合
        /// </summary>
        public IProcessor[] Processors
        {
            get
            {
                // GenProcessors runs only on first access. Later reads return the same array, so
                // any processor state lives as long as the model does.
                if (_processors == null)
                {
                    _processors = GenProcessors();
                }
                return _processors;
            }
        }
        private IProcessor GetSelectedProcessor(int selectedProcessorIndex)
        {
            return Processors[selectedProcessorIndex];
        }
        /// <summary>
        /// 执行数据处理
        /// </summary>
        /// <param name="product">产品数据实体</param>
        /// <param name="selectedProcessorIndex">选定的处理器索引</param>
        /// <param name="argument">参数</param>
        public void Process(ref WishProduct product, int selectedProcessorIndex, object argument)
        {
            // Uses the index passed in, not SelectedProcessorIndex. Example: index 2 on a model
            // using the shared number processors reads the value, applies the third processor with
            // the argument, then hands the result to SetValue by ref, and SetValue may replace the
            // product.
            SetValue(ref product, Process(GetValue(product), GetSelectedProcessor(selectedProcessorIndex), argument));
        }



    }



}
