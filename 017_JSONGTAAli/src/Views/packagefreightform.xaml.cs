/*
 * Lets the user load actual freight amounts for an order set's packages from an Excel sheet and
 * then save them. The view model flattens every order's OrderPacketInfoList into Datas. Import
 * asks for a file and runs ImportStock through ThreadProxy, which matches sheet rows to packets by
 * tracking number and sets Freight. Save runs SaveStock, which regroups the packets under their
 * orders and writes each one through the order DAL. IsWaiting and WaitMessage are raised as
 * property changes so the bound window can show a wait state while either job runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using JSON.GTA.Ali.Entity;
using Microsoft.Win32;
using System.ComponentModel;
using JSON.GTA.Entity;
using JSON.GTA.Ali.DAL;
using System.Data;
using JSON.GTA.BLL;
using System.Data.SqlClient;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// PackageFreightForm.xaml 的交互逻辑
    /// </summary>
    public partial class PackageFreightForm : JSON.GTA.ControlLibrary.BaseWindow
    {
        /// <summary>
        /// Also the window's DataContext; both button handlers delegate their work to it.
        /// </summary>
        private PackageFreightFormViewModels _viewModels;
        public PackageFreightForm(AliOrder[] aliOrders, JSON.GTA.Entity.OnlineShop currentShop =null)
        {
            InitializeComponent();
            this.DataContext = _viewModels = new PackageFreightFormViewModels(currentShop, aliOrders);
        }

        private void Import_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
                // Two filter entries, so FilterIndex 1 preselects the .xls entry.
                openFileDialog.Filter = "Excel 2003文件(*.xls)|*.xls|Excel 2007文件(*.xlsx)|*.xlsx";
                openFileDialog.FilterIndex = 1;
                var result = openFileDialog.ShowDialog();
                // ShowDialog returns a nullable bool; null or false means the dialog was cancelled
                // and nothing is imported.
                if (result != null && result.Value)
                {
                    // The wait state is set before the job starts and cleared only in
                    // CallbackResult.
                    _viewModels.IsWaiting = true;
                    _viewModels.WaitMessage = "正在导入数据";
                    JSON.GTA.Utilities.ThreadProxy.Execute(this._viewModels.ImportStock, openFileDialog.FileName, this.CallbackResult, null);
                }
            }
            catch (Exception ex)
            {
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// Clears the wait state without reading obj, so the import outcome is not reported here.
        /// </summary>
        private void CallbackResult(JSON.GTA.Utilities.ThreadProxyCallbackResult obj)
        {
            _viewModels.IsWaiting = false;
            _viewModels.WaitMessage = string.Empty;
        }


        private void Save_Click(object sender, RoutedEventArgs e)
        {
            _viewModels.IsWaiting = true;
            _viewModels.WaitMessage = "正在保存数据";
            JSON.GTA.Utilities.ThreadProxy.Execute(this._viewModels.SaveStock, this.SaveCallbackResult, null);
        }

        /// <summary>
        /// Sets DialogResult to true after clearing the wait state, which closes the window; obj is
        /// not inspected.
        /// </summary>
        private void SaveCallbackResult(JSON.GTA.Utilities.ThreadProxyCallbackResult obj)
        {
            _viewModels.IsWaiting = false;
            _viewModels.WaitMessage = string.Empty;
            this.DialogResult = true;
        }
    }

    public class PackageFreightFormViewModels : INotifyPropertyChanged
    {
        private bool _isWaiting;
        public bool IsWaiting
        {
            get
            {
                return _isWaiting;
            }
            set
            {
                // Raises PropertyChanged only on a real change, so repeated assignments of the
                // same value do not notify the binding.
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    OnPropertyChanged("IsWaiting");
                }
            }
        }

        private string _waitMessage;
        public string WaitMessage
        {
            get
            {
                return _waitMessage;
            }
            set
            {
                if (_waitMessage != value)
                {
                    _waitMessage = value;
                    OnPropertyChanged("WaitMessage");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Flat list of every packet from every order passed in; ImportStock edits entries here and
        /// SaveStock regroups them by ShipOrder.
        /// </summary>
        public List<OrderPacketInfo> Datas
        {
            get;
            set;
        }

        private readonly JSON.GTA.Ali.DAL.IMSOrderDAL _orderDAL;

        public AliOrder[] AliOrders;
        public readonly OnlineShop CurrentShop;

        public PackageFreightFormViewModels(JSON.GTA.Entity.OnlineShop currentShop, AliOrder[] aliOrders)
        {
            CurrentShop = currentShop;
            _orderDAL = DAL.DALFactory.EnsureInstance.CreateMSOrderDAL();
            AliOrders = aliOrders;
            Datas = new List<OrderPacketInfo>();
            // Any order whose OrderPacketInfoList is null makes AddRange throw, so the window
            // cannot be built.
            foreach (var aliOrder in aliOrders)
            {
                this.Datas.AddRange(aliOrder.OrderPacketInfoList);
            }
        }

        /// <summary>
        /// 获取Excel与数据库映射
        /// </summary>
        /// <returns></returns>
        private List<ExcelMappingColumn> GetExcelMappingColumn()
        {
            List<ExcelMappingColumn> result = new List<ExcelMappingColumn>();
            PackageFreightTemplate template = new PackageFreightTemplate();
            // Each entry pairs a sheet header with a PackageFreightTemplate property name; only
            // the tracking number column is required.
            result.Add(new ExcelMappingColumn("运单号", "TrackingNumber", columnRequired: true,columnVisible:true));
            result.Add(new ExcelMappingColumn("实际运费", "Freight", columnRequired: false, columnVisible: true));
            return result;
        }

        /// <summary>
        /// 导入Excels
        /// </summary>
        /// <param name="fileName"></param>
        internal void ImportStock(string fileName)
        {
            // A null mapping ends the import with no packet changed; otherwise Item1 and Item2 are
            // passed on to read the sheet.
            var mapping = ImportExeclMapping.ShowDialog(GetExcelMappingColumn(), "ImportExcelData", fileName);
            if (mapping == null)
                return;
            ImportExcelBLL bll = new ImportExcelBLL();
            var orders = bll.GetTableSource<PackageFreightTemplate>(mapping.Item1, mapping.Item2);
            if (orders == null || orders == null || orders.Length <= 0)
                return;
            foreach (var item in orders)
            {
                // Rows lacking either a freight value or a tracking number are skipped.
                if (!string.IsNullOrWhiteSpace(item.Freight) && !string.IsNullOrWhiteSpace(item.TrackingNumber))
                {
                    // Only the first packet with an equal tracking number is updated; if the sheet
                    // repeats a number, the later row wins, e.g. rows "A"=5 then "A"=7 leave
                    // Freight 7.
                    var orderPacket= Datas.FirstOrDefault(o => o.TrackingNumber == item.TrackingNumber);
                    if (orderPacket != null)
                    {
                        try
                        {
                            orderPacket.Freight = Convert.ToDouble(item.Freight);
                        }
                        catch { }
                    }
                }
            }
        }


        internal void SaveStock()
        {
            // Each order gets back the packets in Datas whose ShipOrder is that order; an order
            // with no such packet keeps its old list.
            foreach (var item in AliOrders)
            {
                var dataes = Datas.Where(o => o.ShipOrder == item);
                if (dataes != null)
                {
                    var array = dataes.ToArray();
                    if (array != null && array != null && array.Length > 0)
                        item.OrderPacketInfoList = array;
                }
            }
            // One UpdatePackageInfo2 call per packet, each with a one-element array.
            foreach (var item in Datas)
            {
                // The shop given to the window takes priority; without one, each packet is saved
                // under its own order's shop.
                if (CurrentShop != null)
                    _orderDAL.UpdatePackageInfo2(CurrentShop, new OrderPacketInfo[] { item });
                else
                {
                    _orderDAL.UpdatePackageInfo2(item.ShipOrder.CurrentShop, new OrderPacketInfo[] { item });
                }
            }
        }

        /// <summary>
        /// Row shape filled by GetTableSource; Freight stays a string so the numeric parse happens
        /// in ImportStock.
        /// </summary>
        private class PackageFreightTemplate
        {
            /// <summary>
            /// 运单号
            /// </summary>
            public string TrackingNumber { get; set; }

            public string Freight { get; set; }

        }


    }

}
