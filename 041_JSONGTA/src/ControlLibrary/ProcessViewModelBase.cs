namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 带等待状态的视图模型基类：IsWaiting 时界面显示等待层和 WaitMessage
    /// </summary>
    public abstract class ProcessViewModelBase : PropertyChangedObject
    {
        private bool _isWaiting;
        private string _waitMessage;

        /// <summary>
        /// 是否等待
        /// </summary>
        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    OnPropertyChanged("IsWaiting");
                }
            }
        }

        /// <summary>
        /// 等待消息
        /// </summary>
        public string WaitMessage
        {
            get { return _waitMessage; }
            set
            {
                if (_waitMessage != value)
                {
                    _waitMessage = value;
                    OnPropertyChanged("WaitMessage");
                }
            }
        }
    }
}
