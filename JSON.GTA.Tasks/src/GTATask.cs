/*
 * Runs a delegate on its own background thread as a task-bar entry, moving through Waiting,
 * Running, Pending, Error, Finished, Stopped and Canceled. TaskEngine picks ready tasks and calls
 * Start. Run invokes the delegate with the stored arguments, appending the task itself when the
 * method's last parameter is GTATask. It then records Result or Error, sets the final state,
 * raises TaskCompleted on the creating thread's SynchronizationContext and asks the engine to
 * schedule again. Pause and Stop only set volatile flags and a ManualResetEvent, which a running
 * method observes when it calls CheckIsPause.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace JSON.GTA.Tasks
{
    /// <summary>
    /// 任务的点击处理，paras 为任务方法的参数（不含任务自身）
    /// </summary>
    public delegate void TaskClickEventHandler(GTATask task, params object[] paras);

    /// <summary>
    /// 在任务栏中显示的后台任务。方法的最后一个参数为 GTATask 时，执行时传入任务自身，
    /// 方法可以用它报告进度（Message、Total、PercentProgress）并在适当的地方调用 CheckIsPause。
    /// 由 TaskEngine.AddTask 排队执行。
    /// </summary>
    public class GTATask : INotifyPropertyChanged
    {
        private readonly Delegate _method;
        private readonly List<object> _paras;
        private readonly SynchronizationContext _context;
        /// <summary>
        /// The event starts signalled, so CheckIsPause passes straight through until Pause resets
        /// it. Continue, Stop and Restart set it again.
        /// </summary>
        private readonly ManualResetEvent _continueEvent = new ManualResetEvent(true);
        private volatile bool _pauseRequested;
        private volatile bool _stopRequested;
        /// <summary>
        /// The final state chosen by Stop (Canceled or Stopped). Run applies it, or Stop applies it
        /// directly when no thread exists.
        /// </summary>
        private TaskState _stopState;
        /// <summary>
        /// Set by Start and cleared by Run before the final state is set. IsRunning, IsReady,
        /// Pause, Stop and Restart use it to tell a running task from one that is queued or
        /// finished.
        /// </summary>
        private Thread _thread;
        private string _title;
        private string _message;
        private TaskState _state;
        private uint _total;
        private uint _percentProgress;

        public GTATask(string title, Delegate method, bool isPausable = true, bool isInterrupt = true, params object[] args)
            : this(title, method, null, isPausable, isInterrupt, args)
        {
        }

        public GTATask(string title, Delegate method, string description, bool isPausable, bool isInterrupt, params object[] args)
        {
            if (method == null)
                throw new ArgumentNullException("method");
            TaskID = Guid.NewGuid();
            _title = title;
            Description = description;
            _method = method;
            // Copied into a new list so that later AddMethodParas calls leave the caller's array
            // untouched; null args means no parameters.
            _paras = new List<object>(args ?? new object[0]);
            IsPausable = isPausable;
            IsInterrupt = isInterrupt;
            // Captured at construction, so TaskCompleted runs on the creating thread when that
            // thread had a context, such as a UI thread. Without one, it runs on the worker
            // thread.
            _context = SynchronizationContext.Current;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 任务结束（完成、出错或停止）时在创建任务的线程上引发；Result 为方法的返回值，Error 为方法抛出的异常
        /// </summary>
        public event RunWorkerCompletedEventHandler TaskCompleted;

        /// <summary>
        /// 点击任务时的处理
        /// </summary>
        public TaskClickEventHandler TaskClick { get; set; }

        /// <summary>
        /// 查看失败详情时的处理；没有设置时显示错误信息
        /// </summary>
        public TaskClickEventHandler FailureDetailsClick { get; set; }

        public Guid TaskID { get; private set; }

        public string Description { get; private set; }

        /// <summary>
        /// 能否暂停
        /// </summary>
        public bool IsPausable { get; private set; }

        /// <summary>
        /// 能否在执行中停止
        /// </summary>
        public bool IsInterrupt { get; private set; }

        public string Title
        {
            get { return _title; }
            set { _title = value; OnPropertyChanged("Title"); }
        }

        public string Message
        {
            get { return _message; }
            set { _message = value; OnPropertyChanged("Message"); }
        }

        public TaskState State
        {
            get { return _state; }
            private set
            {
                _state = value;
                OnPropertyChanged("State");
                // TaskStatus is computed from the state, so its change is announced with State for
                // bindings that sort by it.
                OnPropertyChanged("TaskStatus");
            }
        }

        /// <summary>
        /// 任务栏的排序值：执行中的在前，其次暂停、等待、出错，结束的在后
        /// </summary>
        public int TaskStatus
        {
            get
            {
                // Higher values sort first: Running 4, Pending 3, Waiting 2, Error 1. Finished,
                // Stopped, Canceled and any other state all share 0.
                switch (_state)
                {
                    case TaskState.Running: return 4;
                    case TaskState.Pending: return 3;
                    case TaskState.Waiting: return 2;
                    case TaskState.Error: return 1;
                    default: return 0;
                }
            }
        }

        /// <summary>
        /// 总数
        /// </summary>
        public uint Total
        {
            get { return _total; }
            set { _total = value; OnPropertyChanged("Total"); }
        }

        /// <summary>
        /// 已完成的数量
        /// </summary>
        public uint PercentProgress
        {
            get { return _percentProgress; }
            set { _percentProgress = value; OnPropertyChanged("PercentProgress"); }
        }

        /// <summary>
        /// 方法的返回值
        /// </summary>
        public object Result { get; private set; }

        /// <summary>
        /// 方法抛出的异常
        /// </summary>
        public Exception Error { get; private set; }

        /// <summary>
        /// 追加方法的参数（按方法参数的顺序，任务自身除外）
        /// </summary>
        public void AddMethodParas(object para)
        {
            _paras.Add(para);
        }

        /// <summary>
        /// 任务方法中的检查点：已请求暂停时在此等待继续；已请求停止时抛出 OperationCanceledException 结束方法
        /// </summary>
        public void CheckIsPause()
        {
            // Stop is checked before pause, so a stopped task never blocks here.
            if (_stopRequested)
                throw new OperationCanceledException(Title);
            if (_pauseRequested)
            {
                State = TaskState.Pending;
                // Blocks the task's thread until Continue or Stop sets the event. After a Stop,
                // the second check throws, so a paused task ends instead of resuming.
                _continueEvent.WaitOne();
                if (_stopRequested)
                    throw new OperationCanceledException(Title);
                State = TaskState.Running;
            }
        }

        /// <summary>
        /// 暂停：在任务自身的线程上调用时在此等待继续，否则请求任务在下一个检查点暂停
        /// </summary>
        public void Pause()
        {
            // Ignored for non-pausable tasks and for tasks that are not Running or Waiting, so
            // pausing twice or pausing a finished task does nothing.
            if (!IsPausable || (_state != TaskState.Running && _state != TaskState.Waiting))
                return;
            _continueEvent.Reset();
            _pauseRequested = true;
            // Called from inside the task method, Pause blocks at once through CheckIsPause.
            // Called from another thread, a running task stays Running until its next checkpoint.
            // A queued task turns Pending immediately, so the IsReady check skips it.
            if (Thread.CurrentThread == _thread)
                CheckIsPause();
            else if (_state == TaskState.Waiting)
                State = TaskState.Pending;
        }

        /// <summary>
        /// 继续暂停的任务
        /// </summary>
        public void Continue()
        {
            _pauseRequested = false;
            _continueEvent.Set();
            // A queued task paused before it started goes back to Waiting. A running task leaves
            // Pending itself inside CheckIsPause.
            if (_state == TaskState.Pending && _thread == null)
                State = TaskState.Waiting;
            TaskEngine.Schedule();
        }

        /// <summary>
        /// 停止任务：isCancel 为真时结束状态为 Canceled，否则为 Stopped。不能中断的任务执行中不能停止
        /// </summary>
        public void Stop(bool isCancel)
        {
            // A running task with IsInterrupt false ignores Stop entirely, including the
            // Stop(true) that Remove issues.
            if (_state == TaskState.Running && !IsInterrupt)
                return;
            _stopState = isCancel ? TaskState.Canceled : TaskState.Stopped;
            // For a task with no thread, a Waiting or Pending task takes the final state at once;
            // a finished task keeps its state.
            if (_thread == null)
            {
                if (_state == TaskState.Waiting || _state == TaskState.Pending)
                    State = _stopState;
                return;
            }
            // For a running task, the flag takes effect at its next CheckIsPause, and setting the
            // event wakes a paused task so it can throw.
            _stopRequested = true;
            _continueEvent.Set();
        }

        /// <summary>
        /// 重新执行已结束的任务
        /// </summary>
        public void Restart()
        {
            // Ignored while the task is running.
            if (_thread != null)
                return;
            _pauseRequested = _stopRequested = false;
            _continueEvent.Set();
            Error = null;
            Result = null;
            PercentProgress = 0;
            State = TaskState.Waiting;
            // The task is re-added if it was removed, so Restart also brings back a task that
            // Remove took off the list.
            if (!TaskEngine.Tasks.Contains(this))
                TaskEngine.Tasks.Add(this);
            TaskEngine.Schedule();
        }

        /// <summary>
        /// 从任务栏移除（执行中的先停止）
        /// </summary>
        public void Remove()
        {
            Stop(true);
            // The task leaves the list even when Stop was ignored, and the thread of a running
            // task keeps going.
            TaskEngine.Tasks.Remove(this);
        }

        public void OnTaskClick()
        {
            if (TaskClick != null)
                TaskClick(this, _paras.ToArray());
        }

        public void OnTFailureDetailsClick()
        {
            if (FailureDetailsClick != null)
                FailureDetailsClick(this, _paras.ToArray());
            else if (Error != null)
                System.Windows.MessageBox.Show(Error.ToString(), Title);
        }

        private bool TakesTask
        {
            get
            {
                ParameterInfo[] parameters = _method.Method.GetParameters();
                // Decided from the delegate's method signature. For example, void Work(int count,
                // GTATask task) gets the task appended after count. A GTATask parameter in any
                // other position is not filled in.
                return parameters.Length > 0 && parameters[parameters.Length - 1].ParameterType == typeof(GTATask);
            }
        }

        /// <summary>
        /// 由 TaskEngine 调用：在新的后台线程上执行任务
        /// </summary>
        internal void Start()
        {
            // State changes before the thread exists, so IsReady is already false when Start
            // returns and the engine does not start the task twice.
            State = TaskState.Running;
            _thread = new Thread(Run);
            // A background thread, so a task still running does not keep the process alive at
            // exit.
            _thread.IsBackground = true;
            _thread.Start();
        }

        private void Run()
        {
            bool cancelled = false;
            try
            {
                var args = new List<object>(_paras);
                if (TakesTask)
                    args.Add(this);
                // DynamicInvoke requires the argument count and types to match the method's
                // parameters, or it throws. That exception ends up in Error like any other.
                Result = _method.DynamicInvoke(args.ToArray());
            }
            catch (Exception ex)
            {
                // DynamicInvoke wraps the method's own exception in TargetInvocationException, so
                // the inner exception is kept.
                Error = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                // Only an OperationCanceledException after a stop request counts as cancellation
                // and clears Error. The same exception without a stop request is reported as an
                // error.
                cancelled = _stopRequested && Error is OperationCanceledException;
                if (cancelled)
                    Error = null;
                else
                    Message = Error.Message;
            }
            // Cleared before the state change, so handlers reacting to the final state see
            // IsRunning false and can call Restart.
            _thread = null;
            // A stop request takes precedence over an error: a task that was asked to stop and
            // then failed still ends Stopped or Canceled.
            State = _stopRequested ? _stopState : Error != null ? TaskState.Error : TaskState.Finished;
            _stopRequested = false;
            var e = new RunWorkerCompletedEventArgs(Result, Error, cancelled);
            if (TaskCompleted != null)
            {
                if (_context != null)
                    _context.Post(state => TaskCompleted(this, e), null);
                else
                    TaskCompleted(this, e);
            }
            TaskEngine.OnTaskCompleted(this, _context);
            TaskEngine.Schedule();
        }

        internal bool IsReady
        {
            // Pending and finished tasks are not ready; a task becomes ready again through
            // Continue or Restart.
            get { return _state == TaskState.Waiting && _thread == null; }
        }

        internal bool IsRunning
        {
            get { return _thread != null; }
        }

        private void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
