/*
 * Dialog for adding or changing a scheduled task. The constructor loads every ITaskSchedule kind
 * from the *.Schedules.exe files beside the program. When editing, it preselects the kind whose
 * ExeFile matches the task's first exec action and locks kind and name. On OK, the kind's settings
 * are written to Schedules\<name>.txt, and a task in the GTA folder runs ExeFile with that file's
 * quoted path, starting today at the chosen time. AddTask and EditTask open the dialog modally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using JSON.Libraries.TaskService.Core;

namespace JSON.GTA.Plugins.TaskSchedule
{
    /// <summary>
    /// 添加、修改计划任务：选任务的种类和每天执行的时间，由种类配置任务设置文件，交给系统的任务计划程序（“GTA”文件夹）
    /// </summary>
    public partial class Edit
    {
        /// <summary>
        /// Task being edited, or null when adding; it is passed to the kind's Config.
        /// </summary>
        private readonly Task _task;

        private Edit(Task task)
        {
            InitializeComponent();
            _task = task;
            List<ITaskSchedule> schedules = LoadSchedules();
            kinds.ItemsSource = schedules;
            // Selects the first kind by default. When editing, the selection is replaced and is
            // cleared if no kind matches the action path.
            kinds.SelectedIndex = 0;
            if (task != null)
            {
                ExecAction action = task.Definition.Actions.OfType<ExecAction>().FirstOrDefault();
                kinds.SelectedItem = schedules.FirstOrDefault(s => action != null && string.Equals(s.ExeFile, action.Path, StringComparison.OrdinalIgnoreCase));
                // Locked because the name identifies both the registered task and its settings
                // file.
                kinds.IsEnabled = taskName.IsEnabled = false;
                taskName.Text = task.Name;
            }
        }

        public static bool AddTask(Window owner)
        {
            // ShowDialog returns bool?; only an explicit true counts, so closing the window
            // returns false.
            return new Edit(null) { Owner = owner }.ShowDialog() == true;
        }

        public static bool EditTask(Window owner, Task task)
        {
            if (task == null)
            {
                MessageBoxHelper.ShowMessage(RSPlugins.NoSelectTaskMessage);
                return false;
            }
            return new Edit(task) { Owner = owner }.ShowDialog() == true;
        }

        /// <summary>
        /// 程序文件夹中的计划任务程序（*.Schedules.exe）里实现 ITaskSchedule 的类：任务执行时启动的就是它们的 ExeFile
        /// </summary>
        internal static List<ITaskSchedule> LoadSchedules()
        {
            // Instantiates each concrete ITaskSchedule type with its parameterless constructor;
            // !IsAbstract also excludes the interface itself. A file that fails to load, or a type
            // without such a constructor, throws out of the whole call.
            return Directory.GetFiles(AppUtility.ExecPath, "*.Schedules.exe")
                .SelectMany(f => Assembly.LoadFrom(f).GetTypes())
                .Where(t => typeof(ITaskSchedule).IsAssignableFrom(t) && !t.IsAbstract)
                .Select(t => (ITaskSchedule)Activator.CreateInstance(t))
                .ToList();
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            ITaskSchedule schedule = kinds.SelectedItem as ITaskSchedule;
            TimeSpan time;
            // Needs a kind, a non-blank name and a time TimeSpan can parse, such as "08:30" for 8
            // h 30 min.
            if (schedule == null || string.IsNullOrWhiteSpace(taskName.Text) || !TimeSpan.TryParse(runTime.Text, out time))
            {
                MessageBoxHelper.ShowMessage(RSPlugins.NoSelectTaskMessage);
                return;
            }
            // Kinds without configuration get an empty settings file. A null from Config returns
            // with nothing written and the dialog still open, so Config can cancel.
            string settings = schedule.HasConfig ? schedule.Config(_task) : string.Empty;
            if (settings == null)
            {
                return;
            }
            string name = taskName.Text.Trim();
            // The trimmed task name becomes the file name, so editing rewrites the same file.
            string file = Path.Combine(AppUtility.ExecPath, "Schedules", name + ".txt");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, settings);
            TaskService service = TaskService.EnsureInstance();
            TaskFolder folder;
            try
            {
                // GetFolder throws FileNotFoundException while GTA does not exist, and the folder
                // is then created under the root.
                folder = service.GetFolder("GTA");
            }
            catch (FileNotFoundException)
            {
                folder = service.RootFolder.CreateFolder("GTA", null);
            }
            // The quotes keep a file path with spaces as one argument. The start time is today
            // plus the chosen time, so 08:30 gives today at 08:30.
            folder.RegisterTask(name, schedule.ExeFile, "\"" + file + "\"", DateTime.Today.Add(time));
            // Setting DialogResult closes the dialog and makes ShowDialog return true.
            DialogResult = true;
        }
    }
}
