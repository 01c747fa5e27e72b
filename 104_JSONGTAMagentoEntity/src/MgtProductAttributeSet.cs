/*
 * Holds an attribute set's numeric id and name for data binding and XML. Each setter raises
 * PropertyChanged only when the value actually changes.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace JSON.GTA.Magento.Entity
{
    [Serializable]
    public class MgtProductAttributeSet : INotifyPropertyChanged
    {
        private int _attrSetid;
        private string _name;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// XmlAttribute writes both values as attributes of the element instead of as child
        /// elements.
        /// </summary>
        [XmlAttribute]
        public int AttrSetId
        {
            get { return _attrSetid; }
            set { if (_attrSetid != value) { _attrSetid = value; OnPropertyChanged("AttrSetId"); } }
        }

        [XmlAttribute]
        public string Name
        {
            get { return _name; }
            set { if (_name != value) { _name = value; OnPropertyChanged("Name"); } }
        }
    }
}
