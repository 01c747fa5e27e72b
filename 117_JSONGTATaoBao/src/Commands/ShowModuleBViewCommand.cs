/*
 * Switches the "MenuRegion" region to a per-shop view when a shop object is passed as the command
 * parameter. Execute registers a UserControl1 in the Unity container under the shop's id the first
 * time that id is seen, then asks Prism to navigate using that id as a relative Uri. On a
 * successful navigation, NavigationCompleted publishes "TaoBao" through NavigationCompletedEvent
 * so subscribers can tell which platform was shown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;
using JSON.GTA.TaoBao.Views;
using Microsoft.Practices.Unity;
using JSON.GTA.TaoBao.ViewModels;
using JSON.GTA.Infrastructure.Events;
using Microsoft.Practices.Prism.Events;
using JSON.GTA.Infrastructure;
using JSON.GTA.Entity;

namespace JSON.GTA.TaoBao.Commands
{
    /// <summary>
    /// 跳转命令，跳转到所选店铺对应的视图
    /// </summary>
    public class ShowModuleBViewCommand : ICommand
    {
        private ModuleATaskButtonViewModel m_ViewModel;
        public ShowModuleBViewCommand(ModuleATaskButtonViewModel viewModel)
        {
            m_ViewModel = viewModel;
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Forwards subscriptions to WPF's CommandManager.RequerySuggested, so bound controls
        /// re-query CanExecute whenever WPF suggests it.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
        public void Execute(object parameter)
        {
            // Any parameter that is not an ONLINE_SHOP, including null, makes Execute do nothing.
            var shop = parameter as ONLINE_SHOP;
            if (shop != null)
            {
                var regionManager = ServiceLocator.Current.GetInstance<IRegionManager>();
                var container = ServiceLocator.Current.GetInstance<IUnityContainer>();
                var regionname = shop.SHOP_ID.ToString();
                // Registration happens once per shop id; the container-controlled lifetime makes
                // later resolves for, say, id 42 return the same UserControl1 instance registered
                // under "42".
                if (!container.IsRegistered<object>(regionname))
                {                    
                    container.RegisterType<object, UserControl1>(regionname
                        , new ContainerControlledLifetimeManager()
                        , new InjectionMember[] { });
                }
                // Prism resolves the navigation target by this name, so the relative Uri "42" maps
                // to the object registered above.
                var uri = new global::System.Uri(regionname, global::System.UriKind.Relative);
                //点击的时候，将显示的界面切换过来
                regionManager.RequestNavigate("MenuRegion", uri, NavigationCompleted);
            }

        }

        private void NavigationCompleted(NavigationResult result)
        {
            // Publishing only follows a navigation whose Result is true; false or null results
            // return early.
            if (!result.Result.GetValueOrDefault() || !result.Result.HasValue)
            {
                return;
            }
            var eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
            NavigationCompletedEvent navigationcompletedevent = eventAggregator.GetEvent<NavigationCompletedEvent>();
            // This string matches CommonData.PlatformName, which the task-button view model
            // compares against to decide whether to stay checked.
            navigationcompletedevent.Publish("TaoBao");
        }
    }
}
