/*
 * Interfaces for toolbar menu items: IToolMenu joins property-change notification, WPF ICommand
 * and ITool's Name, and adds events for the can-execute check, for execution and for a callback
 * after execution.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary.Editor
{
    /// <summary>
    /// 工具项
    /// </summary>
    public interface ITool
    {
        string Name { get; }
    }
    /// <summary>
    /// 工具项的视图
    /// </summary>
    interface IKey
    {
        string DataTemplateKey { get; }
    }
    /// <summary>
    /// 工具菜单接口
    /// </summary>
    public interface IToolMenu : INotifyPropertyChanged, System.Windows.Input.ICommand, ITool
    {
        event EventHandler<CanExecuteEventArgs> CanExecuted;
        event EventHandler<ExecuteEventArgs> Executed;
        event EventHandler ExecutedCallback;
        void OnCanExecuteChanged();
        bool IsEnabled { get; set; }  
        string ToolTip { get; }
        string CommandName { get; }
    }
    /// <summary>
    /// With no access modifier, IParameter is internal to its assembly, as IKey is, while the other
    /// interfaces here are public.
    /// </summary>
    interface IParameter
    {
        object Value { get; }
    }
    /// <summary>
    /// 支持查询的菜单
    /// </summary>
    public interface IToolMenuQuery
    {
        /// <summary>
        /// 查询
        /// </summary>
        void OnQuery();
        /// <summary>
        /// 查询事件
        /// </summary>
        event EventHandler<QueryEventArgs> Query;
    }
}
