/*
 * Captures one batch edit step: at construction it copies the model's selected processor, its
 * index, argument, display text and title, so later changes to the model's editor don't alter the
 * item. Process applies that step to a product by calling the model's Process through dynamic
 * dispatch. For IncreaseAddTextProcessor on the two SKU models, the argument is multiplied by how
 * many times this instance has processed a product.
 */
using System;
using System.ComponentModel;

using JSON.GTA.BatchEditBase;
using JSON.GTA.Wish.BatchEdit.Model;
using JSON.GTA.Wish.Entity;
namespace JSON.GTA.Wish.BatchEdit
{
    public class ActionItem : INotifyPropertyChanged
    {
        private bool _isEditing;
        /// <summary>
        /// Incremented only in the SKU increase branch of Process and never reset here, so it
        /// counts calls over the item's lifetime.
        /// </summary>
        public int count = 0;

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 获取操作器类型的名称。
        /// </summary>
        public string ProcessorTitle { get; private set; }

        public IModel Model { get; private set; }

        public int SelectedProcessorIndex { get; private set; }

        /// <summary>
        /// Execution sorts items by this value; since OrderBy is stable, items left at 9999 keep
        /// their list order.
        /// </summary>
        private int _orderby = 9999;
        public int Orderby
        {
            get { return _orderby; }
            // Unlike IsEditing, this setter raises no change notification.
            set
            {
                if (_orderby != value)
                {
                    _orderby = value;

                }
            }
        }

        /// <summary>
        /// 获取操作器的参数表示形式。
        /// </summary>
        public object Argument { get; private set; }

        /// <summary>
        /// 获取操作器的参数最终显示形式。
        /// </summary>
        public string DisplayArgumnet { get; private set; }

        public bool IsEditing
        {
            get { return _isEditing; }
            set
            {
                if (_isEditing != value)
                {
                    _isEditing = value;
                    OnPropertyChanged("IsEditing");
                }
            }
        }

        public IProcessor Processor { get; private set; }

        /// <summary>
        /// The argument is read now, so TryCreateActionItem can reset the processor's argument
        /// afterwards without changing this item.
        /// </summary>
        public ActionItem(IModel model)
        {
            if (model == null)
                throw new ArgumentNullException("model");

            this.Model = model;
            this.SelectedProcessorIndex = model.SelectedProcessorIndex;
            this.Processor = model.GetSelectedProcessor();
            this.Argument = this.Processor.GetArgument();
            this.DisplayArgumnet = this.Processor.GetDisplayArgumnet();
            this.ProcessorTitle = this.Processor.Title;
        }



        public void Process(WishProduct product)
        {
            if (this.Model is MainSkuModel || this.Model is VariantsSkuModel)
            {
                // Argument must hold a numeric string here, because long.Parse is bound at run
                // time to that string.
                if (this.Processor is IncreaseAddTextProcessor)
                {
                    count += 1;
                    long pa = long.Parse(Argument as dynamic);
                    // A zero step is raised to 1, so the first product gets 1, the second 2, and
                    // so on.
                    if (pa == 0)
                    {
                        pa = 1;
                        Argument = pa + "";
                    }
                    // Example with Argument "5": call 1 passes "5", call 2 passes "10", call 3
                    // passes "15"; after each scaled call Argument is set back to the base value.
                    if (count > 1)
                    {
                        long j = long.Parse(Argument as dynamic);
                        j = j * count;
                        Argument = j + "";
                        (this.Model as dynamic).Process(ref product, SelectedProcessorIndex, Argument);
                        Argument = pa + "";
                    }
                    else
                        (this.Model as dynamic).Process(ref product, SelectedProcessorIndex, Argument);
                }
                else
                    (this.Model as dynamic).Process(ref product, SelectedProcessorIndex, Argument);
            }
            else
                (this.Model as dynamic).Process(ref product, SelectedProcessorIndex, Argument);

        }
    }
}
