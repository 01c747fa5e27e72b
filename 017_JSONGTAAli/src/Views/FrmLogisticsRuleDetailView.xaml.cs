/*
 * Code-behind for a dialog that shows a logistics rule for a given shop type. When rule is null,
 * the view model receives null. Data binding goes through the view model, and the dialog closes
 * with a true DialogResult when the view model raises RequestClose.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// FrmLogisticsRuleDetailView.xaml 的交互逻辑
    /// </summary>
    public partial class FrmLogisticsRuleDetailView : BaseWindow
    {
        FrmLogisticsRuleDetailViewModel _frmLogisticsRuleDetailViewModel;

        void _frmLogisticsRuleDetailViewModel_RequestClose()
        {
            // Setting DialogResult on a dialog shown modally closes it and returns true to the
            // caller.
            this.DialogResult = true;
        }
        public FrmLogisticsRuleDetailView(ShopType shopType, LogisticsRule rule = null)
        {
            InitializeComponent();
            _frmLogisticsRuleDetailViewModel = new FrmLogisticsRuleDetailViewModel(this.Dispatcher, shopType, rule);
            _frmLogisticsRuleDetailViewModel.RequestClose += _frmLogisticsRuleDetailViewModel_RequestClose;
            this.DataContext = _frmLogisticsRuleDetailViewModel;
        }
    }
}
