/*
 * Opens the shop settings dialog, ShopOption, modally for the shop passed as the command
 * parameter.
 */
using System;
using System.Windows.Input;
using JSON.GTA.Entity;
using JSON.GTA.Wish.Views;
using JSON.GTA.Wish.ViewModels;

namespace JSON.GTA.Wish.Commands
{
    class SettingCommand : ICommand
    {
        WishPlatformViewModel m_ViewModel;
        public SettingCommand(WishPlatformViewModel viewModel)
        {
            m_ViewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// The CanExecuteChanged handlers are tied to CommandManager.RequerySuggested. CanExecute
        /// always returns true.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
            }

            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }

        public void Execute(object parameter)
        {
            // Any parameter that is not an ONLINE_SHOP gives null, and nothing is shown.
            ONLINE_SHOP shop = parameter as ONLINE_SHOP;
            if (shop != null)
            {
                ShopOption shopOption = new ShopOption((OnlineShop)shop);
                // ShowDialog blocks until the settings window closes, and its result is not read.
                shopOption.ShowDialog();
                shopOption = null;
            }
        }
    }
}
