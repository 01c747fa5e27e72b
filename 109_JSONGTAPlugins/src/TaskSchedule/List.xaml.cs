/*
 * Code-behind for a window that lists scheduled tasks under the "GTA" folder of the task service.
 * A nested ViewModel keeps the tasks whose first action runs a program with a settings-file
 * argument. It copies "key:value" lines from that file into each task's definition properties and
 * exposes the tasks through Tasks with change notification. Button handlers add, edit or delete a
 * task and then reload the list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JSON.Libraries.TaskService.Core;
using System.ComponentModel;
using JSON.Libraries.TaskService.Extension;
using JSON.GTA.Service;
using JSON.GTA.Tasks;
using Microsoft.Win32;
using JSON.GTA.BLL;
using JSON.GTA.Verification;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;

namespace JSON.GTA.Plugins.TaskSchedule
{
    public partial class List
    {
        class ViewModel : INotifyPropertyChanged
        {
            private TaskService taskService;
            private IList<Task> _tasks;

            public ViewModel()
            {
                taskService = TaskService.EnsureInstance();
                // Loads the list at once, so the window has data as soon as it becomes the
                // DataContext.
                Refresh();
            }

            public IList<Task> Tasks
            {
                get { return _tasks; }
                set
                {
                    // PropertyChanged is raised only when a different list reference is assigned.
                    if (_tasks != value)
                    {
                        _tasks = value;
                        OnPropertyChanged("Tasks");
                    }
                }
            }

            #region Implementation of INotifyPropertyChanged

            public event PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            #endregion

            public void Refresh()
            {
                TaskFolder folder = null;
                try
                {
                    // The catch shows that a missing folder surfaces as FileNotFoundException; it
                    // is created on first use so later lookups find it.
                    folder = taskService.GetFolder("GTA");
                }
                catch (FileNotFoundException)
                {
                    folder = taskService.RootFolder.CreateFolder("GTA", null);
                }
                // The delegate returns true to keep a task and false to leave it out of the list.
                this.Tasks = TaskServiceExtent.GetAllTasks(taskService, folder.Path, delegate(Task task, string foldername)
                        {
                            if (task.Definition.Actions.Count > 0 && task.Definition.Actions[0].ActionType == TaskActionType.Execute)
                            {
                                ExecAction action = task.Definition.Actions[0] as ExecAction;
                                if (!string.IsNullOrEmpty(action.Arguments))
                                {
                                    // Quotes are stripped so that a quoted argument becomes a
                                    // plain path. A task whose settings file no longer exists is
                                    // left out.
                                    string path = action.Arguments.Replace("\"", "");
                                    if (!File.Exists(path))
                                    {
                                        return false;
                                    }
                                    string[] settings = File.ReadAllLines(path);

                                    foreach (string item in settings)
                                    {
                                        if (string.IsNullOrEmpty(item))
                                        {
                                            // Reading stops at the first empty line, so any lines
                                            // after a blank one are ignored.
                                            break;
                                        }
                                        string[] keys = item.Split(':');
                                        // Only lines with exactly one colon are used: "Shop:12"
                                        // adds key "Shop" with value "12", while "a:b:c" or a line
                                        // with no colon is skipped.
                                        if (keys.Length == 2)
                                        {
                                            task.Definition.Properties.Add(keys[0], keys[1]);
                                        }
                                    }
                                    return true;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            return false;
                        });
            }

            /// <summary>
            /// A null task only shows a message. Otherwise, after the user confirms, the task is
            /// deleted by name from the "GTA" folder and the list is reloaded.
            /// </summary>
            public void Delete(Task task)
            {
                if (task == null)
                {
                    MessageBoxHelper.ShowMessage(RSPlugins.NoSelectTaskMessage);
                }
                else if (MessageBoxHelper.Confirm(string.Format(RSPlugins.ConfirmDeleteTaskFormat, task.Name)))
                {
                    TaskFolder folder = taskService.GetFolder("GTA");
                    folder.DeleteTask(task.Name);
                    Refresh();
                }
            }
        }

        private ViewModel _viewModel;

        public List()
        {
            InitializeComponent();
            this.DataContext = _viewModel = new ViewModel();
        }

        private void Add_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Reloads only when the editor reports that a task was added.
            if (Edit.AddTask(this))
            {
                _viewModel.Refresh();
            }
        }

        private void Refresh_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            _viewModel.Refresh();
        }

        private void Edit_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Each row's button carries its Task in Tag, so the edit acts on the row that was
            // clicked.
            if (Edit.EditTask(this, (sender as ImageButton).Tag as Task))
            {
                _viewModel.Refresh();
            }
        }

        private void Delete_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            _viewModel.Delete((sender as ImageButton).Tag as Task);
        }
    }
}
