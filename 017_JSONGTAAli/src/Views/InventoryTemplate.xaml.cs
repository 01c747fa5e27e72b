/*
 * Dialog that edits a Templat object for a given shop and hands it back through Templats. The
 * state selector offers a fixed set of ProductOnlineState values. The confirm button closes with
 * DialogResult true only when the template's Error text is blank, and shows that text otherwise.
 * InventoryTemplateViewModels holds the template and the shop and raises change notifications for
 * the bindings.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using System;
using System.Windows;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// InventoryTemplate.xaml 的交互逻辑
    /// </summary>
    public partial class InventoryTemplate: BaseWindow
    {
        private InventoryTemplateViewModels viewModels;

        public InventoryTemplate(OnlineShop currentShop)
        {
            InitializeComponent();
            this.DataContext = viewModels = new InventoryTemplateViewModels(currentShop);
            // The selector offers exactly these five states, in this order.
            _state.ItemsSource = new ProductOnlineState[] { ProductOnlineState.unknown, ProductOnlineState.onSelling, ProductOnlineState.offline, ProductOnlineState.service_delete, ProductOnlineState.editingRequired };
        }

        /// <summary>
        /// Returns the view model's template instance, so the caller sees every edit made through
        /// the bindings.
        /// </summary>
        public Templat Templats { get { return viewModels.TemplatData; } }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Null, empty or whitespace Error counts as valid.
            if (string.IsNullOrWhiteSpace(viewModels.TemplatData.Error))
            {
                this.DialogResult = true;
                return;
            }
            JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(viewModels.TemplatData.Error);
        }
    }

    public class InventoryTemplateViewModels : System.ComponentModel.INotifyPropertyChanged
    {
        [NonSerialized]
        private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;
        #region INotifyPropertyChanged 接口

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }


        protected void OnPropertyChanged(string propertyName)
        {

            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }

        }


        #endregion


        /// <summary>
        /// Starts with a new Templat, so the dialog always has an object to bind to.
        /// </summary>
        private Templat _templatData = new Templat();
        public Templat TemplatData
        {
            get { return this._templatData; }

            set
            {
                if (this._templatData != value)
                {
                    this._templatData = value;
                    this.OnPropertyChanged("TemplatData");
                }
            }

        }

        private OnlineShop _currentShop;
        public OnlineShop CurrentShop
        {
            get { return this._currentShop; }

            set
            {
                if (this._currentShop != value)
                {
                    this._currentShop = value;
                    this.OnPropertyChanged("CurrentShop");
                }
            }

        }

        /// <summary>
        /// Only the shop is stored; the template keeps its fresh default.
        /// </summary>
        public InventoryTemplateViewModels(OnlineShop currentShop)
        {
            this.CurrentShop = currentShop;
        }
    }
}
