/*
 * View model for the eBay task button. It exposes three commands, two of them separate
 * ShowModuleBViewCommand instances and one a SettingCommand, plus a nullable IsChecked flag. On
 * construction it subscribes to NavigationCompletedEvent on the UI thread. A publication from any
 * platform other than eBay clears IsChecked, while eBay's own publications leave it as it is.
 */
using System;
using System.Windows.Input;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Ebay.Commands;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Prism.Events;
using JSON.GTA.Infrastructure.Events;
using JSON.GTA.Infrastructure;
using System.ComponentModel.Composition;

namespace JSON.GTA.Ebay.ViewModels
{
    [Export]
    public class ModuleATaskButtonViewModel : JSON.GTA.Infrastructure.ViewModelBase
    {
        public ICommand IntoPlatform { get; set; }

        public ICommand SettingCMD { get; set; }

        public ICommand ShowModuleAView { get; set; }

        private Nullable<Boolean> p_IsChecked;
        public Nullable<Boolean> IsChecked
        {
            get
            {
                return p_IsChecked;
            }
            set
            {
                // The changing event fires before the value is stored and the changed event after,
                // even when the new value equals the old one.
                base.RaisePropertyChangingEvent("IsChecked");
                p_IsChecked = value;
                base.RaisePropertyChangedEvent("IsChecked");
            }
        }


        /// <summary>
        /// EbayModule also creates instances directly with new, and each instance subscribes to the
        /// event on its own.
        /// </summary>
        [ImportingConstructor]
        public ModuleATaskButtonViewModel()
        {
            Initialize();
        }


        private void OnNavigationCompleted(string publisher)
        {
            // The comparison ignores case, so "EBAY" also counts as this platform. Any other
            // publisher, including null, sets IsChecked to false.
            if (String.Compare(publisher, CommonData.PlatformName, true) == 0)
                return;
            else
                IsChecked = false;
        }
        private void Initialize()
        {

            ShowModuleAView = new ShowModuleBViewCommand(this);
            IntoPlatform = new ShowModuleBViewCommand(this);
            SettingCMD = new SettingCommand(this);
            IsChecked = false;

            //注册相应的Region事件
            var _eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
            var _navigationCompletedEvent = _eventAggregator.GetEvent<NavigationCompletedEvent>();
            // ThreadOption.UIThread delivers the handler on the UI thread, so the IsChecked change
            // notifications are raised there.
            _navigationCompletedEvent.Subscribe(OnNavigationCompleted, ThreadOption.UIThread);
        }


    }
}
