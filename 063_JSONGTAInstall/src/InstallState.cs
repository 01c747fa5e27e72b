/*
 * Holds the installer's progress text, the bar's maximum and value, and a close flag. Every set
 * raises PropertyChanged with the property's name, so bound UI refreshes. Init creates the one
 * shared instance.
 */
using System.ComponentModel;

namespace JSON.GTA.Install
{
    /// <summary>
    /// 安装进度（安装界面绑定）：当前信息、进度和是否可以关闭
    /// </summary>
    public class InstallState : INotifyPropertyChanged
    {
        private string _message;
        private int _maximum;
        private int _value;
        private bool _hasClose;

        /// <summary>
        /// Null until Init is called; each later Init replaces it, so anything bound to the earlier
        /// instance stops receiving updates.
        /// </summary>
        public static InstallState Instance { get; private set; }

        public static void Init()
        {
            Instance = new InstallState();
        }

        public string Message
        {
            get { return _message; }
            // Raised even when the new value equals the old one; the same holds for the other
            // setters.
            set { _message = value; OnPropertyChanged("Message"); }
        }

        public int Maximum
        {
            get { return _maximum; }
            set { _maximum = value; OnPropertyChanged("Maximum"); }
        }

        public int Value
        {
            get { return _value; }
            set { _value = value; OnPropertyChanged("Value"); }
        }

        public bool HasClose
        {
            get { return _hasClose; }
            set { _hasClose = value; OnPropertyChanged("HasClose"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
