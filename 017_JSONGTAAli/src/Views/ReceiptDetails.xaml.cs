/*
 * Shows one receipt record in a detail window backed by a ReceiptDetailsViewModels. The
 * constructor uses the record's state to decide whether the cancel button is shown and how many of
 * four progress steps are highlighted. Printing, cancelling and Excel export each start view-model
 * work through ThreadProxy.Execute and report back through CallbackMethod or CallbackMethods. A
 * successful cancel is followed by a reload of the order through viewModels.Load.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Media;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 打单记录详情
    /// </summary>
    public partial class ReceiptDetails : JSON.GTA.ControlLibrary.BaseWindow
    {
        ReceiptDetailsViewModels viewModels;
        /// <summary>
        /// Passed through to viewModels.Cancel when the user cancels; this window does not call it
        /// directly.
        /// </summary>
        MSOrderBLL _msOrderBLL;

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="aliReceiptRecord"></param>
        /// <param name="msOrderBLL"></param>
        public ReceiptDetails(AliReceiptRecord aliReceiptRecord, MSOrderBLL msOrderBLL)
        {

            InitializeComponent();
            this.DataContext = viewModels = new ReceiptDetailsViewModels(aliReceiptRecord);
            this._msOrderBLL = msOrderBLL;
            // Only the arrived, committed, pickup and signed_normal states show the cancel button;
            // every other state hides it.
            switch (aliReceiptRecord.State)
            {
                case CaiNiaoHandoverBigPackState.arrived:
                case CaiNiaoHandoverBigPackState.committed:
                case CaiNiaoHandoverBigPackState.pickup:
                case CaiNiaoHandoverBigPackState.signed_normal:

                    Cancel.Visibility = Visibility.Visible;
                    break;
                default:
                    Cancel.Visibility = Visibility.Collapsed;
                    break;
            }
            // Matches on the state's display name, not on the enum value. Each step fills one more
            // marker: a state shown as "已到达" fills _one, _two and _three and turns their texts
            // white. A state with none of the four names hides both stack panels and
            // SurfaceSingle.
            switch (DisplayHelper.GetDisplayName(aliReceiptRecord.State))
            {
                case "已提交":
                    _one.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#40a5ed"));
                    _oneText.Foreground = new SolidColorBrush(Colors.White);
                    break;
                case "已转交":
                    _one.Fill = _two.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#40a5ed"));
                    _oneText.Foreground = _twoText.Foreground = new SolidColorBrush(Colors.White);
                    break;
                case "已到达":
                    _one.Fill = _two.Fill = _three.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#40a5ed"));
                    _oneText.Foreground = _twoText.Foreground = _threeText.Foreground = new SolidColorBrush(Colors.White);
                    break;
                case "已交接":
                    _one.Fill = _two.Fill = _three.Fill = _four.Fill = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#40a5ed"));
                    _oneText.Foreground = _twoText.Foreground = _threeText.Foreground = _fourText.Foreground = new SolidColorBrush(Colors.White);
                    break;
                default:
                    _stackpanel1.Visibility = Visibility.Collapsed;
                    _stackpanel2.Visibility = Visibility.Collapsed;
                    SurfaceSingle.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        /// <summary>
        /// 打印按钮点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Printer_Click(object sender, RoutedEventArgs e)
        {
            var save = new SaveFileDialog();
            save.DefaultExt = "*.pdf";
            save.Filter = "txt files(*.pdf)|*.pdf";
            save.RestoreDirectory = true;
            // hh is the 12-hour hour, so a save at 2:05:09 PM ends the name with 020509.
            save.FileName = DateTime.Now.ToString("yyyyMMddhhmmss");
            if (save.ShowDialog() == true)
            {
                // CallbackMethods clears this wait state and reports only errors, so a successful
                // print shows no message.
                viewModels.IsWaiting = true;
                viewModels.WaitMessage = "正在获取打印数据.....";
                JSON.GTA.Utilities.ThreadProxy.Execute(viewModels.Printer, save.FileName, CallbackMethods);
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            viewModels.IsWaiting = true;
            viewModels.WaitMessage = "正在取消订单....";
            ThreadProxy.Execute(viewModels.Cancel, _msOrderBLL, CallbackMethod);
        }

        /// <summary>
        /// 线程调用方法
        /// </summary>
        /// <param name="obj"></param>
        private void CallbackMethod(JSON.GTA.Utilities.ThreadProxyCallbackResult obj)
        {
            viewModels.IsWaiting = false;
            viewModels.WaitMessage = "";
            // On failure the error is shown and nothing reloads. On success the window enters the
            // wait state again and reloads the order data through viewModels.Load, whose result
            // goes to CallbackMethods.
            if (obj.HasError)
            {
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
            else
            {
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage("取消成功");
                viewModels.IsWaiting = true;
                viewModels.WaitMessage = "正在获取订单信息....";
                JSON.GTA.Utilities.ThreadProxy.Execute(viewModels.Load, CallbackMethods);
            }
        }

        /// <summary>
        /// 线程调用方法
        /// </summary>
        /// <param name="obj"></param>
        private void CallbackMethods(JSON.GTA.Utilities.ThreadProxyCallbackResult obj)
        {
            // Shared by print, reload and Excel export: it always clears the wait state and shows
            // a message only on error.
            viewModels.IsWaiting = false;
            viewModels.WaitMessage = "";
            if (obj.HasError)
            {
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
        }

        /// <summary>
        /// 导出excel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var save = new SaveFileDialog();
            save.Filter = "Excel 2003文件(*.xls)|*.xls|Excel 2007文件(*.xlsx)|*.xlsx";
            save.FilterIndex = 0;
            // The quoted Ali_ is a literal prefix and HH is the 24-hour hour, so the name is Ali_
            // followed by year, month, day, an underscore and the time.
            save.FileName = DateTime.Now.ToString("'Ali_'yyyyMMdd_HHmmss");
            if (save.ShowDialog() == true)
            {
                // Export starts without setting IsWaiting; CallbackMethods still clears the wait
                // state when the export ends.
                ThreadProxy.Execute(viewModels.CreateExcel, save.FileName, viewModels.ReceiptRecord, CallbackMethods);
            }
            else
            {
                // Cancelling the save dialog shows a prompt and exports nothing.
                MessageBoxHelper.ShowMessage("请选择文件保存路径！");
            }

        }
    }
}
