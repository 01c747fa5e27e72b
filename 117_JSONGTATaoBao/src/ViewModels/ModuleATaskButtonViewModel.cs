/*
 * Backs a platform task button by exposing the command that navigates to a shop view and a
 * nullable IsChecked flag for the button's selection state. Construction runs Initialize, which
 * creates the command bound to this instance, clears IsChecked and subscribes to
 * NavigationCompletedEvent on the UI thread. When another platform publishes a completed
 * navigation the flag is cleared, while a "TaoBao" publication leaves it as is.
 * ServiceLocator.Current must be set before the constructor runs.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Input;
using JSON.GTA.TaoBao.Commands;
using JSON.GTA.Infrastructure;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Prism.Events;
using JSON.GTA.Infrastructure.Events;

namespace JSON.GTA.TaoBao.ViewModels
{
    /// <summary>
    /// 任务按钮ViewModel
    /// </summary>
    [Export]
    public class ModuleATaskButtonViewModel : ViewModelBase
    {
        /// <summary>
        /// 依赖注入构造方法
        /// </summary>
        [ImportingConstructor]
        public ModuleATaskButtonViewModel()
        {
            Initialize();
        }

        #region 命令

        /// <summary>
        /// 显示第一个模块的默认界面
        /// </summary>
        public ICommand ShowModuleAView { get; set; } 
        #endregion

        #region  属性


        private bool? p_IsChecked;
        /// <summary>
        /// 是否被选中
        /// </summary>
        public bool? IsChecked
        {
            get { return p_IsChecked; }
            set
            {
                // Raises changing before the store and changed after it, even when the new value
                // equals the old one.
                this.RaisePropertyChangingEvent("IsChecked");
                p_IsChecked = value;
                this.RaisePropertyChangedEvent("IsChecked");
            }
        } 

        #endregion

        /// <summary>
        /// 在导航跳转完成之后事件
        /// </summary>
        /// <param name="publisher"></param>
        private void OnNavigationCompleted(string publisher)
        {
            // The comparison ignores case, so "taobao" also counts as this platform and keeps the
            // button checked.
            if (String.Compare(publisher,JSON.GTA.TaoBao.CommonData.PlatformName,true)==0)
            {
                return;
            }
            this.IsChecked = false;
        }


        /// <summary>
        /// 构造方法里已经执行，做初始化的工作
        /// </summary>
        private void Initialize()
        {
            this.ShowModuleAView = new ShowModuleBViewCommand(this);  
            IsChecked = false;
            var eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
            NavigationCompletedEvent navigationcompletedevent = eventAggregator.GetEvent<NavigationCompletedEvent>();
            // ThreadOption.UIThread makes the handler run on the UI thread, so setting IsChecked
            // updates bindings from the right thread.
            navigationcompletedevent.Subscribe(OnNavigationCompleted, ThreadOption.UIThread);


        }




    }
}
