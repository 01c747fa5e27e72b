/*
 * Keeps one shared set of four PluginInfo wrappers, created on the first read of Instance. The
 * constructor looks up each plugin's download info with BasePluginImport.GetDownloaderInfo, using
 * a fixed identifier string, and wraps the result. Views can then bind to paths such as
 * Instance.GatherPlugin.IsLoading. Each plugin property raises PropertyChanged under its own name
 * only when it is given a different reference; state changes inside a wrapper are reported by that
 * wrapper, not by this object.
 */
using JSON.GTA.Plugins;
using System.ComponentModel;
namespace JSON.GTA.Ali.ViewModels
{
    /// <summary>
    /// 查询菜单绑定基础数据模型
    /// </summary>
    public class PluginObject : INotifyPropertyChanged
    {
        /// <summary>
        /// 构造必须配置的插件
        /// </summary>
        private PluginObject()
        {
            // These lookups run once, when Instance is first read; the setters raise
            // PropertyChanged here, but no handler can be attached yet because the object has not
            // been returned.
            this.GatherPlugin = new PluginInfo(BasePluginImport.GetDownloaderInfo("AADEE7B4-A36A-4ada-A7A2-DD0549AF20CF"));
            this.ImportPlugin = new PluginInfo(BasePluginImport.GetDownloaderInfo("F7446E1A-9E87-4407-9D01-E0D80339AA28"));
            this.ProductPacketPlugin = new PluginInfo(BasePluginImport.GetDownloaderInfo("F7446E1A-9E87-4407-9D01-E0D80339AA28"));
            this.TranslatePlugin = new PluginInfo(BasePluginImport.GetDownloaderInfo("BED7F4EA-1A96-11d2-8F08-00A0C9A6186D"));//翻译插件          
        }
        /// <summary>
        /// 单件模式自已
        /// </summary>
        private static PluginObject _instance;
        /// <summary>
        /// 获取当前实例
        /// </summary>
        public static PluginObject Instance
        {
            get
            {
                // The first read builds the object, and every later read returns that same object.
                if (_instance == null)
                {
                    _instance = new PluginObject();
                }
                return _instance;
            }
        }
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
            // The null guard keeps an event with no subscribers from throwing.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// 翻译插件
        /// </summary>
        public PluginInfo TranslatePlugin
        {
            get { return _translatePlugin; }
            set
            {
                // The comparison is by reference, so assigning the wrapper already held raises no
                // notification.
                if (_translatePlugin != value)
                {
                   
                    _translatePlugin = value;
                    // The string must match the property name exactly, or bound views will not
                    // refresh.
                    OnPropertyChanged("TranslatePlugin");
                }
            }
        }
        
        /// <summary>
        /// 取得插件
        /// </summary>
        public PluginInfo GatherPlugin
        {
            get { return _gatherPlugin; }
            set
            {
                // A new wrapper replaces the old one, and only this property's name is announced.
                if (_gatherPlugin != value)
                {                   
                    _gatherPlugin = value;
                    OnPropertyChanged("GatherPlugin");
                }
            }
        }
        /// <summary>
        /// 客户端导入插件
        /// </summary> 
        public PluginInfo ImportPlugin
        {
            get { return _importPlugin; }
            set
            {
                // The handling is the same as for the other plugin properties: an unchanged
                // reference is ignored.
                if (_importPlugin != value)
                {
                   
                    _importPlugin = value;
                    OnPropertyChanged("ImportPlugin");
                }
            }
        }
        /// <summary>
        /// 分包插件
        /// </summary>
        public PluginInfo ProductPacketPlugin
        {
            get { return _productPacketPlugin; }
            set
            {
                // Replacing this wrapper notifies only ProductPacketPlugin; the other three
                // properties are untouched.
                if (_productPacketPlugin != value)
                {
                    _productPacketPlugin = value;
                    OnPropertyChanged("ProductPacketPlugin");
                }
            }
        }
        /// <summary>
        /// 翻译插件
        /// </summary>
        private PluginInfo _translatePlugin ;
        /// <summary>
        /// 取得插件
        /// </summary>
        private PluginInfo _gatherPlugin ;
        /// <summary>
        /// 客户端Excel导入文件插件
        /// </summary>
        private PluginInfo _importPlugin ;
        /// <summary>
        /// 分包插件
        /// </summary>
        private PluginInfo _productPacketPlugin ;


    }
}
