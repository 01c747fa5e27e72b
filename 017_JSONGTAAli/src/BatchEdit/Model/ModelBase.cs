/*
 * Generic base for batch-edit models. Each model names itself, builds its processor list once, and
 * edits one product in three steps: read a value from it, run that value through the chosen
 * processor, and write the result back. SelectedProcessorIndex and IsCommon raise PropertyChanged
 * only when their value actually changes, so repeated identical assignments notify no one.
 */
using JSON.GTA.Ali.Entity;
using System.ComponentModel;
using System.Data.Common;
using System.Xml.Serialization;
using Microsoft.CSharp.RuntimeBinder;
using Binder = Microsoft.CSharp.RuntimeBinder.Binder;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    abstract class ModelBase<T1, T2> : IModel
    {
        private int _selectionProcessorIndex;
        private bool _isCommon;
        private JSON.GTA.BatchEditBase.IProcessor[] _processors;
        public abstract string Title { get; }
        public abstract string Category { get; set; }

        protected abstract BatchEditBase.IProcessor[] GenProcessors();

        protected abstract T1 Process(T1 value, JSON.GTA.BatchEditBase.IProcessor processor, object argument);

        protected abstract T1 GetValue(AliProduct product);
        protected abstract bool SetValue(ref AliProduct product, T1 value);

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Used as an index into Processors by GetSelectedProcessor(). The setter does no range
        /// check, so an index outside the array throws only when the processor is fetched.
        /// </summary>
        public int SelectedProcessorIndex
        {
            get
            {
                return _selectionProcessorIndex;
            }
            set
            {
                if (_selectionProcessorIndex != value)
                {
                    _selectionProcessorIndex = value;
                    OnPropertyChanged("SelectedProcessorIndex");
                }
            }
        }

        public JSON.GTA.BatchEditBase.IProcessor GetSelectedProcessor()
        {
            return Processors[SelectedProcessorIndex];
        }

        public virtual bool IsUnique
        {
            get { return false; }
        }

        /// <summary>
        /// 是否多语言模块
        /// </summary>
        public virtual bool IsMultilingual { get {return false; } }
        
        /// <summary>
        /// 是否简繁体模块
        /// </summary>
        public virtual bool IsCnAndEn { get { return false; } }


        public virtual bool IsTop { get { return false; } }

        public bool IsCommon
        {
            get
            {
                return _isCommon;
            }
            set
            {
                if (_isCommon != value)
                {
                    _isCommon = value;
                    OnPropertyChanged("IsCommon");
                }
            }
        }

        /// <summary>
        /// Built lazily on first access and then cached. GenProcessors therefore runs once per
        /// model, and every later call sees the same processor instances in the same order.
        /// </summary>
        public BatchEditBase.IProcessor[] Processors
        {
            get
            {
                if (this._processors == null)
                {
                    this._processors = GenProcessors();
                }
                return this._processors;
            }
        }

        private BatchEditBase.IProcessor GetSelectedProcessor(int selectedProcessorIndex)
        {
            return this.Processors[selectedProcessorIndex];
        }

        /// <summary>
        /// Uses the index passed in, not SelectedProcessorIndex. The steps run in this order:
        /// GetValue, then the processor, then SetValue. The processor's result is held as dynamic,
        /// so the call to SetValue is bound and converted to T1 at runtime. The return value is
        /// whatever SetValue reports as a change.
        /// </summary>
        public bool Process(ref AliProduct product, int selectedProcessorIndex, object argument)
        {
            dynamic v;
            v = Process(GetValue(product), GetSelectedProcessor(selectedProcessorIndex), argument);
            return SetValue(ref product, v);
        }
    }
}
