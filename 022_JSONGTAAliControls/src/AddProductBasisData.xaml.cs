/*
 * Lets the user create or edit a product basis configuration for the current shop, and delete an
 * existing one. The window builds a BasisViewModels as its DataContext; the view model loads the
 * shop's freight and promise template lists and holds the BasisProductConfigInfo being edited.
 * Save and delete hand view-model methods to ThreadProxy, and DefaultCallBack reports the outcome
 * and closes the window on success. The template lists are reloaded on demand by the two refresh
 * buttons.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// AddProductBasisData.xaml 的交互逻辑
    /// </summary>
    public partial class AddProductBasisData : BaseWindow
    {
        private BasisViewModels _viewModels;
        /// <summary>
        /// A non-null info means an existing record is being edited, so it replaces the blank one
        /// and the delete button is shown; with no argument a new empty record is edited and
        /// deletion stays hidden.
        /// </summary>
        public AddProductBasisData(BasisProductConfigInfo info = null)
        {
            InitializeComponent();
            DataContext = _viewModels = new BasisViewModels();
            if (info != null)
            {
                _viewModels.BasisInfo = info;
                btnDelete.Visibility = Visibility.Visible;
            }
        }
        private void RefreshPromise_Click(object sender, RoutedEventArgs e)
        {
            // Passes true to AsyncLoadDatas to reload the promise template list; the view model is
            // subscribed to this list's DatasChanged event.
            _viewModels.PromiseBLL.AsyncLoadDatas(true);
        }
        private void RefreshFreight_Click(object sender, RoutedEventArgs e)
        {
            _viewModels.FreightBLL.AsyncLoadDatas(true);
        }
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // SaveInfo runs through ThreadProxy and returns the save result; a validation message
            // or save failure reaches DefaultCallBack as an error.
            ThreadProxy.Execute<bool>(_viewModels.SaveInfo, DefaultCallBack);
        }
        /// <summary>
        /// Completion handler shared by save and delete: a null result does nothing, an error shows
        /// its message and leaves the window open so the input can be corrected, and success shows
        /// a confirmation and closes.
        /// </summary>
        private void DefaultCallBack(ThreadProxyCallbackResult result)
        {
            if (result != null)
            {
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }
                else
                {
                    MessageBoxHelper.ShowMessage("操作成功");
                    this.Close();
                }
            }
        }
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            // Uses the same callback as saving, so a successful delete also closes the window.
            ThreadProxy.Execute(_viewModels.DeleteFile, DefaultCallBack);
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
    /// <summary>
    /// Binding source for the window, holding the record being edited, the current shop, and that
    /// shop's template data and business objects.
    /// </summary>
    class BasisViewModels : INotifyPropertyChanged
    {
        private ProductBasisInfoBLL bll;
        /// <summary>
        /// The template business objects are obtained for AppContext.CurrentShop, so CurrentShop
        /// must be set before either EnsureInstance call.
        /// </summary>
        public BasisViewModels()
        {
            BasisInfo = new BasisProductConfigInfo();
            CurrentShop = AppContext.CurrentShop;
            FreightBLL = FreightTemplateBLL.EnsureInstance(CurrentShop);
            FreightBLL.DatasChanged += new EventHandler(FreightTemplateBLL_DatasChanged);
            PromiseBLL = PromiseTemplateBLL.EnsureInstance(CurrentShop);
            PromiseBLL.DatasChanged += new EventHandler(PromiseBLL_DatasChanged);
            bll = ProductBasisInfoBLL.CreateInstances();
        }
        public ONLINE_SHOP CurrentShop { get; private set; }
        void FreightTemplateBLL_DatasChanged(object sender, EventArgs e)
        {
            if (BasisInfo!=null)
            {
                this.BasisInfo.FreightTemplateId = BasisInfo.FreightTemplateId;
            }
        }
        void PromiseBLL_DatasChanged(object sender, EventArgs e)
        {
            if (BasisInfo!=null)
            {
                this.BasisInfo.PromiseTemplateID = BasisInfo.PromiseTemplateID;
            }            
        }
        public PromiseTemplateBLL PromiseBLL { get; private set; }
        public FreightTemplateBLL FreightBLL { get; private set; }
        private BasisProductConfigInfo _basisInfo;
        /// <summary>
        /// Raises PropertyChanged only when a different instance is assigned, so bindings refresh
        /// when the constructor replaces the blank record with a passed one.
        /// </summary>
        public BasisProductConfigInfo BasisInfo
        {
            get { return _basisInfo; }
            set
            {
                if (_basisInfo != value)
                {
                    _basisInfo = value;
                    OnPropertyChanged("BasisInfo");
                }
            }
        }
        /// <summary>
        /// The record's Error text acts as the validation gate: an empty or whitespace value lets
        /// the record be saved, otherwise that text becomes the exception message that
        /// DefaultCallBack shows.
        /// </summary>
        public bool SaveInfo()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(this.BasisInfo.Error))
                {
                    return bll.SaveData(this.BasisInfo);
                }
                else
                {
                    throw new Exception(BasisInfo.Error);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Deletes by the record's ID only; for a record created in this window that ID comes from
        /// the blank BasisProductConfigInfo.
        /// </summary>
        public void DeleteFile()
        {
            try
            {
                bll.DeleteFilterFile(this.BasisInfo.ID);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        // Create the OnPropertyChanged method to raise the event
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyChanged)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyChanged));
            }
        }
    }
}
