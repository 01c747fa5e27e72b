/*
 * Turns a selected ONLINE_SHOP into navigation of the Prism region "MenuRegion" to a view named by
 * the shop's SHOP_ID, then announces success on the event aggregator. Execute registers
 * UserControl1 in the Unity container under that name as a container-controlled singleton on first
 * use, builds a relative Uri from the same string and requests navigation. NavigationCompleted
 * publishes NavigationCompletedEvent with "DHGate" only when navigation succeeds.
 */
using System;
using System.Windows.Input;
using JSON.GTA.DHGate.ViewModels;
using JSON.GTA.Infrastructure.Events;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;
using JSON.GTA.Entity;
using JSON.GTA.DHGate.Views;
using JSON.GTA.Infrastructure;

namespace JSON.GTA.DHGate.Commands
{
    public class ShowModuleBViewCommand : ICommand
    {
        ModuleATaskButtonViewModel m_ViewModel;

        public ShowModuleBViewCommand(ModuleATaskButtonViewModel viewModel)
        {
            m_ViewModel = viewModel;
        }

        #region ICommand Members
        public bool CanExecute(object parameter)
        {
            // Always enabled; a null or non-shop parameter reaches Execute, which then does
            // nothing.
            return true;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }


        public void Execute(object parameter)
        {
            var onlineShop = parameter as ONLINE_SHOP;
            if (onlineShop != null)
            {
                IRegionManager _RegionManager = ServiceLocator.Current.GetInstance<IRegionManager>();
                IUnityContainer _UnityContainer = ServiceLocator.Current.GetInstance<IUnityContainer>();

                // The same string is both the registration name and the navigation Uri, so they
                // always match; e.g. SHOP_ID 15 registers "15" and navigates to "15".
                string userControlName = onlineShop.SHOP_ID.ToString();

                if (!_UnityContainer.IsRegistered<object>(userControlName))
                {
                    _UnityContainer.RegisterType<object, UserControl1>(userControlName, new ContainerControlledLifetimeManager());
                }

                Uri viewUri = new Uri(userControlName, UriKind.Relative);

                _RegionManager.RequestNavigate("MenuRegion", viewUri, NavigationCompleted);
            }
        }

        private void NavigationCompleted(NavigationResult result)
        {
            // Result is a nullable bool, so false or null publishes nothing.
            if (result.Result == true)
            {
                IEventAggregator _EventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
                NavigationCompletedEvent _NavigationCompletedEvent = _EventAggregator.GetEvent<NavigationCompletedEvent>();
                _NavigationCompletedEvent.Publish("DHGate");
            }
        }
        #endregion
    }
}
