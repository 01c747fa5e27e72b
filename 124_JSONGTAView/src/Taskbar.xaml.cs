/*
 * Window that lists the task engine's GTATask items and lets the user act on them. Two settings
 * are kept in files: the "show only unfinished" check box in TaskEngine.StatusConfig and the task
 * count text in TaskEngine.TaskConfig. The check box decides which of two filter predicates the
 * list view uses. Whenever the item generator changes, the first visible row is selected again,
 * but only after the window has loaded. Static RelayCommands run the per-task actions; most of
 * them ask for confirmation first and then call the matching GTATask method.
 */
namespace JSON.GTA.View
{
    using JSON.GTA.Commands;
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.Tasks;
    using JSON.GTA.Utilities;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Taskbar.xaml 的交互逻辑
    /// </summary>
    public partial class Taskbar : BaseWindow
    {
        /// <summary>
        /// Index 0 keeps only tasks that are neither Finished nor Stopped; index 1 keeps every
        /// GTATask. Both hide any item that is not a GTATask.
        /// </summary>
        Predicate<object>[] Filters =
        {
        item => (item is GTATask) && ((GTATask)item).State != TaskState.Finished && !(((GTATask)item).State == TaskState.Stopped),
        item => (item is GTATask)
        };

        /// <summary>
        /// 初始化 <see cref="Taskbar"/> 类的新实例
        /// </summary>
        public Taskbar()
        {
            this.InitializeComponent();
            // Must run before IsSelectclick, which writes the check box state back to the file; in
            // the other order the default unchecked state would overwrite the saved value.
            this.ReadStatusConfig();
            // The generator raises StatusChanged each time containers are regenerated, for example
            // after a filter or sort change, so the first-row selection is reapplied each time.
            this.listView.ItemContainerGenerator.StatusChanged += this.ItemContainerGenerator_StatusChanged;
            // Sorts on the items' TaskStatus property, highest first, so row 0 is whatever sorts
            // top under this order and the current filter.
            this.listView.Items.SortDescriptions.Add(new SortDescription("TaskStatus", ListSortDirection.Descending));
            this.IsSelectclick();
            this.ReadTaskConfig();
        }

        /// <summary>
        /// 处理任务数量的读取
        /// </summary>
        public void ReadTaskConfig()
        {
            if (File.Exists(TaskEngine.TaskConfig))
            {
                int i;
                if (int.TryParse(File.ReadAllText(TaskEngine.TaskConfig), out i))
                {
                    // Readings above 60 are capped for display only, so a file holding "75" shows
                    // "60". Zero or negative numbers pass through unchanged. A missing or
                    // unparsable file gives "8".
                    this.TaskConfig.Text = i >= 60 ? "60" : i.ToString();
                } else
                {
                    this.TaskConfig.Text = "8";
                }
            } else
            {
                this.TaskConfig.Text = "8";
            }
        }

        /// <summary>
        /// 处理选中状态的读取
        /// </summary>
        public void ReadStatusConfig()
        {
            if (File.Exists(TaskEngine.StatusConfig))
            {
                bool _status;
                // IsSelectclick writes bool?.ToString(), which is "True", "False", or an empty
                // string for null; bool.TryParse accepts the first two, and the empty string falls
                // back to unchecked.
                if (bool.TryParse(File.ReadAllText(TaskEngine.StatusConfig), out _status))
                {
                    this.StatusConfig.IsChecked = _status;
                } else
                {
                    this.StatusConfig.IsChecked = false;
                }
            } else
            {
                this.StatusConfig.IsChecked = false;
            }
        }

        private void Refresh()
        {
        }

        private void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            SetListViewSelection();
        }

        private void SetListViewSelection()
        {
            // Clears every generated container. ContainerFromIndex returns null for rows that have
            // not been generated yet, so those rows are skipped.
            for (int i = 0; i < this.listView.Items.Count; i++)
            {
                ListViewItem item = this.listView.ItemContainerGenerator.ContainerFromIndex(i) as ListViewItem;
                if (item != null && !this.isFirst)
                {
                    item.IsSelected = false;
                }
            }
            ListViewItem currentItem = this.listView.ItemContainerGenerator.ContainerFromIndex(0) as ListViewItem;
            // While isFirst is still true, before Loaded, the method changes nothing, so early
            // generator events leave the selection alone.
            if (currentItem != null && !this.isFirst)
            {
                currentItem.IsSelected = true;
            }
        }

