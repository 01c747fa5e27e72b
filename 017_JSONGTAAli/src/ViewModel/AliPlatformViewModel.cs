/*
 * Backs the Ali platform entry with commands to enter the platform and open settings, plus a
 * tri-state IsChecked flag. On construction it subscribes to NavigationCompletedEvent on the UI
 * thread and clears IsChecked after any navigation whose publisher is not "Ali", compared
 * case-insensitively.
 */
using System;
using System.Windows.Input;
using JSON.GTA.Ali.Commands;
using JSON.GTA.Infrastructure;
using JSON.GTA.Infrastructure.Events;
using Microsoft.Practices.ServiceLocation;

namespace JSON.GTA.Ali.ViewModel
{
    /// <summary>
    /// 阿里巴巴工具平台
    /// </summary>
    public class AliPlatformViewModel : ViewModelBase
    {
        public AliPlatformViewModel()
        {
            Initialize();
        }

        public ICommand IntoPlatform{get;set;}

        public ICommand SettingCMD { get; set; }

        Nullable<bool> p_IsChecked;
        public Nullable<bool> IsChecked
        {
            get { return p_IsChecked; }
            // Raises the changing event before and the changed event after the assignment, even
            // when the value is the same.
            set { this.RaisePropertyChangingEvent("IsChecked"); p_IsChecked = value; this.RaisePropertyChangedEvent("IsChecked"); } 
        }


        private void OnNavigationCompleted(string publisher)
        {
            // A navigation published by "Ali" in any casing keeps the current checked state.
            if (String.Compare(publisher, "Ali", true) == 0) return;
            this.IsChecked = false;
        }

        private void Initialize()
        {
            this.IntoPlatform = new IntoPlatformCommand(this);
            this.SettingCMD = new SettingCommand(this);
            this.IsChecked = false;

            var eventAggregator = ServiceLocator.Current.GetInstance<Microsoft.Practices.Prism.Events.IEventAggregator>();
            NavigationCompletedEvent evt = eventAggregator.GetEvent<NavigationCompletedEvent>();
            evt.Subscribe(OnNavigationCompleted, Microsoft.Practices.Prism.Events.ThreadOption.UIThread);

            Type t=typeof(JSON.GTA.Ali.Converter.PruductPrice);//解决报表报错
            // Loads the assembly containing PruductPrice into the current domain by its full name.
            AppDomain.CurrentDomain.Load(t.Assembly.FullName);
        }
    }
}
