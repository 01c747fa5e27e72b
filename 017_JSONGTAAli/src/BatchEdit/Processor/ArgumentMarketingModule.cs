/*
 * Holds one configured batch-edit step for marketing modules: a detail type, a marketing module
 * and a processor type, each raising PropertyChanged only when its value actually changes.
 * ToString turns the three values into a display label whose wording depends on the processor
 * type.
 */
using JSON.GTA.Ali.Entity;
using System;
using System.ComponentModel;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    class ArgumentMarketingModule
    {
        /// <summary>
        /// Kept out of serialization, so subscribers are not saved along with the argument; the
        /// event accessors below add and remove handlers on this field directly.
        /// </summary>
        [NonSerialized]
        PropertyChangedEventHandler _propertyChanged;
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
        /// Raises the event only when a handler is subscribed, passing this object as sender and
        /// the given property name.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        DetailType _detailType;

        public DetailType DetailType
        {
            get { return _detailType; }
            set
            {
                // Assigning an equal value raises nothing, so listeners hear only real changes;
                // the other two properties follow the same pattern.
                if (_detailType != value)
                {
                    _detailType = value;
                    OnPropertyChanged("DetailType");
                }
            }
        }

        MarketingModule _marketingModule;
        public MarketingModule MarketingModule
        {
            get { return _marketingModule; }
            set
            {
                if (_marketingModule != value)
                {
                    _marketingModule = value;
                    OnPropertyChanged("MarketingModule");
                }
            }
        }

        ProcessorType _processorType;

        public ProcessorType ProcessorType
        {
            get { return _processorType; }
            set
            {
                if (_processorType != value)
                {
                    _processorType = value;
                    OnPropertyChanged("ProcessorType");
                }
            }
        }

        /// <summary>
        /// Add and AddLast share one format and Specify and SpecifyLast another: detail type name,
        /// processor type name, a fixed literal, then ModuleNmae. Any other processor type drops
        /// the detail type and the literal.
        /// </summary>
        public override string ToString()
        {
            switch (ProcessorType)
            {
                case ProcessorType.Add:
                case ProcessorType.AddLast:
                    return DisplayHelper.GetDisplayName(DetailType) + DisplayHelper.GetDisplayName(ProcessorType) + "添加 " + MarketingModule.ModuleNmae;
                case ProcessorType.Specify:
                case ProcessorType.SpecifyLast:
                    return DisplayHelper.GetDisplayName(DetailType) + DisplayHelper.GetDisplayName(ProcessorType) + "指定 " + MarketingModule.ModuleNmae;
                default:
                    return DisplayHelper.GetDisplayName(ProcessorType)+ MarketingModule.ModuleNmae;
            }
          
        }
    }
}