        private void category_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
        }

        #region Commands

        private static void FailureDetailsTask_Executed(GTATask obj)
        {
            obj.OnTFailureDetailsClick();
        }

        /// <summary>
        /// 暂停
        /// </summary>
        public static readonly RelayCommand<GTATask> PauseTask = new RelayCommand<GTATask>((parameter) =>
        {
            // Each of these commands runs the task operation only when the user confirms the
            // prompt; declining does nothing.
            if (MessageBoxHelper.Confirm(Confirms.PauseTaskMessage))
            {
                parameter.Pause();
            }
        }, null);

        /// <summary>
        /// 继续
        /// </summary>
        public static readonly RelayCommand<GTATask> ContinueTask = new RelayCommand<GTATask>((parameter) =>
        {
            if (MessageBoxHelper.Confirm(Confirms.ContinueTaskMessage))
            {
                parameter.Continue();
            }
        }, null);

        /// <summary>
        /// 停止
        /// </summary>
        public static readonly RelayCommand<GTATask> StopTask = new RelayCommand<GTATask>((parameter) =>
        {
            if (MessageBoxHelper.Confirm(Confirms.StopTaskMessage))
            {
                parameter.Stop(false);
            }
        }, null);

        /// <summary>
        /// 重新执行
        /// </summary>
        public static readonly RelayCommand<GTATask> RestartTask = new RelayCommand<GTATask>((parameter) =>
        {
            if (MessageBoxHelper.Confirm(Confirms.RestartTaskMessage))
            {
                parameter.Restart();
            }
        }, null);

        /// <summary>
        /// 移除
        /// </summary>
        public static readonly RelayCommand<GTATask> RemoveTask = new RelayCommand<GTATask>(RemoveTaskExecuted, null);

        /// <summary>
        /// 移除所有
        /// </summary>
        public static readonly RelayCommandNoParameter RemoveAllFinishTask = new RelayCommandNoParameter(RemoveAllFinishTaskExecuted, null);

        /// <summary>
        /// 点击
        /// </summary>
        public static readonly RelayCommand<GTATask> ClickTask = new RelayCommand<GTATask>(ClickTaskExecuted, null);

        /// <summary>
        /// 复制
        /// </summary>
        public static readonly RelayCommand<GTATask> CopyTask = new RelayCommand<GTATask>(CopyTask_Executed, CopyTask_CanExecute);

        /// <summary>
        /// 失败详情
        /// </summary>
        public static readonly RelayCommand<GTATask> FailureDetailsTask = new RelayCommand<GTATask>(FailureDetailsTask_Executed, null);

        /// <summary>
        /// 处理移除任务命令
        /// </summary>
        /// <param name="task"></param>
        private static void RemoveTaskExecuted(GTATask task)
        {
            if (MessageBoxHelper.Confirm(Confirms.DeleteTaskMessage))
            {
                task.Remove();
            }
        }

        /// <summary>
        /// 点击任务
        /// </summary>
        /// <param name="task"></param>
        private static void ClickTaskExecuted(GTATask task)
        {
            task.OnTaskClick();
        }

        /// <summary>
        /// 移除所有已完成的任务
        /// </summary>
        private static void RemoveAllFinishTaskExecuted()
        {
            // ToArray takes a snapshot before the loop so that Remove calls do not change the
            // sequence being enumerated. Unlike RemoveTask, this asks for no confirmation.
            foreach (GTATask task in TaskEngine.Tasks.Where(task => task.State == TaskState.Finished).ToArray())
            {
                task.Remove();
            }
        }
        #endregion
        /// <summary>
        /// 复制任务消息
        /// </summary>
        /// <param name="task"></param>
        private static void CopyTask_Executed(GTATask task)
        {
            // SetText reports success as a bool, and the user is told either way.
            if (ClipboardUtility.SetText(task.Message))
            {
                MessageBoxHelper.ShowMessage(Lang.CopyTaskSucceedMessage);
            } else
            {
                MessageBoxHelper.ShowMessage(Lang.CopyTaskFailMessage);
            }
        }

        private static bool CopyTask_CanExecute(GTATask task)
        {
            // Disables the copy command when the task has no message (null or empty).
            return !string.IsNullOrEmpty(task.Message);
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Turns on SetListViewSelection and then applies it once, because the generator may
            // already have finished before the window loaded.
            this.isFirst = false;
            this.SetListViewSelection();
        }

        private void tb_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Matches any character other than a digit, '.' or '-'; a match marks the input as
            // handled, which blocks it. Typing "a" is rejected and "5" is accepted.
            System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex("[^0-9.-]+");
            e.Handled = re.IsMatch(e.Text);
        }

        private void TaskConfig_TextChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                // Convert.ToInt64 throws on text such as "1.5" or "-", and the catch shows that
                // message. "0" shows the minimum message, while "12" is written to the file. The
                // 60 cap applies only when the file is read back.
                if (!string.IsNullOrWhiteSpace(TaskConfig.Text) && Convert.ToInt64(TaskConfig.Text) > 0)
                {
                    File.WriteAllText(TaskEngine.TaskConfig, this.TaskConfig.Text);
                } else
                {
                    MessageBoxHelper.ShowMessage("任务数最小为1");
                }
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// Stays true until BaseWindow_Loaded, so the selection logic stays inactive during
        /// construction.
        /// </summary>
        private bool isFirst = true;
        private void IsSelectclick()
        {
            // Saves the check state on every call, including the first call from the constructor.
            File.WriteAllText(TaskEngine.StatusConfig, this.StatusConfig.IsChecked.ToString());
            if (this.StatusConfig.IsChecked == true)
            {
                if (this.listView != null)
                {
                    this.listView.Items.Filter = this.Filters[0];
                }
            } else
            {
                // Shows every task when the box is unchecked or its state is null.
                this.listView.Items.Filter = this.Filters[1];
            }
        }

        private void IsSelect_Click(object sender, RoutedEventArgs e)
        {
            IsSelectclick();
        }
    }
}
