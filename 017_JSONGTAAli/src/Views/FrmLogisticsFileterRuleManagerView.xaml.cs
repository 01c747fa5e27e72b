/*
 * Window that lists the logistics rules of one shop type. A LogisticsFileterRuleManagerViewModel
 * is the DataContext and holds the selected rule. Adding and editing are handed to callbacks from
 * the creator. Enabling, disabling and refreshing go through the view model, and each successful
 * change reloads all rules.
 */
using System;
using System.Windows;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 物流规则管理窗口：新增与编辑交给打开者（它们打开规则明细窗口，保存后调用 UpdateAllLogisticsRules）
    /// </summary>
    public partial class FrmLogisticsFileterRuleManagerView : BaseWindow
    {
        private readonly LogisticsFileterRuleManagerViewModel _viewModel;
        private readonly Action<LogisticsFileterRuleManagerViewModel> _add;
        /// <summary>
        /// Both callbacks receive the view model so the creator can refresh it after saving. They
        /// are called without a null check, so the constructor must be given non-null actions.
        /// </summary>
        private readonly Action<LogisticsFileterRuleManagerViewModel, LogisticsRule> _edit;

        public FrmLogisticsFileterRuleManagerView(ShopType shopType, Action<LogisticsFileterRuleManagerViewModel> add, Action<LogisticsFileterRuleManagerViewModel, LogisticsRule> edit)
        {
            InitializeComponent();
            _add = add;
            _edit = edit;
            DataContext = _viewModel = new LogisticsFileterRuleManagerViewModel(shopType);
        }

        /// <summary>
        /// Shared guard for edit, enable and disable. When nothing is selected it shows the
        /// no-selection message and returns false.
        /// </summary>
        private bool CheckIsSelected()
        {
            if (_viewModel.SelectedRule != null)
            {
                return true;
            }
            MessageBoxHelper.ShowMessage(lang.NoSelectItemsMessage);
            return false;
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            _add(_viewModel);
        }

        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
                _edit(_viewModel, _viewModel.SelectedRule);
            }
        }

        private void Enable_Click(object sender, RoutedEventArgs e)
        {
            SetEnabled(true);
        }

        private void Disable_Click(object sender, RoutedEventArgs e)
        {
            SetEnabled(false);
        }

        private void SetEnabled(bool isEnabled)
        {
            if (CheckIsSelected())
            {
                // Reloads only after a successful save; on failure the list stays as it is and an
                // error is shown.
                if (_viewModel.SetEnabled(_viewModel.SelectedRule, isEnabled))
                {
                    _viewModel.UpdateAllLogisticsRules();
                }
                else
                {
                    MessageBoxHelper.ShowMessage("规则保存失败");
                }
            }
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.UpdateAllLogisticsRules();
        }
    }
}
