/*
 * The view model for the Wish platform entry. It exposes the enter-platform and settings commands
 * and an IsChecked flag. When it is built, it creates both commands and clears IsChecked. It then
 * subscribes on the UI thread to NavigationCompletedEvent, so that a navigation announced by any
 * publisher other than "Wish" unchecks this entry.
 */
using System;
using System.Windows.Input;
using JSON.GTA.Infrastructure;
using JSON.GTA.Wish.Commands;
using Microsoft.Practices.Prism.Events;
using JSON.GTA.Infrastructure.Events;
using Microsoft.Practices.ServiceLocation;

namespace JSON.GTA.Wish.ViewModels
{
    public class WishPlatformViewModel : ViewModelBase
    {
        public WishPlatformViewModel()
            : base()
        {
            Initialize();
        }

        private void Initialize()
        {
            IntoPlatform = new IntoPlatformCommand(this);
            SettingCMD = new SettingCommand(this);

            // IsChecked starts false, which also raises the changing and changed notifications
            // once.
            this.IsChecked = false;

            IEventAggregator EventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
            NavigationCompletedEvent navEvt = EventAggregator.GetEvent<NavigationCompletedEvent>();
            // ThreadOption.UIThread delivers the handler on the UI thread, so setting the bound
            // IsChecked from it is done on that thread.
            navEvt.Subscribe(OnNavigationCompleted, ThreadOption.UIThread);
        }

        private void OnNavigationCompleted(string publisher)
        {
            // The comparison ignores case, so "wish" also counts as this platform's own event and
            // leaves IsChecked unchanged.
            if (string.Compare(publisher, "Wish", true) == 0)
            {
                return;
            }
            // Any other publisher's navigation clears the check, so only the platform that
            // navigated last stays selected.
            this.IsChecked = false;

        }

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
        /// The property is nullable, which allows a three-state binding. The setter raises both
        /// notifications on every assignment, even when the value does not change.
        /// </summary>
        public bool? IsChecked
        {
            get
            {
                return p_IsChecked;
            }
            set
            {
                RaisePropertyChangingEvent("IsChecked");
                p_IsChecked = value;
                RaisePropertyChangedEvent("IsChecked");
            }
        }
    }
}
