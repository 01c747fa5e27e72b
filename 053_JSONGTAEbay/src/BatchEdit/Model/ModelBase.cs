/*
 * Defines the common pipeline for a batch-edit field: GetValue reads one value from a product,
 * Process transforms it with a chosen processor, and SetValue writes the result back. The
 * processor list comes from GenProcessors on first read of Processors and is cached for the life
 * of the instance. SelectedProcessorIndex holds the user's pick and raises PropertyChanged only
 * when it really changes. The public Process entry runs the three steps in that order, so a
 * subclass only supplies the read, the transform and the write.
 */
using System.ComponentModel;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Ebay.Entity;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Model
{
    /// <summary>
    /// 批量编辑模型基类
    /// </summary>
    /// <typeparam name="T1">数据类型</typeparam>
    /// <typeparam name="T2">处理器参数类型</typeparam>
    public abstract class ModelBase<T1, T2> : IModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for SelectedProcessorIndex; it starts at 0, so the first processor is
        /// selected until something sets another index.
        /// </summary>
        private int _selectionProcessorIndex;
        /// <summary>
        /// 获取字段标题
        /// </summary>
        public abstract string Title { get; }

        /// <summary>
        /// 创建处理器
        /// </summary>
        /// <returns>处理器对象</returns>
        protected abstract IProcessor[] GenProcessors();

        /// <summary>
        /// 处理数据
        /// </summary>
        /// <param name="value">需要处理的值</param>
        /// <param name="processor">处理器</param>
        /// <param name="argument">处理器参数</param>
        /// <returns></returns>
        protected abstract T1 Process(T1 value, IProcessor processor, object argument);

        /// <summary>
        /// 获取对象属性值
        /// </summary>
        /// <param name="product">对象</param>
        /// <returns></returns>
        protected abstract T1 GetValue(EbayItemBusinessProduct product);

        /// <summary>
        /// 设置属性值
        /// </summary>
        /// <param name="product">对象</param>
        /// <param name="value">属性值</param>
        protected abstract void SetValue(ref EbayItemBusinessProduct product, T1 value);

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no subscribers the event is null and nothing is raised.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public int SelectedProcessorIndex
        {
            get { return _selectionProcessorIndex; }
            set 
            {
                // Writing the same index again sends no notification, so a binding that echoes the
                // value back does not trigger another change event.
                if (_selectionProcessorIndex != value)
                {
                    _selectionProcessorIndex = value;
                    OnPropertyChanged("SelectedProcessorIndex");
                } 
            }
        }

        public IProcessor GetSelectedProcessor()
        {
            // Uses the stored SelectedProcessorIndex; an index outside 0 to Processors.Length - 1
            // throws from the array access.
            return Processors[SelectedProcessorIndex];
        }

        /// <summary>
        /// 是否唯一项
        /// </summary>
        public virtual bool IsUnique { get { return false; } }

        /// <summary>
        /// Site标记
        /// </summary>
        public virtual bool IsTop { get { return false; } }


        private IProcessor[] _processors;
        public IProcessor[] Processors
        {
            get
            {
                // GenProcessors runs on first read and the array is kept, so every later read
                // returns the same processor instances and the index keeps pointing at the same
                // one.
                return _processors ?? (_processors = GenProcessors());
            }
        }

        #region IModel 成员

        /// <summary>
        /// Takes the index from the caller instead of SelectedProcessorIndex, so the public Process
        /// does not depend on the stored selection.
        /// </summary>
        private IProcessor GetSelectedProcessor(int selectedProcessorIndex)
        {
            return Processors[selectedProcessorIndex];
        }

        /// <summary>
        /// 处理数据
        /// </summary>
        /// <param name="product">需要处理的数据</param>
        /// <param name="selectedProcessorIndex">所选处理器的索引</param>
        /// <param name="argument">处理器参数</param>
        public void Process(ref EbayItemBusinessProduct product, int selectedProcessorIndex, dynamic argument)
        {
            // The value is read, transformed and then written back through ref, so a SetValue that
            // replaces the product reference reaches the caller's variable.
            SetValue(ref product, Process(GetValue(product), GetSelectedProcessor(selectedProcessorIndex), argument));
        }

        #endregion
    }
}
