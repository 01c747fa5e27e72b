/*
 * A dialog for choosing the Ali shop mode from two values. The choice is saved to GTASetting when
 * the window closes, and the application restarts if the saved mode changed. The AliShopModel
 * property raises PropertyChanged only when its value actually changes.
 */
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using System.ComponentModel;
using System.Windows;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// OrderManagerModel.xaml 的交互逻辑
    /// </summary>
    public partial class OrderManagerModel : BaseWindow
    {
        public OrderManagerModel()
        {
            InitializeComponent();
            // The combo box offers only HTAndCX and New.
            cbxShopModel.ItemsSource = new AliShopModelType[] { AliShopModelType.HTAndCX, AliShopModelType.New };
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // Closing goes through OnClosing, which saves the choice.
            DialogResult = true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The event is raised only when something is subscribed to it.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// The initial value is New until the user picks another mode.
        /// </summary>
        private AliShopModelType _aliShopModel = AliShopModelType.New;
        public AliShopModelType AliShopModel
        {
            get
            {
                return _aliShopModel;
            }
            set
            {
                // Setting the same value again does not raise a notification.
                if (_aliShopModel != value)
                {
                    _aliShopModel = value;
                    OnPropertyChanged("AliShopModel");
                }
            }
        }

        // 当店铺模式发生修改时，重启系统
        public bool IsUpdateShopmModel { get; set; }
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // The saved mode is read before it is overwritten, so a real change can be detected. A
            // flag already set from outside also forces a restart.
            if (GTASetting.Current.AliShopModelValue != this.AliShopModel)
            {
                this.IsUpdateShopmModel = true;
            }
            // The selection is saved every time the window closes, even when it has not changed.
            GTASetting.Current.AliShopModel = this.AliShopModel;
            GTASetting.Current.Save();
            if (IsUpdateShopmModel)
            {
                // The restart happens after the save, so the new mode is in place when the
                // application starts again.
                AppUtility.Restart();
            }
            base.OnClosing(e);
        }
    }
}
