/*
 * Pairs one order-side country text with a chosen target Country. Changing Target notifies
 * bindings, and validation reports a message until a target is picked.
 */
using System.ComponentModel;

namespace JSON.GTA.Logistics.Zalroria
{
    /// <summary>
    /// 一个Zalroria国家映射：订单的国家(Source)对应Zalroria的国家(Target)
    /// </summary>
    public class ZalroriaCountryMapping : INotifyPropertyChanged, IDataErrorInfo
    {
        private Country _target;

        public ZalroriaCountryMapping(string source)
        {
            Source = source;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Source { get; private set; }

        public Country Target
        {
            get { return _target; }
            set
            {
                // The comparison is by reference: assigning the same instance raises nothing,
                // while an equal but distinct instance still notifies.
                if (!ReferenceEquals(_target, value))
                {
                    _target = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Target"));
                }
            }
        }

        public string Error
        {
            get { return this["Target"]; }
        }

        /// <summary>
        /// Only the Target column is validated; any other column name gets an empty string.
        /// </summary>
        public string this[string columnName]
        {
            get { return columnName == "Target" && Target == null ? "请选择对应的国家" : string.Empty; }
        }
    }
}
