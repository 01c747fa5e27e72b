/*
 * View model for a menu toggle button: it exposes the shop navigation command and an IsChecked
 * state that raises changing and changed notifications. The MEF constructor runs Initialize, which
 * creates the command, clears IsChecked and subscribes on the UI thread to
 * NavigationCompletedEvent. When a publisher other than "DHGate" reports completed navigation,
 * IsChecked is reset to false, so the button unchecks once another module takes the region.
 */
using System;
using System.ComponentModel.Composition;
using JSON.GTA.Infrastructure;
using System.Windows.Input;
using JSON.GTA.DHGate.Commands;
using JSON.GTA.Infrastructure.Events;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Prism.Events;

namespace JSON.GTA.DHGate.ViewModels
{
    [Export]
    public class ModuleATaskButtonViewModel : ViewModelBase
    {
        [ImportingConstructor]
        public ModuleATaskButtonViewModel()
        {
            this.Initialize();
        }

        public ICommand ShowModuleAView { get; set; }

        private Nullable<bool> p_IsChecked;
        public Nullable<bool> IsChecked
        {
            get { return p_IsChecked; }
            set
            {
                this.RaisePropertyChangingEvent("IsChecked");
                p_IsChecked = value;
                this.RaisePropertyChangedEvent("IsChecked");
            }
        }



        private void OnNavigationCompleted(string publisher)
        {
            // The comparison ignores case, so "dhgate" also counts as this module's own publisher
            // and leaves IsChecked unchanged.
            if (string.Compare(publisher, "DHGate", true) == 0) return;

            IsChecked = false;
        }


        private void Initialize()
        {
            this.ShowModuleAView = new ShowModuleBViewCommand(this);

            //初始化CheckBox/定义模块默认显示
            IsChecked = false;

            IEventAggregator _EventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
            NavigationCompletedEvent _NavigationCompletedEvent = _EventAggregator.GetEvent<NavigationCompletedEvent>();
            _NavigationCompletedEvent.Subscribe(OnNavigationCompleted, ThreadOption.UIThread);
        }
    }
}
