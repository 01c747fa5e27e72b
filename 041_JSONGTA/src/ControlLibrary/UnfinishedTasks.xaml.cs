/*
 * A modal list of tasks left unfinished, each carrying its item and the callbacks that continue,
 * delete or view it. The buttons find their task through their Tag. Continuing or deleting runs
 * the callback and removes the task only if the callback doesn't throw, and the window closes once
 * the list is empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 上次未完成的任务：每项可继续执行、查看或删除；继续或删除后从列表中去掉
    /// </summary>
    public partial class UnfinishedTasks : BaseWindow
    {
        private readonly ObservableCollection<TaskData> _tasks;

        private UnfinishedTasks(IEnumerable<TaskData> tasks)
        {
            InitializeComponent();
            // The tasks are copied into an observable collection so that removals show in the list
            // at once.
            taskList.ItemsSource = _tasks = new ObservableCollection<TaskData>(tasks);
        }

        public static void ShowDialog(List<TaskData> tasks)
        {
            // The window is owned by the main window and shown modally, so the call returns only
            // after it closes.
            new UnfinishedTasks(tasks) { Owner = Application.Current.MainWindow }.ShowDialog();
        }

        private void Execute_Click(object sender, RoutedEventArgs e)
        {
            Run(sender, data => data.Execute);
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            Run(sender, data => data.Delete);
        }

        private void View_Click(object sender, RoutedEventArgs e)
        {
            // Viewing doesn't remove the task from the list.
            var data = (TaskData)((FrameworkElement)sender).Tag;
            data.View(data.Item);
        }

        private void Run(object sender, Func<TaskData, Action<object>> action)
        {
            var data = (TaskData)((FrameworkElement)sender).Tag;
            try
            {
                // action picks the callback (Execute or Delete), which is then called with the
                // task's item; if it throws, the task stays and its message is shown.
                action(data)(data.Item);
                _tasks.Remove(data);
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
            }
            // This check also runs after the catch, so the window closes once the last task is
            // gone.
            if (_tasks.Count == 0)
                Close();
        }

        public class TaskData
        {
            public TaskData(string title, DateTime createTime, object item, Action<object> execute, Action<object> delete, Action<object> view)
            {
                Title = title;
                CreateTime = createTime;
                Item = item;
                Execute = execute;
                Delete = delete;
                View = view;
            }

            public string Title { get; private set; }

            public DateTime CreateTime { get; private set; }

            public object Item { get; private set; }

            public Action<object> Execute { get; private set; }

            public Action<object> Delete { get; private set; }

            /// <summary>
            /// null: the task can't be viewed
            /// </summary>
            public Action<object> View { get; private set; }

            public Visibility ViewVisibility
            {
                get { return View == null ? Visibility.Collapsed : Visibility.Visible; }
            }
        }
    }
}
