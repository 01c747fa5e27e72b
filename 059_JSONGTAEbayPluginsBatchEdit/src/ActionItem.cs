/*
 * Turns the current choice in a batch-edit model into a queued step. The constructor reads the
 * model's SelectedProcessorIndex, then asks GetSelectedProcessor for its argument, display text
 * and title, and stores all of them. Process later passes the product to the model together with
 * the stored index and argument, so the model's own selection at run time is not used. IsEditing
 * exists for data binding.
 */
using System.ComponentModel;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Ebay.Plugins.BatchEdit.Model;

namespace JSON.GTA.Ebay.Plugins.BatchEdit
{
    /// <summary>
    /// One queued batch-edit step: the model, the processor chosen in it and that processor's argument.
    /// </summary>
    public class ActionItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// A null model throws ArgumentNullException. GetSelectedProcessor is called once, so the
        /// argument, display text and title all come from the same processor object.
        /// </summary>
        public ActionItem(IModel model)
        {
            if (model == null)
                throw new System.ArgumentNullException("model");
            this.Model = model;
            this.SelectedProcessorIndex = model.SelectedProcessorIndex;
            var processor = model.GetSelectedProcessor();
            this.Argument = processor.GetArgument();
            this.DisplayArgumnet = processor.GetDisplayArgumnet();
            this.ProcessorTitle = processor.Title;
            // Site and category edits (0, 1) run before all others.
            this.Orderby = 2;
        }

        public string ProcessorTitle { get; private set; }

        public IModel Model { get; private set; }

        public int SelectedProcessorIndex { get; private set; }

        public object Argument { get; private set; }

        public string DisplayArgumnet { get; private set; }

        public int Orderby { get; set; }

        /// <summary>
        /// The product goes by ref so that the model may replace the instance. EbayBatchEdit.Apply
        /// passes products[i], so a replacement lands in the caller's array before it is saved.
        /// </summary>
        public void Process(ref EbayItemBusinessProduct product)
        {
            this.Model.Process(ref product, this.SelectedProcessorIndex, this.Argument);
        }

        private bool _isEditing;

        public bool IsEditing
        {
            get { return _isEditing; }
            set
            {
                // PropertyChanged is raised only on a real change, so setting the same value again
                // does not notify bindings.
                if (_isEditing != value)
                {
                    _isEditing = value;
                    OnPropertyChanged("IsEditing");
                }
            }
        }
    }
}
