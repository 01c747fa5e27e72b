/*
 * Opens the Ali shop options dialog. Execute casts the ONLINE_SHOP parameter to OnlineShop and
 * shows a modal ShopOption window for it, and any other parameter is ignored. CanExecute is always
 * true, and CanExecuteChanged is forwarded to CommandManager.RequerySuggested.
 */
using System;
using System.Windows.Input;
using JSON.GTA.Entity;
using JSON.GTA.Infrastructure;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using System.Windows;

namespace JSON.GTA.Ali.Commands
{
    public class SettingCommand:ICommand
    {
        JSON.GTA.Ali.ViewModel.AliPlatformViewModel m_ViewModel = null;
        public SettingCommand(JSON.GTA.Ali.ViewModel.AliPlatformViewModel viewModel)
        {
            m_ViewModel = viewModel;
        }
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            ONLINE_SHOP shop = parameter as ONLINE_SHOP;
            if (shop != null)
            {
                Views.ShopOption shopOption = new Views.ShopOption((OnlineShop)shop);
                // ShowDialog blocks until the user closes the window, so Execute returns only
                // after the settings are dismissed.
                shopOption.ShowDialog();
                shopOption = null;
            }
        }
    }
}
