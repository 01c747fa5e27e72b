/*
 * Represents one recommended value tied to the name recommendation that owns it. Only the
 * selection flag raises PropertyChanged; the other properties change silently.
 */
using System.ComponentModel;
using System.Xml.Serialization;
namespace JSON.GTA.Ebay.Entity
{
    public class EbayValueRecommendationType : INotifyPropertyChanged
    {
        /// <summary>
        /// Kept private so outside code must supply the owning name recommendation through the
        /// public constructor.
        /// </summary>
        private EbayValueRecommendationType()
        {
        }
        public EbayValueRecommendationType(EbayNameRecommendationType recommendation)
        {
            NameRecommendation = recommendation;
        }
        /// <summary>
        /// The owner is fixed at construction and left out of XML, so the serializer does not
        /// follow the link back into the owner's value list.
        /// </summary>
        [XmlIgnore]
        public EbayNameRecommendationType NameRecommendation
        {
            get;
            private set;
        }
        public bool IsCustom { get; set; }

        public EbayRecommendationValidationRulesType ValidationRules { get; set; }

        public string Value { get; set; }

        [XmlIgnore]
        public string textStr { private get; set; }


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
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
