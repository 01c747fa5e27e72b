/*
 * Dialog for creating or editing one product basis-data record for an online shop. The window
 * builds a view model around the passed record, or around a new one when none is given, and binds
 * to it. A shipping-time combo box either writes one of five fixed min/max day ranges into the
 * record or shows the text boxes for a custom range. Saving first checks the record's Error text,
 * then hands the record and the shop to ProductBasisDataInteractive.Save, and closes with
 * DialogResult true only when that call returns true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;
using ComboBox = System.Windows.Controls.ComboBox;

namespace JSON.GTA.Wish.Views
{
    /// <summary>
    /// AddProductBasisDataInteractive.xaml 的交互逻辑
    /// </summary>
    public partial class AddProductBasisDataInteractive : BaseWindow
    {
        /// <summary>
        /// Created in the constructor; the selection and save handlers read and write
        /// viewModel.Data.
        /// </summary>
        private AddProductBasisDataInteractiveViewModel viewModel;
        public AddProductBasisDataInteractive(JSON.GTA.Entity.OnlineShop onlineShop, ProductBasisDataInteractive productBasisDataInteractive = null)
        {
            InitializeComponent();
            // The view model is assigned before the shipping selection is set on the next line,
            // because the selection handler dereferences viewModel.
            this.DataContext = viewModel = new AddProductBasisDataInteractiveViewModel(onlineShop, productBasisDataInteractive);
            // Index 5 is the custom entry, so the dialog opens with the min/max text boxes shown
            // and leaves the record's existing shipping times as they are.
            cmbShippingTime.SelectedIndex = 5;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes the dialog and reports false; nothing is saved.
            this.DialogResult = false;
        }

        /// <summary>
        /// 设置时间
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Indexes 0 to 4 overwrite both shipping times with a fixed range and hide the custom
            // inputs; for example, index 2 stores 10 and 15. Index 5 only shows the inputs and
            // keeps whatever values the record already holds. Any other index, such as -1 when
            // nothing is selected, changes nothing.
            switch (((ComboBox)sender).SelectedIndex)
            {
                case 0://5-10 days
                    viewModel.Data.ShippingMinTime = 5;
                    viewModel.Data.ShippingMaxTime = 10;
                    txtMinShipTime.Visibility = Visibility.Collapsed;
                    txtMaxShipTime.Visibility = Visibility.Collapsed;
                    txtspit.Visibility = Visibility.Collapsed;
                    break;
                case 1://7-14 days
                    viewModel.Data.ShippingMinTime = 7;
                    viewModel.Data.ShippingMaxTime = 14;
                    txtMinShipTime.Visibility = Visibility.Collapsed;
                    txtMaxShipTime.Visibility = Visibility.Collapsed;
                    txtspit.Visibility = Visibility.Collapsed;
                    break;
                case 2://10-15 days
                    viewModel.Data.ShippingMinTime = 10;
                    viewModel.Data.ShippingMaxTime = 15;
                    txtMinShipTime.Visibility = Visibility.Collapsed;
                    txtMaxShipTime.Visibility = Visibility.Collapsed;
                    txtspit.Visibility = Visibility.Collapsed;
                    break;
                case 3://14-21 days
                    viewModel.Data.ShippingMinTime = 14;
                    viewModel.Data.ShippingMaxTime = 21;
                    txtMinShipTime.Visibility = Visibility.Collapsed;
                    txtMaxShipTime.Visibility = Visibility.Collapsed;
                    txtspit.Visibility = Visibility.Collapsed;
                    break;
                case 4://21-28 days
                    viewModel.Data.ShippingMinTime = 21;
                    viewModel.Data.ShippingMaxTime = 28;
                    txtMinShipTime.Visibility = Visibility.Collapsed;
                    txtMaxShipTime.Visibility = Visibility.Collapsed;
                    txtspit.Visibility = Visibility.Collapsed;
                    break;
                case 5://custom
                    txtMinShipTime.Visibility = Visibility.Visible;
                    txtMaxShipTime.Visibility = Visibility.Visible;
                    txtspit.Visibility = Visibility.Visible;
                    break;
                default:
                    break;
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // An empty or whitespace Error means the record passed its own validation; otherwise
            // that text is shown and the dialog stays open.
            if (string.IsNullOrWhiteSpace(viewModel.Data.Error))
            {
                try
                {
                    // When Save returns false, no message is shown and the dialog stays open. An
                    // exception is caught and its message is shown under a failure title, which
                    // also leaves the dialog open.
                    if (ProductBasisDataInteractive.Save(viewModel.Data, viewModel.OnlineShop))
                    {
                        MessageBoxHelper.ShowMessage("保存成功");
                        // Setting DialogResult closes the window and tells the caller the save
                        // succeeded.
                        this.DialogResult = true;
                    }
                }
                catch (Exception ex)
                {
                    MessageBoxHelper.ShowMessage("保存失败", ex.Message, false);
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage(viewModel.Data.Error);
            }
        }
    }

    /// <summary>
    /// 视图模型：AddProductBasisDataInteractive
    /// </summary>
    public class AddProductBasisDataInteractiveViewModel : System.ComponentModel.INotifyPropertyChanged
    {

        /// <summary>
        /// 属性propertychanged事件
        /// </summary>
        [System.NonSerialized]
        private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// 属性propertychanged事件
        /// </summary>
        /// <remarks>对象属性发送改变的时候触发</remarks>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this._propertyChanged += value;
            }
            remove
            {
                this._propertyChanged -= value;
            }
        }
        /// <summary>
        /// 属性发送改变
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Fires only when at least one handler is attached; the name passed must match the
            // property name for bindings to refresh.
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 产品基础数据实体
        /// </summary>
        private ProductBasisDataInteractive _data;
        /// <summary>
        /// 产品基础数据实体
        /// </summary>
        public ProductBasisDataInteractive Data
        {
            get { return this._data; }
            set
            {
                // Notifies only when a different instance is assigned; setting the same reference
                // again raises nothing.
                if (this._data != value)
                {
                    this._data = value;
                    this.OnPropertyChanged("Data");
                }
            }
        }

        /// <summary>
        /// 店铺业务逻辑
        /// </summary>
        private ShopBLL _SBLL;
        /// <summary>
        /// 店铺业务逻辑
        /// </summary>
        public ShopBLL SBLL
        {
            get { return this._SBLL; }
            set
            {
                if (this._SBLL != value)
                {
                    this._SBLL = value;
                    this.OnPropertyChanged("SBLL");
                }
            }
        }

        /// <summary>
        /// 线上店铺
        /// </summary>
        public OnlineShop OnlineShop;

        /// <summary>
        /// Keeps the shop for saving and builds a ShopBLL for it. A non-null record is bound as the
        /// same instance, so edits made through the dialog land on the caller's object. Passing
        /// null starts from a new ProductBasisDataInteractive.
        /// </summary>
        public AddProductBasisDataInteractiveViewModel(OnlineShop onlineShop, ProductBasisDataInteractive productBasisDataInteractive)
        {
            OnlineShop = onlineShop;
            this.SBLL = ShopBLL.CreateInstance(onlineShop);
            if (productBasisDataInteractive == null)
            {

                this.Data = new ProductBasisDataInteractive();
            }
            else
            {
                Data = productBasisDataInteractive;
            }
        }
    }
}
