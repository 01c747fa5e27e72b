/*
 * One serializable row of a task record. Each set of IsSelected, IsCompleted or Message raises
 * PropertyChanged. The owning record calls the internal Execute, which forwards to the subclass's
 * OnExecute and returns its result. The owner sets IsCompleted from that result and Message from
 * it or from an exception, so a subclass only reports success.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA.Tasks
{
    /// <summary>
    /// 任务记录（TaskRecordBase）的一行：是否选中执行、是否已执行成功、执行结果；
    /// 子类在 OnExecute 中以记录给出的参数执行这一行
    /// </summary>
    [Serializable]
    public abstract class TaskRecordData : INotifyPropertyChanged
    {
        /// <summary>
        /// New rows start selected, so a record runs every row unless some are unticked.
        /// </summary>
        private bool _isSelected = true;
        private bool _isCompleted;
        private string _message;

        /// <summary>
        /// Keeps subscribers out of the serialized row.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 执行时是否包括这一行（默认选中）
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; OnPropertyChanged("IsSelected"); }
        }

        /// <summary>
        /// 已执行成功（继续未完成的任务时跳过）
        /// </summary>
        public bool IsCompleted
        {
            get { return _isCompleted; }
            set { _isCompleted = value; OnPropertyChanged("IsCompleted"); }
        }

        /// <summary>
        /// 执行失败的原因
        /// </summary>
        public string Message
        {
            get { return _message; }
            set { _message = value; OnPropertyChanged("Message"); }
        }

        /// <summary>
        /// 以记录的 GetExecuteSingleArguments 执行这一行，返回是否成功
        /// </summary>
        protected abstract bool OnExecute(object[] parameters);

        /// <summary>
        /// Internal, so only code in this assembly can run a row, while subclasses only implement
        /// OnExecute.
        /// </summary>
        internal bool Execute(object[] parameters)
        {
            return OnExecute(parameters);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
