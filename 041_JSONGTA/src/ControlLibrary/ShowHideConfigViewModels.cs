/*
 * Holds the item collection that ShowHideConfig binds its list to, plus a read-only IsShow flag
 * fixed at construction. It raises PropertyChanged for Datas only when a different collection
 * instance is assigned.
 */
using System.ComponentModel;

namespace JSON.GTA.ControlLibrary
{
    internal class ShowHideConfigViewModels<T> : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged((object)this, new PropertyChangedEventArgs(propertyName));
        }

        private System.Collections.ObjectModel.ObservableCollection<T> _datas;

        public ShowHideConfigViewModels(System.Collections.ObjectModel.ObservableCollection<T> datas, bool isShow)
        {
            this.Datas = datas;
            IsShow = isShow;
        }

        public System.Collections.ObjectModel.ObservableCollection<T> Datas
        {
            get { return _datas; }
            // Reference comparison: assigning the same instance raises nothing, and changes inside
            // the collection are reported by the ObservableCollection itself.
            set { if (_datas != value) { _datas = value; OnPropertyChanged("Datas"); } }
        }
        public bool IsShow { get; private set; }
    }
}
