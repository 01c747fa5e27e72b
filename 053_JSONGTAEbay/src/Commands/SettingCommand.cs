/*
 * WPF command that, when executed with an ONLINE_SHOP as its parameter, opens a modal ShopOption
 * window for that shop; CanExecute always returns true.
 */
using System;
using System.Windows.Input;
using JSON.GTA.Ebay.ViewModels;
using JSON.GTA.Ebay.Views;
using JSON.GTA.Entity;

namespace JSON.GTA.Ebay.Commands
{
    public class SettingCommand : ICommand
    {
        private ModuleATaskButtonViewModel m_ViewModel;

        public SettingCommand(ModuleATaskButtonViewModel viewModel)
        {
            this.m_ViewModel = viewModel;
        }

        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Forwards subscriptions to CommandManager.RequerySuggested, so WPF re-queries CanExecute
        /// on its own input events instead of this class raising the event.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            ONLINE_SHOP shop = parameter as ONLINE_SHOP;
            // Any other parameter, including null, is ignored without error.
            if (shop != null)
            {
                //创建eBay选项窗体
                ShopOption view = new ShopOption(shop);
                view.ShowDialog();
                view = null;
            }
        }

        #endregion
    }
}
