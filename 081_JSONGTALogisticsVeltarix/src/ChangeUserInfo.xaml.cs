/*
 * Edits a user's contact details: the window binds to a ChangeUserViewModel seeded by the
 * constructor. Save_Click serializes that model to JSON and passes it with the current user to
 * VeltarixBLL.UpdateUserInfo through ThreadProxy. The callback hides the progress bar, then either
 * reports the error or sets DialogResult to true.
 */
using System.Windows;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;

namespace JSON.GTA.Logistics.Veltarix
{
    /// <summary>
    /// 修改后的用户资料（以JSON交给VeltarixBLL.UpdateUserInfo）
    /// </summary>
    public class ChangeUserViewModel
    {
        public string Tel { get; set; }

        public string QQ { get; set; }

        public string Email { get; set; }

        public string Address { get; set; }
    }

    /// <summary>
    /// 修改Veltarix的用户资料
    /// </summary>
    public partial class ChangeUserInfo : BaseWindow
    {
        private readonly ChangeUserViewModel _model;

        public ChangeUserInfo(string tel, string qq, string email, string address)
        {
            InitializeComponent();
            // The same instance is the binding source and what Save_Click serializes, so edits
            // typed into the window are what gets sent.
            DataContext = _model = new ChangeUserViewModel { Tel = tel, QQ = qq, Email = email, Address = address };
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            IsShowProgressBar = true;
            ProgressMessage = "正在保存资料……";
            ThreadProxy.Execute(new VeltarixBLL().UpdateUserInfo, GlobContext.Current.User, _model.Serialize(SerializeType.JSONSerializer), SaveCallback);
        }

        private void SaveCallback(ThreadProxyCallbackResult obj)
        {
            IsShowProgressBar = false;
            if (obj.HasError)
            {
                GlobContext.Current.HandleException(obj.Error);
                // On error the window stays open and DialogResult is left unset.
                return;
            }
            DialogResult = true;
        }
    }
}
