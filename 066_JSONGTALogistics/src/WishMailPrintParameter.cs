/*
 * Holds the label language and label format for Wish mail printing, each raising PropertyChanged
 * only when changed. Neither is initialised, so both start at their enum's default value.
 */
namespace JSON.GTA.Logistics
{
    public class WishMailPrintParameter : PrintParameterBase
    {
        WishPrintLanguage _language;
        /// <summary>
        /// 面单显示语言
        /// </summary>
        public WishPrintLanguage Language
        {
            get { return this._language; }
            set
            {
                // Assigning the current language again raises nothing.
                if (this._language != value)
                {
                    this._language = value;
                    OnPropertyChanged("Language");
                }
            }
        }

        WishPrintType _printType;
        /// <summary>
        /// 面单格式
        /// </summary>
        public WishPrintType PrintType
        {
            get { return _printType; }
            set
            {
                if (_printType != value)
                {
                    _printType = value;
                    OnPropertyChanged("PrintType");
                }
            }
        }

    }
}
