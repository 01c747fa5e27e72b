/*
 * Wraps one plugin's download record and turns its state into three bindable flags: whether it is
 * loading, whether it can be used, and which message kind to show. The constructor assigns through
 * the private DownloadInfo setter, which subscribes to the record's PropertyChanged and announces
 * the three derived properties. After that, any change on the record raises change notices for all
 * three flags, so bound views re-read them.
 */
using JSON.GTA.Plugins;
using System.ComponentModel;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ebay.ViewModel
{
    public class PluginInfo : INotifyPropertyChanged
    {
         #region INotifyPropertyChanged 成员

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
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
        PluginDownloadInfo _downloadInfo;
        public PluginInfo(JSON.GTA.Plugins.PluginDownloadInfo downloadInfo)
        {
            DownloadInfo = downloadInfo;
        }
        /// <summary>
        /// True only when a record exists and its state is none of Free, Success or Fail, so a null
        /// record counts as not loading.
        /// </summary>
        public bool IsLoading
        {
            get
            {
                if (_downloadInfo != null)
                {
                    if (_downloadInfo.State != JSON.GTA.Plugins.PluginState.Free && _downloadInfo.State != JSON.GTA.Plugins.PluginState.Success && _downloadInfo.State != JSON.GTA.Plugins.PluginState.Fail)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// False only when a record exists, its state is neither Free nor Fail, and ContinueUse is
        /// false; for example, Success with ContinueUse false gives false, while a null record
        /// gives true.
        /// </summary>
        public bool IsUseable
        {
            get
            {
                if (_downloadInfo != null) 
                {
                    if (_downloadInfo.State != JSON.GTA.Plugins.PluginState.Free && _downloadInfo.State != JSON.GTA.Plugins.PluginState.Fail && !_downloadInfo.ContinueUse)
                    {
                        return false;
                    }
                }
                return true;
            }
        }
        /// <summary>
        /// Error only for a Fail state; a null record or any other state gives Success.
        /// </summary>
        public JSON.GTA.ControlLibrary.MessageKind MessageKind
        {
            get
            {
                if (DownloadInfo != null)
                {
                    if (DownloadInfo.State == PluginState.Fail)
                    {
                        return MessageKind.Error;
                    }
                }
                return MessageKind.Success;
            }
        }
        public JSON.GTA.Plugins.PluginDownloadInfo DownloadInfo
        {
            get
            {
                return _downloadInfo;
            }
            // Assigning the same record again does nothing. Otherwise the handler is detached from
            // the old record first, so that record's later changes no longer reach this object.
            private set
            {
                if (_downloadInfo != value)
                {
                    if (_downloadInfo != null)
                    {
                        _downloadInfo.PropertyChanged -= DownloadInfo_PropertyChanged;
                    }
                    _downloadInfo = value;
                    OnPropertyChanged("IsLoading");
                    OnPropertyChanged("IsUseable");
                    OnPropertyChanged("MessageKind");
                    if (_downloadInfo != null)
                    {
                        _downloadInfo.PropertyChanged += DownloadInfo_PropertyChanged;
                    }
                }
            }
        }
        /// <summary>
        /// Ignores which property changed on the record and announces all three derived flags.
        /// </summary>
        void DownloadInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("IsLoading");
            OnPropertyChanged("IsUseable");
            OnPropertyChanged("MessageKind");
        }
    }
}
