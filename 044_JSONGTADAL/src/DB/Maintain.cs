/*
 * Holds the bindable title, message and waiting flag of one maintenance step. It lets the worker
 * thread running the step pause until the user picks how to handle an error. BeginSelect blocks
 * the calling thread on a manual-reset event, and Select, called from another thread, stores the
 * choice and releases it.
 */
using System.ComponentModel;
using System.Threading;

namespace JSON.GTA.DAL.DB
{
    /// <summary>
    /// 数据库维护的基类：升级窗口绑定的标题、消息和出错时的选择。
    /// </summary>
    public abstract class Maintain : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts unsignalled, and the Reset in BeginSelect makes every wait need a fresh Select.
        /// </summary>
        private readonly ManualResetEvent _selected = new ManualResetEvent(false);
        private string _title;
        private string _message;
        private bool _isSelecting;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title
        {
            get { return _title; }
            protected set { _title = value; OnPropertyChanged("Title"); }
        }

        /// <summary>
        /// 当前消息
        /// </summary>
        public string Message
        {
            get { return _message; }
            protected set { _message = value; OnPropertyChanged("Message"); }
        }

        /// <summary>
        /// 出错时可选择的处理方式
        /// </summary>
        public virtual SelectKinds[] CanSelectKinds
        {
            // Returns a new array on each read, and subclasses may override it to offer other
            // choices.
            get { return new SelectKinds[] { SelectKinds.Retry, SelectKinds.Rebuild, SelectKinds.Ignore }; }
        }

        /// <summary>
        /// 正在等待用户选择
        /// </summary>
        public bool IsSelecting
        {
            get { return _isSelecting; }
            private set { _isSelecting = value; OnPropertyChanged("IsSelecting"); }
        }

        /// <summary>
        /// 用户的选择
        /// </summary>
        public SelectKinds SelectKind { get; private set; }

        /// <summary>
        /// 等待用户在 CanSelectKinds 中选择（由界面调用 Select 结束等待）
        /// </summary>
        protected void BeginSelect()
        {
            _selected.Reset();
            IsSelecting = true;
            // The wait has no timeout, so BeginSelect must not run on the thread that has to call
            // Select.
            _selected.WaitOne();
            IsSelecting = false;
        }

        /// <summary>
        /// 选择处理方式
        /// </summary>
        public void Select(SelectKinds selectKind)
        {
            // The choice is stored before Set, so the woken thread reads this choice and not the
            // previous one.
            SelectKind = selectKind;
            _selected.Set();
        }
    }
}
