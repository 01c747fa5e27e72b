using System;
using System.Windows;
using JSON.GTA.Logistics.Obreza.Properties;
using JSON.GTA.ControlLibrary;
namespace JSON.GTA.Logistics.Obreza
{
    public partial class LoginWindow : ControlLibrary.BaseWindow
    {
        /// <summary>
        /// 构造
        /// </summary>
        public LoginWindow()
        {
            InitializeComponent();
            var datas = Helper.GetCusPas();
            //初始化客户代码 
            if (datas != null && datas.Length == 2)
            {
                this.txtCustomerCode.Text = datas[0];
                this.txtAccountKey.Text = datas[1];
            }
            if (string.IsNullOrWhiteSpace(this.txtCustomerCode.Text))
            {
                this.txtCustomerCode.Focus();
            }
            else
            {
                this.txtAccountKey.Focus();
            }

        }

        #region 窗口对外接口

        /// <summary>
        /// 显示窗口
        /// </summary>
        internal static bool ShowWindow()
        {
            if (GTA.ApplicationExt.IsUIThread(Application.Current))
            {
                return new LoginWindow().ShowDialog() == true;
            }
            else
            {
                return (bool)Application.Current.Dispatcher.Invoke(new Func<bool>(ShowWindow));
            }
        }
        #endregion
        /// <summary>
        /// 确定
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(this.txtCustomerCode.Text))
            {
                MessageBoxHelper.ShowMessage(Properties.Resources.UserCodeNotNull);
                return;
            }
            else if (string.IsNullOrWhiteSpace(this.txtAccountKey.Text.ToString()))
            {
                MessageBoxHelper.ShowMessage(Properties.Resources.UserTokenNotNull);
                return;
            }
            LogisticsClientHelper.Save(LogisticsCompany.Obreza, new[] { this.txtCustomerCode.Text, this.txtAccountKey.Text });
            this.DialogResult = true;//且关闭窗口
        }

        /// <summary>
        /// 取消
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            //取消则直接关闭，后续action无法执行
            this.Close();
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            ProcessHelper.OpenUri("http://k5.carrier-portal.example:9595/logon.jsp");
        }


    }
}
