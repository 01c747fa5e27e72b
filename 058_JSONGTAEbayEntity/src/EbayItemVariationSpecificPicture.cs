/*
 * Groups the picture sets tied to one variation specific name, such as all pictures for each value
 * of one attribute. Both the name and the picture-set array raise PropertyChanged only when they
 * change.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA.Ebay.Entity
{
    /// <summary>
    /// 图像映射到变体的一个或多个特定值的图片组。
    /// </summary>
    public class EbayItemVariationSpecificPicture : INotifyPropertyChanged
    {

        /// <summary>
        /// This is a plain auto-property, so changing it raises no notification.
        /// </summary>
        public int SeqID { get; set; }

        private string _variationSpecificName;
        public string VariationSpecificName
        {
            get { return _variationSpecificName; }
            set {
                if (_variationSpecificName != value)
                {
                    _variationSpecificName = value;
                    OnPropertyChanged("VariationSpecificName");
                }
            }
        }


        private EbayVariationSpecificPictureSet[] _variationSpecificPictureSet;
        public EbayVariationSpecificPictureSet[] VariationSpecificPictureSet
        {
            get { return _variationSpecificPictureSet; }
            set {
                // The array is compared by reference. Replacing it with a new array notifies, but
                // editing elements in place does not.
                if (_variationSpecificPictureSet != value)
                {
                    _variationSpecificPictureSet = value;
                    OnPropertyChanged("VariationSpecificPictureSet");
                }
            }
        }


        #region INotifyPropertyChanged 成员

        [field: NonSerializedAttribute()]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        #endregion
    }
}
