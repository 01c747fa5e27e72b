/*
 * The platform-entry view model exposes two commands, each built around this instance, and a
 * nullable IsChecked flag. During construction it subscribes to the shared
 * NavigationCompletedEvent. Whenever a publisher other than "Magento" reports completed
 * navigation, it clears IsChecked.
 */
using System;
using System.Windows.Input;
using JSON.GTA.Infrastructure;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Prism.Events;
using JSON.GTA.Infrastructure.Events;
using JSON.GTA.Magento.Commands;

namespace JSON.GTA.Magento.ViewModel
{
    public class MagentoPlatformViewModel : ViewModelBase
    {
        public MagentoPlatformViewModel()
        {
            Initialize();
        }

        #region 公共属性

        public ICommand IntoPlatform
        {
            get;
            set;
        }

        public ICommand SettingCMD
        {
            get;
            set;
        }

        private bool? p_IsChecked;

        /// <summary>
        /// Changing is raised before the field is written and Changed after it, even when the new
        /// value equals the old one.
        /// </summary>
        public bool? IsChecked
        {
            get { return this.p_IsChecked; }
            set 
            {
                this.RaisePropertyChangingEvent("IsChecked");
                this.p_IsChecked = value;
                this.RaisePropertyChangedEvent("IsChecked");
            }
        }


        #endregion

        #region 私有方法

        /// <summary>
        /// The comparison ignores case, so "magento" or "MAGENTO" also leave the flag untouched;
        /// any other publisher name, including null, resets it to false.
        /// </summary>
        private void OnNavigationCompleted(string publisher)
        {
            if (string.Compare(publisher, "Magento", true) == 0)
                return;
            this.IsChecked = false;
        }

        private void Initialize()
        {
            IntoPlatform = new IntoPlatformCommand(this);
            SettingCMD = new SettingCommand(this);
            // The flag starts false; nothing here ever sets it to true or to null.
            IsChecked = false;

            IEventAggregator eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
            NavigationCompletedEvent completedEvent = eventAggregator.GetEvent<NavigationCompletedEvent>();
            // UIThread delivery makes the IsChecked change, and its property events, run on the UI
            // thread that bindings expect.
            completedEvent.Subscribe(this.OnNavigationCompleted, ThreadOption.UIThread);
        }

        #endregion


    }
}
