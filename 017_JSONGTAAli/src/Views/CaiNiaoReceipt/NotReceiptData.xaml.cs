/*
 * Dialog that lists package records and lets the user copy their order IDs or confirm. The window
 * binds to a NotReceiptDataViewModels built from the array passed to its constructor.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace JSON.GTA.Ali.Views.CaiNiaoReceipt
{
    /// <summary>
    /// NotReceiptData.xaml 的交互逻辑
    /// </summary>
    public partial class NotReceiptData : BaseWindow
    {
        NotReceiptDataViewModels viewModels;
        public NotReceiptData(PackageRecord[] packageRecords)
        {
            InitializeComponent();
            DataContext = viewModels = new NotReceiptDataViewModels(packageRecords);
        }

        /// <summary>
        /// Joins the OrderID of every record with commas and no spaces, so records with IDs 11 and
        /// 12 give "11,12".
        /// </summary>
        private void CopyAllOrderId_Executed(object sender, RoutedEventArgs e)
        {
            ClipboardUtility.SetText(string.Join(",", viewModels.PackageRecords.Select(o => { return o.OrderID; })));
        }
        /// <summary>
        /// Setting DialogResult closes a window opened with ShowDialog and reports confirmation to
        /// the caller.
        /// </summary>
        private void Determine_Executed(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
        /// <summary>
        /// Copies the clicked hyperlink's Tag, so the markup must set a Tag; a null Tag makes
        /// ToString throw.
        /// </summary>
        private void CopyOrderId_Click(object sender, RoutedEventArgs e)
        {
            ClipboardUtility.SetText((sender as System.Windows.Documents.Hyperlink).Tag.ToString());
        }
     
    }

    public class NotReceiptDataViewModels : INotifyPropertyChanged
    {
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// 当属性改变时触发
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// 触发当属性改变的事件
        /// </summary>
        /// <param name="propertyName">属性名</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        PackageRecord[] _packageRecords;
        public PackageRecord[] PackageRecords
        {
            get { return _packageRecords; }
            // Raises PropertyChanged only when a different array reference is assigned; changing
            // elements of the same array sends no notification.
            set { if (_packageRecords != value) { _packageRecords = value; OnPropertyChanged("PackageRecords"); } }
        }

        public NotReceiptDataViewModels(PackageRecord[] packageRecords)
        {
            PackageRecords = packageRecords;
        }
    }
}
