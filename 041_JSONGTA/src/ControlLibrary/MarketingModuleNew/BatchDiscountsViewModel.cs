/*
 * View model for the batch discount dialog. It holds a single integer discount that starts at 0
 * and raises PropertyChanged only when the value actually changes, so the bound text box and the
 * dialog's Discount property stay in step.
 */
namespace JSON.GTA.ControlLibrary.MarketingModuleNew
{
    using System.ComponentModel;

    public class BatchDiscountsViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Subscribers are kept in a field excluded from serialization; the explicit event
        /// accessors only add to and remove from it.
        /// </summary>
        [System.NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        private int _discount;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this._propertyChanged += value;
            }
            remove
            {
                this._propertyChanged -= value;
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public int Discount
        {
            get
            {
                return this._discount;
            }
            set
            {
                if (this._discount != value)
                {
                    this._discount = value;
                    this.OnPropertyChanged("Discount");
                }
            }
        }

    }
}
