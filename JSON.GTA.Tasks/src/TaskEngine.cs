/*
 * Keeps the program-wide list of background tasks and starts waiting ones in the order they were
 * added, up to a limit read from a settings file on every scheduling pass. AddTask puts a task
 * into the shared Tasks collection once, raises TaskAdded, then calls Schedule. Schedule counts
 * running tasks under a lock and starts as many ready ones as there are free slots.
 * OnTaskCompleted raises TaskCompleted, posting it to a given synchronization context when one is
 * supplied.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using JSON.GTA.ComponentModel;

namespace JSON.GTA.Tasks
{
    /// <summary>
    /// 任务栏中的任务
    /// </summary>
    public class GTATaskCollection : AsyncObservableCollection<GTATask>
    {
        public GTATaskCollection(SynchronizationContext context)
            : base(context)
        {
        }

        /// <summary>
        /// 按编号取任务；没有时返回 null
        /// </summary>
        public GTATask this[Guid taskId]
        {
            // Searches a snapshot taken by ToArray; if two tasks share an id, the first in list
            // order is returned.
            get { return this.ToArray().FirstOrDefault(t => t.TaskID == taskId); }
        }
    }

    /// <summary>
    /// 后台任务的排队执行：同时执行的任务数由任务栏设置（Settings\TaskConfig.txt，默认 8，最多 60）
    /// </summary>
    public static class TaskEngine
    {
        private static readonly object _lock = new object();

        static TaskEngine()
        {
            // The collection is bound to the context current when the engine is first used; a
            // thread with no context gets a plain new SynchronizationContext instead.
            Tasks = new GTATaskCollection(SynchronizationContext.Current ?? new SynchronizationContext());
        }

        /// <summary>
        /// 所有任务
        /// </summary>
        public static GTATaskCollection Tasks { get; private set; }

        /// <summary>
        /// 同时执行的任务数的设置文件（程序目录的 Settings 中）
        /// </summary>
        public static string TaskConfig
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings", "TaskConfig.txt"); }
        }

        /// <summary>
        /// 任务栏是否隐藏已结束任务的设置文件
        /// </summary>
        public static string StatusConfig
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings", "TaskStatusConfig.txt"); }
        }

        /// <summary>
        /// 同时执行的任务数
        /// </summary>
        public static int MaxRunning
        {
            get
            {
                int count;
                // The file is reread on every call, so an edit takes effect at the next Schedule
                // pass. int.TryParse accepts surrounding whitespace such as a trailing newline. A
                // missing, unparsable, zero or negative value gives 8; a file holding 12 gives 12,
                // one holding 100 gives 60.
                if (File.Exists(TaskConfig) && int.TryParse(File.ReadAllText(TaskConfig), out count) && count > 0)
                    return Math.Min(count, 60);
                return 8;
            }
        }

        /// <summary>
        /// 一个任务加入了任务栏
        /// </summary>
        public static event EventHandler<AddedTaskEventArgs> TaskAdded;

        /// <summary>
        /// 一个任务执行结束（在任务的同步上下文中引发）
        /// </summary>
        public static event EventHandler<TaskCompletedEventArgs> TaskCompleted;

        internal static void OnTaskCompleted(GTATask task, SynchronizationContext context)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null invocation.
            var handler = TaskCompleted;
            if (handler == null)
                return;
            // With a context the event is posted, so handlers run later on that context and this
            // method returns before they do; without one they run on the calling thread.
            if (context != null)
                context.Post(state => handler(null, new TaskCompletedEventArgs(task)), null);
            else
                handler(null, new TaskCompletedEventArgs(task));
        }

        /// <summary>
        /// 加入任务栏并排队执行
        /// </summary>
        public static void AddTask(GTATask task)
        {
            if (task == null)
                throw new ArgumentNullException("task");
            // A task already in the list is neither added nor announced again, but Schedule still
            // runs, so adding it again can start it if it is ready and a slot is free.
            if (!Tasks.Contains(task))
            {
                Tasks.Add(task);
                TaskAdded?.Invoke(null, new AddedTaskEventArgs(task));
            }
            Schedule();
        }

        /// <summary>
        /// 有空位时按加入的顺序启动等待中的任务
        /// </summary>
        internal static void Schedule()
        {
            // Serializes passes so two callers do not count running tasks and pick ready ones at
            // the same time.
            lock (_lock)
            {
                GTATask[] tasks = Tasks.ToArray();
                // free goes negative when the limit is lowered while more tasks are running;
                // Math.Max makes Take start none. Example: limit 8, 3 running and 10 ready starts
                // the first 5 ready tasks in list order.
                int free = MaxRunning - tasks.Count(t => t.IsRunning);
                foreach (GTATask task in tasks.Where(t => t.IsReady).Take(Math.Max(free, 0)))
                    task.Start();
            }
        }
    }
}

namespace JSON.GTA.Tasks
{
    public class AddedTaskEventArgs : EventArgs
    {
        public AddedTaskEventArgs(GTATask addedTask)
        {
            AddedTask = addedTask;
        }

        public GTATask AddedTask { get; private set; }
    }

    public class TaskCompletedEventArgs : EventArgs
    {
        public TaskCompletedEventArgs(GTATask completedTask)
        {
            CompletedTask = completedTask;
        }

        public GTATask CompletedTask { get; private set; }
    }
}
