/*
 * Holds one shared set of five PluginInfo slots for the translate, gather, batch edit, import and
 * product packet plugins. The private constructor leaves Instance as the only way to get the
 * object; it is created on first access and reused after that. Each setter raises PropertyChanged
 * under its own slot name only when a different reference is stored. Changes inside a stored
 * PluginInfo are not forwarded here, so bindings to its flags depend on PluginInfo's own
 * notifications.
 */
using JSON.GTA.Plugins;
using System.ComponentModel;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ebay.ViewModel
{
    public class PluginObject : INotifyPropertyChanged
    {
        /// <summary>
        /// Private, so other code goes through Instance.
        /// </summary>
        PluginObject() { }

        private static PluginObject _instance;
        public static PluginObject Instance
        {
            get
            {
                // Created on the first read; every later read returns the same object.
                if (_instance == null)
                {
                    _instance = new PluginObject();
                }
                return _instance;
            }
        }


        #region INotifyPropertyChanged 成员

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the given name; does nothing while no handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        PluginInfo _translatePlugin;
        public PluginInfo TranslatePlugin
        {
            get { return _translatePlugin; }
            // Storing the same reference again raises no notice, and the same holds for each slot
            // below.
            set
            {
                if (_translatePlugin != value)
                {
                    _translatePlugin = value;
                    OnPropertyChanged("TranslatePlugin");
                }
            }
        }
        PluginInfo _gatherPlugin;
        public PluginInfo GatherPlugin
        {
            get { return _gatherPlugin; }
            set
            {
                if (_gatherPlugin != value)
                {
                    _gatherPlugin = value;
                    OnPropertyChanged("GatherPlugin");
                }
            }
        }
        PluginInfo _batchEditPlugin;
        public PluginInfo BatchEditPlugin
        {
            get { return _batchEditPlugin; }
            set
            {
                if (_batchEditPlugin != value)
                {
                    _batchEditPlugin = value;
                    OnPropertyChanged("BatchEditPlugin");
                }
            }
        }

        PluginInfo _importPlugin;
        public PluginInfo ImportPlugin
        {
            get { return _importPlugin; }
            set
            {
                if (_importPlugin != value)
                {
                    _importPlugin = value;
                    OnPropertyChanged("ImportPlugin");
                }
            }
        }

        PluginInfo _productPacketPlugin;
        public PluginInfo ProductPacketPlugin
        {
            get { return _productPacketPlugin; }
            set
            {
                if (_productPacketPlugin != value)
                {
                    _productPacketPlugin = value;
                    OnPropertyChanged("ProductPacketPlugin");
                }
            }
        }

    }
}
