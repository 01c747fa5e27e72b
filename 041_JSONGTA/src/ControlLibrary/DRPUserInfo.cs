/*
 * Shows the user name of the DRP account and lets the user refresh or clear its token, or open a
 * recharge page. The constructor asks FindProductBLL to find a stored token and throws
 * DRPException with code "401" if AppContext.ProductToken is still null. Refresh and clear run
 * through ThreadProxy.Execute, and each has a callback that reads the result. On a DRPException
 * with code "401", the callback opens the Findtoken dialog owned by this window. If that dialog
 * returns true, the callback shows the new user name again from AppContext.ProductToken.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.BLL;
using JSON.GTA.Distributor;
using JSON.GTA.Utilities;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// Interaction logic for DRPUserInfo.xaml
    /// </summary>
    public partial class DRPUserInfo : BaseWindow
    {

        /// <summary>
        /// Business object created once in the constructor and used by the refresh, clear and
        /// recharge actions.
        /// </summary>
        private FindProductBLL _bll;
        public DRPUserInfo()
        {
            InitializeComponent();
            _bll = FindProductBLL.CreateFindProductBLL;
            _bll.FindToken();
            // FindToken runs first so that this check sees any stored token; with none, the
            // constructor throws and the window is never created.
            if (AppContext.ProductToken == null)
            {
                throw new DRPException(false, "401", "请先获取DRP授权。");
            }
            txtUserName.Text = AppContext.ProductToken.DRPUserName;
        }
        private void Refreshtoken_Click(object sender, RoutedEventArgs e)
        {
            ThreadProxy.Execute(RefreshToken, RefreshTokenCallback);
        }

        void RefreshTokenCallback(ThreadProxyCallbackResult e)
        {
            if (e.HasError)
            {
                var drpException = e.Error as DRPException;

                // Only a DRPException whose code is "401" leads to the dialog; other errors,
                // including exceptions of other types, are only shown as a message.
                if (drpException != null && drpException.MessageCode == "401")
                {
                    Findtoken drpfindtoken = new Findtoken(null)
                        { Title = "分销商授权", Owner = this };
                    bool? result = drpfindtoken.ShowDialog();
                    // ShowDialog returns a nullable bool; only true counts as success, while false
                    // or null shows the original error text.
                    if (result == true)
                    {
                        txtUserName.Text = AppContext.ProductToken.DRPUserName;
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage(e.Error.Message);
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage(e.Error.Message);
                }
            }
        }

        

        void RefreshToken()
        {
            // Any exception thrown here is what RefreshTokenCallback later reads through
            // e.HasError and e.Error.
            _bll.RefreshToken();
        }

        private void Clertoken_Click(object sender, RoutedEventArgs e)
        {

            ThreadProxy.Execute(ClerToken, ClerTokenCallback);


        }

        private void ClerTokenCallback(ThreadProxyCallbackResult e)
        {
            if (e.HasError)
            {
                var drpException = e.Error as DRPException;

                if (drpException != null && drpException.MessageCode == "401")
                {
                    Findtoken drpfindtoken = new Findtoken(null)
                    { Title = "分销商授权", Owner = this };
                    bool? result = drpfindtoken.ShowDialog();
                    if (result == true)
                    {
                        txtUserName.Text = AppContext.ProductToken.DRPUserName;
                    }
                    else
                    {
                        // Unlike the refresh path, turning down the dialog after a failed clear
                        // closes this window instead of showing the error.
                        Close();
                    }
                }
                else
                {
                    MessageBoxHelper.ShowMessage(e.Error.Message);
                }
            }
        }



        void ClerToken()
        {
            // Delete runs before refresh; if DeleteToken throws, RefreshToken is skipped and that
            // exception reaches ClerTokenCallback.
            _bll.DeleteToken();
            _bll.RefreshToken();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The recharge address comes from the business object and opens through ProcessHelper.
            ProcessHelper.OpenUri(_bll.GetRechargeUrl());
        }

    }
}
