/*
 * Lists receipt records in a window and opens per-record actions from row hyperlinks. Each link
 * carries its AliReceiptRecord in Tag. Export, print and cancel set a waiting flag and message on
 * the view model. They then pass the matching view model method, its arguments and CallbackMethod
 * to ThreadProxy.Execute, and CallbackMethod clears the waiting state and shows any error.
 * Details, double-click and the subbag actions open other dialogs. Subbag add uses its own
 * callback, which also reports success.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Microsoft.Win32;
using System.Windows.Input;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Views.CaiNiaoReceipt;

namespace JSON.GTA.Ali.Views
{
	/// <summary>
	/// ReceiptRecordManage.xaml 的交互逻辑
	/// </summary>
	public partial class ReceiptRecordManage : BaseWindow
	{
		public AliOrder[] AliOrders;
		public MSOrderBLL  _msOrderBLL;
		private ReceiptRecordManageViewModels ViewModels;
		/// <summary>
		/// The MSOrderBLL kept here is passed on to the details window and to the cancel operation.
		/// </summary>
		public ReceiptRecordManage(AliOrder[] aliOrders, MSOrderBLL msOrderBLL)
		{
			this.InitializeComponent();
			AliOrders = aliOrders;
			this.DataContext = ViewModels = new ReceiptRecordManageViewModels();
			this._msOrderBLL = msOrderBLL;

		}

        /// <summary>
        /// This constructor sets DataContext before InitializeComponent, and it leaves AliOrders
        /// and _msOrderBLL unset.
        /// </summary>
        public ReceiptRecordManage()
        {
			this.DataContext = ViewModels = new ReceiptRecordManageViewModels(true);

			InitializeComponent();
        }
		private void Export_Click(object sender, RoutedEventArgs e)
		{
			var tag = (AliReceiptRecord)(sender as Hyperlink).Tag;
			var dialog = new SaveFileDialog();
			dialog.Filter = "Excel 2003文件(*.xls)|*.xls|Excel 2007文件(*.xlsx)|*.xlsx";
			dialog.FilterIndex = 0;
			// The quoted part of the format is literal, so the name is "Ali_" followed by date
			// digits, an underscore and time digits.
			dialog.FileName = DateTime.Now.ToString("'Ali_'yyyyMMdd_HHmmss");
			if (dialog.ShowDialog() == true)
			{
				ViewModels.IsWaiting = true;
				ViewModels.WaitMessage = "正在获取导出数据.....";
				// The chosen path and the clicked record go to CreateExcel. CallbackMethod later
				// ends the waiting state.
				ThreadProxy.Execute<string, AliReceiptRecord>(ViewModels.CreateExcel, dialog.FileName, tag, CallbackMethod);
					
			}
			else
			{
				// Closing the save dialog without a path starts no export and only shows a
				// message.
				MessageBoxHelper.ShowMessage("请选择文件保存路径！");
			}
		}
		

		private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
		{

			ViewModels.Loads();
		}

		private void Details_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			var window = new ReceiptDetails((AliReceiptRecord)(sender as Hyperlink).Tag, _msOrderBLL);
			window.ShowDialog();
		}

		private void Print_Click(object sender, RoutedEventArgs e)
		{
			var tag = (AliReceiptRecord)(sender as Hyperlink).Tag;
			var dialog = new SaveFileDialog();
			dialog.DefaultExt = "*.pdf";
			dialog.Filter = "txt files(*.pdf)|*.pdf";
			dialog.RestoreDirectory = true;
			dialog.FileName = DateTime.Now.ToString("yyyyMMddhhmmss");
			if (dialog.ShowDialog() == true)
			{
				ViewModels.IsWaiting = true;
				ViewModels.WaitMessage = "正在获取打印数据.....";
				// Print gets the chosen PDF path and the record. Closing the dialog without a path
				// does nothing.
				ThreadProxy.Execute<string, AliReceiptRecord>(ViewModels.Print, dialog.FileName,tag, CallbackMethod);
			}
		}

		private void CallbackMethod(ThreadProxyCallbackResult obj)
		{
			// The waiting flag and message are cleared before the error check, so they reset
			// whether the operation failed or not.
			ViewModels.IsWaiting = false;
			ViewModels.WaitMessage = "";
			if (obj.HasError)
			{
				MessageBoxHelper.ShowMessage(obj.Error.Message);
				return;
			}
		}

		private void Cancel_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			var tag =(AliReceiptRecord)(sender as Hyperlink).Tag;
			ViewModels.IsWaiting = true;
			ViewModels.WaitMessage = "正在取消订单....";
			// Cancel receives the record and the stored MSOrderBLL. No confirmation is asked
			// before it starts.
			ThreadProxy.Execute<AliReceiptRecord, MSOrderBLL>(ViewModels.Cancel, tag, _msOrderBLL, CallbackMethod);				
		}

		private void Item_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// Double-clicking a row opens the same details window as the Details link, taking the
			// record from the row's DataContext.
			var window = new ReceiptDetails((AliReceiptRecord)(sender as System.Windows.Controls.ListViewItem).DataContext ,_msOrderBLL);
			window.ShowDialog();
		}

		private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// ToEmun falls back to Unknown when the selection does not convert. The list reloads
			// only for a known handover type, so choosing Unknown itself also skips the reload.
			if(ConvertExt.ToEmun<CaiNiaoHandoverType>((sender as ComboBox).SelectedItem, CaiNiaoHandoverType.Unknown) != CaiNiaoHandoverType.Unknown)
                {
                    ViewModels.Loads();
                }
                
		}

		private void SubbagAdd_Click(object sender, RoutedEventArgs e)
		{
			AliReceiptRecord receipt = (sender as Hyperlink).Tag as AliReceiptRecord;
			SubbagAdd subbagAdd = new SubbagAdd();

			if (subbagAdd.ShowDialog() == true)
			{
				ViewModels.IsWaiting = true;
				// The receipt and the number entered in the SubbagAdd dialog go to
				// CainiaoHandoverContentSubbagAdd. This lambda replaces CallbackMethod. It clears
				// only IsWaiting, because no WaitMessage was set, then shows either the error or a
				// success message.
				ThreadProxy.Execute<AliReceiptRecord, int, bool>(ViewModels.CainiaoHandoverContentSubbagAdd, receipt, subbagAdd.Number, obj =>
				{
					ViewModels.IsWaiting = false;
					if (obj.HasError)
					{
						MessageBoxHelper.ShowMessage(obj.Error.Message);
						return;
					}
					else
					{
						MessageBoxHelper.ShowMessage("追加成功");
					}
				});
			}
			

		}

		private void SubbagDetails_Click(object sender, RoutedEventArgs e)
		{
			AliReceiptRecord receipt = (sender as Hyperlink).Tag as AliReceiptRecord;
			// The subbag details window is built for the record in the link's Tag and shown
			// modally.
			SubbagDetails subbagDetails = new SubbagDetails(receipt);
			subbagDetails.ShowDialog();
		}
	}
}
