/*
 * Wires up the main window. The view model receives the navigation frame, and a tray icon is
 * created with an exit menu item and a double-click handler. The window then subscribes to task,
 * shop-authorization and login-required events. Last, it queues the pending work for idle time and
 * opens the notification connection.
 */
using JSON.GTA.Entity;
using JSON.GTA.Tasks;
using Microsoft.Practices.Prism.Modularity;

// ReSharper disable once CheckNamespace
namespace JSON.GTA.View
{
    /// <summary>
    /// MainWindow 的构造：视图模型（导航到 mainFrame）、托盘图标、MainWindow.xaml.cs 中的事件处理、通知通道
    /// </summary>
    public partial class MainWindow
    {
        public MainWindow()
        {
            InitializeComponent();
            // One instance serves as both the DataContext and _viewModel, so bindings and
            // code-behind share the same state.
            this.DataContext = this._viewModel = new JSON.GTA.View.ViewModels.MainWindowViewModel(this.mainFrame);

            // The icon is the generic system application icon with the window title as its
            // tooltip, and it becomes visible at once.
            _notifyIcon = new System.Windows.Forms.NotifyIcon
            {
                Icon = System.Drawing.SystemIcons.Application,
                Text = this.Title,
                Visible = true,
                ContextMenu = new System.Windows.Forms.ContextMenu(new[] { new System.Windows.Forms.MenuItem("退出", Close_Click) }),
            };
            _notifyIcon.DoubleClick += _notifyIcon_DoubleClick;

            this.Loaded += MainWindow_Loaded;
            this.Closed += MainWindow_Closed;
            this.KeyUp += MainWindow_KeyUp;
            TaskEngine.TaskAdded += TaskEngine_TaskAdded;
            TaskEngine.TaskCompleted += TaskEngine_TaskCompleted;
            AppContext.ShopAuthorized += AppContext_ShopAuthorized;
            OnlineShop.RequireLogin += Shop_RequireLogin;

            // 未完成的任务在窗口空闲后读出（它们的对话框要在界面线程上）
            this.Dispatcher.BeginInvoke(new System.Action<object>(DoWork), System.Windows.Threading.DispatcherPriority.ApplicationIdle, (object)null);
            // Socket runs inside the constructor, so it comes before DoWork, which waits until the
            // dispatcher reaches ApplicationIdle.
            Socket();
        }

        /// <summary>
        /// Bootstrapper 创建主窗口时设置
        /// </summary>
        public IModuleManager ModuleManager { get; set; }
    }
}
