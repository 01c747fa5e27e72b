/*
 * Holds the name, values and error text exchanged with the product attribute classes; each setter
 * calls OnPropertyChanged only when the new value differs from the stored one.
 */
using JSON.GTA.Entity;
using System;

namespace JSON.GTA.Wish.Entity
{
    public class WishAttribute: NotifyPropertyBase
    {
        private string _attributeName;

        public string AttributeName
        {
            get { return _attributeName; }
            set
            {
                if (_attributeName != value)
                {
                    _attributeName = value;
                    this.OnPropertyChanged(nameof(AttributeName));
                }
            }
        }


       private String[] _attributeValues;
        public String[] AttributeValues
        {
            get { return _attributeValues; }
            set
            {
                // Compared by reference, so editing elements of the current array in place
                // notifies nothing; only assigning another array does.
                if (_attributeValues != value)
                {
                    _attributeValues = value;
                    this.OnPropertyChanged(nameof(AttributeValues));
                }
            }
        }

        private string _error;

        public String Error
        {
            get { return _error; }
            set {
                // The attribute classes set Error to null when there is no error, so null rather
                // than an empty string marks a valid attribute.
                if(_error != value)
                {
                    _error = value;
                    this.OnPropertyChanged(nameof(Error));
                }
            }
        }
    }
}
