using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Scheduler = Microsoft.Win32.TaskScheduler;

namespace JSON.Libraries.TaskService.Core
{
    /// <summary>
    /// 计划任务的种类（如定时下架产品）：由任务列表添加、配置，执行时启动 ExeFile
    /// </summary>
    public interface ITaskSchedule
    {
        Guid ScheduleId { get; }

        string TaskName { get; }

        /// <summary>
        /// 是否需要配置
        /// </summary>
        bool HasConfig { get; }

        /// <summary>
        /// 执行任务的程序
        /// </summary>
        string ExeFile { get; }

        /// <summary>
        /// 配置任务，返回写入任务设置文件的内容（每行“键:值”），取消时返回 null；editTask 为修改的任务
        /// </summary>
        string Config(Task editTask = null);
    }

    /// <summary>
    /// 系统的计划任务服务（交给 Windows 任务计划程序）
    /// </summary>
    public class TaskService
    {
        private static TaskService _instance;

        private TaskService()
        {
            Service = new Scheduler.TaskService();
        }

        public static TaskService EnsureInstance()
        {
            return _instance ?? (_instance = new TaskService());
        }

        internal Scheduler.TaskService Service { get; private set; }

        public TaskFolder RootFolder
        {
            get { return new TaskFolder(Service.RootFolder); }
        }

        /// <summary>
        /// 取得文件夹；不存在时抛出 FileNotFoundException
        /// </summary>
        public TaskFolder GetFolder(string folderName)
        {
            Scheduler.TaskFolder folder = Service.GetFolder(folderName);
            if (folder == null)
                throw new FileNotFoundException(folderName);
            return new TaskFolder(folder);
        }
    }

    /// <summary>
    /// 计划任务的文件夹
    /// </summary>
    public class TaskFolder
    {
        private readonly Scheduler.TaskFolder _folder;

        internal TaskFolder(Scheduler.TaskFolder folder)
        {
            _folder = folder;
        }

        public string Path
        {
            get { return _folder.Path; }
        }

        public IEnumerable<Task> Tasks
        {
            get { return _folder.Tasks.Select(t => new Task(t)).ToArray(); }
        }

        public IEnumerable<TaskFolder> SubFolders
        {
            get { return _folder.SubFolders.Select(f => new TaskFolder(f)).ToArray(); }
        }

        public TaskFolder CreateFolder(string subFolderName, string sddlForm)
        {
            return new TaskFolder(_folder.CreateFolder(subFolderName, sddlForm));
        }

        public void DeleteTask(string name)
        {
            _folder.DeleteTask(name);
        }

        /// <summary>
        /// 注册（或替换）每天 start 时刻运行 path arguments 的任务
        /// </summary>
        public void RegisterTask(string name, string path, string arguments, DateTime start)
        {
            Scheduler.TaskDefinition definition = _folder.TaskService.NewTask();
            definition.Triggers.Add(new Scheduler.DailyTrigger { StartBoundary = start });
            definition.Actions.Add(new Scheduler.ExecAction(path, arguments, System.IO.Path.GetDirectoryName(path)));
            _folder.RegisterTaskDefinition(name, definition);
        }
    }

    /// <summary>
    /// 一个计划任务
    /// </summary>
    public class Task
    {
        internal Task(Scheduler.Task task)
        {
            Name = task.Name;
            Definition = new TaskDefinition(task.Definition.Actions.Select(TaskAction.From));
        }

        public string Name { get; private set; }

        public TaskDefinition Definition { get; private set; }
    }

    /// <summary>
    /// 计划任务的内容：要执行的操作，及从任务设置文件读出的设置（Properties）
    /// </summary>
    public class TaskDefinition
    {
        internal TaskDefinition(IEnumerable<TaskAction> actions)
        {
            Actions = actions.ToList();
            Properties = new Dictionary<string, object>();
        }

        public IList<TaskAction> Actions { get; private set; }

        public IDictionary<string, object> Properties { get; private set; }
    }

    public enum TaskActionType
    {
        Execute,
        ComHandler,
        SendEMail,
        ShowMessage
    }

    /// <summary>
    /// 计划任务执行的操作
    /// </summary>
    public class TaskAction
    {
        public TaskActionType ActionType { get; protected set; }

        internal static TaskAction From(Scheduler.Action action)
        {
            var exec = action as Scheduler.ExecAction;
            if (exec != null)
                return new ExecAction(exec.Path, exec.Arguments);
            return new TaskAction { ActionType = (TaskActionType)(int)action.ActionType };
        }
    }

    /// <summary>
    /// 启动程序的操作
    /// </summary>
    public class ExecAction : TaskAction
    {
        public ExecAction(string path, string arguments)
        {
            ActionType = TaskActionType.Execute;
            Path = path;
            Arguments = arguments;
        }

        public string Path { get; private set; }

        public string Arguments { get; private set; }
    }
}

namespace JSON.Libraries.TaskService.Task
{
    /// <summary>
    /// 取计划任务时的筛选：返回 false 的任务不要
    /// </summary>
    public delegate bool TaskFilter(Core.Task task, string folderPath);
}

namespace JSON.Libraries.TaskService.Extension
{
    using JSON.Libraries.TaskService.Core;
    using JSON.Libraries.TaskService.Task;

    /// <summary>
    /// 计划任务执行前的检查
    /// </summary>
    public interface ITask
    {
        /// <summary>
        /// 检查任务的设置，不对时抛出异常
        /// </summary>
        void Validate();
    }

    public static class TaskServiceExtent
    {
        /// <summary>
        /// 取文件夹及其子文件夹中通过 filter 的任务
        /// </summary>
        public static IList<Core.Task> GetAllTasks(TaskService service, string folderPath, TaskFilter filter)
        {
            var result = new List<Core.Task>();
            Add(service.GetFolder(folderPath), filter, result);
            return result;
        }

        private static void Add(TaskFolder folder, TaskFilter filter, List<Core.Task> result)
        {
            result.AddRange(folder.Tasks.Where(t => filter == null || filter(t, folder.Path)));
            foreach (TaskFolder sub in folder.SubFolders)
                Add(sub, filter, result);
        }
    }
}
