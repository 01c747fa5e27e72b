/*
 * User control that holds the remaining translation character count and raises a Translate event
 * when its link is clicked. Its handlers re-read AppContext data before opening the usage-details
 * dialog or working with a PopupContentControl. On mouse leave it closes the popup by finding
 * Popup elements in the control's visual tree with GetChildObjects. QueryCallback handles a module
 * query result by opening ModuleByPay for the module titled 高级翻译.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using JSON.GTA.API.Contract;
using JSON.GTA.Utilities;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// TranslateControl.xaml 的交互逻辑
    /// </summary>
    public partial class TranslateControl : UserControl
    {
        public TranslateControl()
        {
            InitializeComponent();
        }
        #region CharactersRemaining

        /// <summary>
        /// Holds the count as a string, with a default of "0".
        /// </summary>
        public static readonly DependencyProperty CharactersRemainingProperty = DependencyProperty.Register("CharactersRemaining", typeof(string), typeof(TranslateControl), new PropertyMetadata("0"));

        public string CharactersRemaining
        {
            get { return (string)GetValue(CharactersRemainingProperty); }
            set { SetValue(CharactersRemainingProperty, value); }
        }

        #endregion
        #region event

        public event EventHandler<RoutedEventArgs> Translate;

        #endregion
        #region 事件

        /// <summary>
        /// 点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Translate_Click(object sender, RoutedEventArgs e)
        {
            // The discarded cast requires the sender to be a Hyperlink. Translate is then raised
            // with the original sender and arguments, and nothing happens if no handler is
            // attached.
            _ = (System.Windows.Documents.Hyperlink)sender;
            {
                //按钮操作操作                
                if (Translate != null)
                {
                    Translate(sender, e);
                }
            }
        }
        /// <summary>
        /// 详情
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Detail_Click(object sender, RoutedEventArgs e)
        {
            //读取翻译字符数
            AppContext.ReadData();
            // ReadData runs first so the values passed to UsageDetails are current. ShowDialog
            // blocks until that dialog closes.
            UsageDetails details = new UsageDetails(AppContext.CharactersRemaining, AppContext.staticDepositModelShow);
            details.ShowDialog();
        }

        /// <summary>
        /// 鼠标双击打开弹窗显示软件购买功能信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Show_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            //读取翻译字符数
            AppContext.ReadData();

            var ctemp = sender as PopupContentControl;
            // A left-button event is built from the double-click's mouse device, timestamp and
            // stylus device, then handed to the control's SelectPreviewMouseDown.
            ctemp.SelectPreviewMouseDown(new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Left, e.StylusDevice));
        }
        /// <summary>
        /// 鼠标离开时关闭软件购买功能信息弹窗
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
    
        private void PopupContentControl_MouseLeave(object sender, MouseEventArgs e)
        {
            //读取翻译字符数
            AppContext.ReadData();

            var ctemp = sender as PopupContentControl;
            // An empty name collects every Popup in the control's visual tree. Only the first one
            // found is closed, and nothing happens when none exist.
            List<Popup> pilists = GetChildObjects<Popup>(ctemp, "");
            if (pilists.IsEmptyAndGreaterThanZero())
            {
                var pitemp = pilists.FirstOrDefault();
                pitemp.IsOpen = false;
            }
        }
        /// <summary>
        /// 获取控件内部的指定控件
        /// </summary>
        /// <typeparam name="T">控件类型</typeparam>
        /// <param name="obj">被遍历的控件</param>
        /// <param name="name">指定控件名称</param>
        /// <returns></returns>
        public List<T> GetChildObjects<T>(DependencyObject obj, string name) where T : FrameworkElement
        {
            DependencyObject child = null;
            List<T> childList = new List<T>();
            // Walks the visual tree depth first, adding each match before its descendants. The
            // name filter applies only to direct children of obj, because the recursion passes an
            // empty name. With name "a", a child named "b" is skipped but a grandchild named "b"
            // is included. A null name behaves like an empty one, since string.IsNullOrEmpty
            // accepts it.
            for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                child = VisualTreeHelper.GetChild(obj, i);
                if (child is T)
                {
                    if ((child as T).Name == name || string.IsNullOrEmpty(name))//就不要传null
                    {
                        childList.Add((T)child);
                    }
                }
                childList.AddRange(GetChildObjects<T>(child, ""));
            }
            return childList;
        }
        #endregion
        #region 方法
        private void QueryCallback(ThreadProxyCallbackResult obj)
        {
            try
            {
                // Errors are shown in a dialog and nothing else happens.
                if (obj.HasError)
                {
                    MessageBoxHelper.ShowDialogMessage(obj.Error.Message, null);
                }
                else
                {
                    var mode = (obj.Result as ModuleInfo[]).ToList();
                    //高级翻译ID
                    var gjfyid = mode.FirstOrDefault(x => x.Title == "高级翻译").Id;
                    ModuleByPay moduleByPay = new ModuleByPay(gjfyid,false);
                    moduleByPay.ShowDialog();
                    //读取翻译字符数
                    AppContext.ReadData();
                }
            }
            catch (Exception)
            {
                // Exceptions are rethrown unchanged, keeping their stack trace.
                throw;
            }
        }
        #endregion
    }
}
