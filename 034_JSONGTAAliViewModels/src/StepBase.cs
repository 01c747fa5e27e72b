/*
 * Base class for steps linked into a chain. Assigning NextStep also sets that step's LastStep back
 * to this one, so the chain can be walked in both directions. Each subclass supplies its own
 * Activity.
 */
using System.ComponentModel;

namespace JSON.GTA.Ali.ViewModels
{
    public abstract class StepBase : INotifyPropertyChanged
    {
        /// <summary>
        /// 属性值已更改事件。
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            var p = PropertyChanged;

            if (p != null) p(this, new PropertyChangedEventArgs(propertyName));
        }

        private StepBase _nextStep;

        public StepBase(string title)
        {
            Title = title;
        }

        public string Title { get; private set; }

        /// <summary>
        /// This is set only by the preceding step's NextStep setter, so a first step keeps null.
        /// </summary>
        public StepBase LastStep { get; private set; }

        public StepBase NextStep
        {
            set
            {
                _nextStep = value;
                if(value!=null)//设置下一步的上一步，等于设置当前步骤
                    value.LastStep = this;
            }
            get { return _nextStep; }
        }

        public abstract void Activity();
    }
}
