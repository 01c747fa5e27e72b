/*
 * Holds one recommended attribute name with its validation rules, recommended values and selection
 * state, and raises PropertyChanged whenever a setter stores a different value. Copy builds a new
 * instance by reading each public property through reflection and writing it to the same-named
 * property of the new object. The caller gets a separate holder that still points at the same
 * rules object, value array and SelectAttr value.
 */
using System;
using System.ComponentModel;
namespace JSON.GTA.Ebay.Entity
{
    public class EbayNameRecommendationType : INotifyPropertyChanged
    {
        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                // String inequality compares contents, so assigning an equal string raises no
                // notification.
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }
         
        private EbayRecommendationValidationRulesType _validationRules;
        public EbayRecommendationValidationRulesType ValidationRules
        {
            get { return _validationRules; }
            set
            {
                // Casting both sides to object forces a reference comparison, bypassing any ==
                // overload the rules type may declare.
                if ((object)_validationRules != (object)value)
                {
                    _validationRules = value;
                    OnPropertyChanged("ValidationRules");
                }
            }
        }
         
        private EbayValueRecommendationType[] _valueRecommendation;
        public EbayValueRecommendationType[] ValueRecommendation
        {
            get { return _valueRecommendation; }
            set
            {
                // Arrays compare by reference, so a new array with identical contents still counts
                // as a change and raises the event.
                if (_valueRecommendation != value)
                {
                    _valueRecommendation = value;
                    OnPropertyChanged("ValueRecommendation");
                }
            }
        }

        private bool _isSelect;
        public bool IsSelect
        {
            get { return _isSelect; }
            set
            {
                if (_isSelect != value)
                {
                    _isSelect = value;
                    OnPropertyChanged("IsSelect");
                }
            }
        }

        private SelectAttr _attributeShowTypeValue;

        public SelectAttr AttributeShowTypeValue
        {
            get { return _attributeShowTypeValue; }
            set
            {
                if (_attributeShowTypeValue != value)
                {
                    _attributeShowTypeValue = value;
                    OnPropertyChanged("AttributeShowTypeValue");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Checking for null first avoids a NullReferenceException when nobody has subscribed.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public EbayNameRecommendationType Copy()
        {
            EbayNameRecommendationType nameRecommendation = new EbayNameRecommendationType();
            Type type = this.GetType();
            Type type2 = nameRecommendation.GetType();
            // When this is exactly this class, every lookup finds a twin of the same type and all
            // five properties are copied. Properties a subclass adds are skipped because the new
            // object is always the base class. Event subscribers are never carried over, since
            // events are not properties.
            foreach (System.Reflection.PropertyInfo property1 in type.GetProperties())
            {
                System.Reflection.PropertyInfo property2 = type2.GetProperty(property1.Name);
                if (property2 != null && property2.PropertyType == property1.PropertyType)
                {
                    // Reference-typed values are assigned, not cloned. The copy therefore shares
                    // the rules object, the ValueRecommendation array and the value objects inside
                    // it, whose NameRecommendation still names the original.
                    property2.SetValue(nameRecommendation, property1.GetValue(this, null), null);
                }
            }
            return nameRecommendation;
        }

    }
}
