/*
 * Wraps one plugin's download info and turns its State and ContinueUse values into three read-only
 * flags that a view can bind to: IsLoading, IsUseable and MessageKind. The constructor stores the
 * download info through the private DownloadInfo setter, which subscribes to that object's
 * PropertyChanged event. Any change reported by the wrapped object re-raises notifications for all
 * three flags. The flags keep no state of their own and are recomputed from DownloadInfo on every
 * read.
 */
using JSON.GTA.Plugins;
using JSON.GTA.ControlLibrary;
using System.ComponentModel;
namespace JSON.GTA.Ali.ViewModels
{
    /// <summary>
    /// 插件信息
    /// </summary>
    public class PluginInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// 属性值改变通知事件。
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// 属性值改变事件
        /// </summary>
        /// <param name="propertyName">属性名</param>
        protected void OnPropertyChanged(string propertyName)
        {
            // Raising an event with no subscribers would throw NullReferenceException, so it is
            // raised only when a handler is attached.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// 插件信息
        /// </summary>
        /// <param name="downloadInfo">下载信息</param>
        public PluginInfo(PluginDownloadInfo downloadInfo)
        {
            // Assigning through the setter rather than the field is what hooks the change handler;
            // a null argument leaves the flags at not loading, usable and Info.
            DownloadInfo = downloadInfo;
        }
        
        /// <summary>
        /// 一个属性，指示插件是否是在加载中。
        /// </summary>
        public bool IsLoading
        {
            get
            {
                if(DownloadInfo != null )
                {
                    // Every state other than None, Loaded and Failure counts as loading, so a
                    // state between start and finish yields true.
                    if(DownloadInfo.State  ==  PluginState.None  ||
                        DownloadInfo.State == PluginState.Loaded || 
                        DownloadInfo.State == PluginState.Failure)
                    {
                        return false;
                    }                   
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// 当前插件是否可用
        /// </summary>
        public bool IsUseable
        {
            get
            {
                // The plugin is unusable only when info exists, the state is neither None nor
                // Failure, and ContinueUse is false; for example Loaded with ContinueUse false
                // gives false, while Failure gives true whatever ContinueUse is.
                if ((null != DownloadInfo)
                    && (DownloadInfo.State != PluginState.None)
                    && (DownloadInfo.State != PluginState.Failure)
                    && (!DownloadInfo.ContinueUse))
                {
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// 错误消息类型
        /// </summary>
        public MessageKind MessageKind
        {
            get
            {
                // Only Failure maps to Error; null info or any other state gives Info.
                if (this.DownloadInfo != null && this.DownloadInfo.State == PluginState.Failure)
                {
                    return MessageKind.Error;
                }
                return MessageKind.Info;
            }
        }
        /// <summary>
        /// 插件下载信息
        /// </summary>
        public PluginDownloadInfo DownloadInfo
        {
            get { return _downloadInfo; }
            private set 
            {
                if (_downloadInfo != value)
                {
                    // The handler is removed from the old object first, so the old object no
                    // longer raises notifications on this wrapper.
                    if (_downloadInfo != null)
                    {
                        _downloadInfo.PropertyChanged -= new PropertyChangedEventHandler(DownloadInfo_PropertyChanged);
                    }
                    _downloadInfo = value;
                    OnPropertyChanged("IsLoading");
                    OnPropertyChanged("IsUseable");
                    OnPropertyChanged("MessageKind");
                    if (_downloadInfo != null)
                    {
                        _downloadInfo.PropertyChanged += new PropertyChangedEventHandler(DownloadInfo_PropertyChanged);
                    }
                }
            }
        }
        /// <summary>
        /// The name of the changed property is ignored and all three flags are announced, because
        /// each of them depends on State or ContinueUse.
        /// </summary>
        private void DownloadInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("IsLoading");
            OnPropertyChanged("IsUseable");
            OnPropertyChanged("MessageKind");
        }

        private PluginDownloadInfo _downloadInfo;

  
    }
}
