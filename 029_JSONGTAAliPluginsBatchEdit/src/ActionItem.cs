/*
 * Captures one batch-edit step: the constructor copies the model's selected processor index and
 * that processor's argument, display text and title. Process later applies the step to a product
 * through the model using the stored index and argument. IsEditing notifies bound views when it
 * changes.
 */
using JSON.GTA.Ali.Plugins.BatchEdit.Model;
using JSON.GTA.Ali.Entity;
using System.ComponentModel;

namespace JSON.GTA.Ali.Plugins.BatchEdit
{
    public class ActionItem : INotifyPropertyChanged
    {
        #region 实现INotifyPropertyChanged接口

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, so nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        public ActionItem(IModel model)
        {
            if (model == null)
            {
                // Thrown before any property is assigned.
                throw new System.ArgumentNullException("model");
            }

            this.Model = model;
            this.SelectedProcessorIndex = model.SelectedProcessorIndex;
            
            var processor = model.GetSelectedProcessor();
            
            this.Argument = processor.GetArgument();
            this.DisplayArgumnet = processor.GetDisplayArgumnet();
            this.ProcessorTitle = processor.Title;
        }

        public string ProcessorTitle { get; private set; }

        public IModel Model { get; private set; }

        public int SelectedProcessorIndex { get; private set; }

        public object Argument { get; private set; }

        public string DisplayArgumnet { get; private set; }

        public void Process(AliProduct product)
        {
            // The dynamic cast makes Model.Process resolve its overload at run time from
            // Argument's actual type. A product reassigned by the model changes only this local
            // parameter.
            this.Model.Process(ref product, this.SelectedProcessorIndex, (dynamic)this.Argument);
        }

        private bool _isEditing;

        #region IsEditing Property

        public bool IsEditing
        {
            get { return _isEditing; }

            set
            {
                // Assigning the current value raises no PropertyChanged event.
                if (_isEditing != value)
                {
                    _isEditing = value;
                    OnPropertyChanged("IsEditing");
                }
            }
        }
        #endregion
    }
}
