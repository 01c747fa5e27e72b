/*
 * Represents a selectable unit with a numeric rate and a unit name that belongs to one category
 * attribute. Toggling IsSelected raises PropertyChanged, which the override forwards to the owning
 * attribute as an Update value-change event carrying the attribute's current Value, and then
 * raises IsSelectedChanged.
 */
using System;
using System.ComponentModel;
using JSON.GTA.ComponentModel;
using JSON.GTA.Verification;

namespace JSON.GTA.Ali.Entity
{
    public class AliPropertyUnit : VerifyObject<AliPropertyUnit>,ISelectable
    {
        bool isSelected;

        public AliPropertyUnit(AliCategoryAttribute attribute,double rate, string unitNme)
        {
            this.Rate = rate;
            this.UnitName = unitNme;
            this.CategoryAttribute = attribute;
        }
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                // Setting the same value again does nothing, so neither the attribute nor
                // IsSelectedChanged listeners are notified.
                if (isSelected != value)
                {
                    isSelected = value;
                    OnPropertyChanged("IsSelected");
                    OnIsSelectedChanged();
                }
            }
        }

        public event EventHandler IsSelectedChanged;
        protected void OnIsSelectedChanged()
        {
            if (IsSelectedChanged != null)
            {
                IsSelectedChanged(this, EventArgs.Empty);
            }
        }

        public double Rate { get; set; }


        public string UnitName { get; set; }


        /// <summary>
        /// Every notification routed here also reaches CategoryAttribute, which is passed as the
        /// sender, so it must be set before any property change is raised.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            this.CategoryAttribute.RaiseValueChanged(this.CategoryAttribute, new ProductAttributeValueChangedEventArgs(this.CategoryAttribute, this.CategoryAttribute.Value, ValueSetMode.Update, null));
        }

        public AliCategoryAttribute CategoryAttribute { get; set; }
    }
}
