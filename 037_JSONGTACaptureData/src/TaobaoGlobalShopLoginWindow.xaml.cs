/*
 * A dialog that gets an access token for a TaoBaoGlobalMember and stores it, either as a new
 * account or as a re-authorization of the account passed to the constructor. OK runs
 * GenerateAccessToken off the UI thread through ThreadProxy. Its completion callback saves a new
 * member or updates the existing one, and on success closes the dialog with DialogResult true.
 * Errors at either stage are shown in a message box and leave the window open.
 */
using System;
using System.Windows;
using GTA.Collect.Model.CollectBox;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.CaptureData
{
    /// <summary>
    /// TaobaoGlobalShopLoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TaobaoGlobalShopLoginWindow : BaseWindow
    {
        /// <summary>
        /// A null account means add mode; a non-null account means re-authorization, and its name
        /// is shown in the title.
        /// </summary>
        public TaobaoGlobalShopLoginWindow(TaoBaoGlobalMember account = null)
        {
            InitializeComponent();
            this.Account = account;
            if (account != null)
            {
                this.Title = "重新授权（天猫淘宝账号：" + account.Account + "）";
            }
        }

        public TaoBaoGlobalMember Account { get; private set; }

        private void OpenLink_OnClick(object sender, RoutedEventArgs e)
        {
            WebUtility.OpenUrl(Authorization.OpenUrl(38));
        }

        private void OK_OnClick(object sender, RoutedEventArgs e)
        {
            // The progress bar stays on until a completion callback turns it off.
            this.IsShowProgressBar = true;
            ThreadProxy.Execute(
                GenerateAccessToken, OnGenerateAccessTokenCompleted);
        }

        /// <summary>
        /// Runs on the worker thread. It throws when Identification is not positive or the code is
        /// blank, and the callback reports this through HasError.
        /// </summary>
        public TaoBaoGlobalMember GenerateAccessToken()
        {
            if (JSON.GTA.Entity.Authorization.Identification > 0)
            {
                var code = JSON.GTA.Entity.Authorization.GetCode();
                if (string.IsNullOrWhiteSpace(code))
                {
                    throw new Exception("授权失败，请先授权！");
                }
                return CollectAPI.CreateInstance().GenerateAccessToken(code);
            }
            else
            {
                throw new Exception("授权失败，请先授权！");
            }
        }

        private void Cancel_OnClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void OnGenerateAccessTokenCompleted(ThreadProxyCallbackResult obj)
        {
            this.IsShowProgressBar = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            var taobaoGlobalMember = obj.Result as TaoBaoGlobalMember;
            // With no existing account, the new member is saved as a further background call.
            if (Account == null)
            {
                this.IsShowProgressBar = true;
                ThreadProxy.Execute(CollectAPI.CreateInstance().SaveTaobaoGlobalMember, taobaoGlobalMember, obj1 =>
                {
                    this.IsShowProgressBar = false;
                    if (obj1.HasError)
                    {
                        MessageBoxHelper.ShowMessage(obj1.Error.Message);
                        return;
                    }
                    MessageBoxHelper.ShowMessage("添加成功");
                    this.DialogResult = true;
                });
            }
            else
            {
                // An update runs only when the new token belongs to the same seller id as the
                // account being re-authorized; otherwise neither save nor message follows and the
                // dialog stays open.
                if (Account.SellerId == taobaoGlobalMember.SellerId)
                {
                    ThreadProxy.Execute(CollectAPI.CreateInstance().UpdateTaobaoGlobalMember, taobaoGlobalMember,
                        obj1 =>
                        {
                            this.IsShowProgressBar = false;
                            if (obj1.HasError)
                            {
                                MessageBoxHelper.ShowMessage(obj1.Error.Message);
                                return;
                            }
                            MessageBoxHelper.ShowMessage("重新授权成功");
                            this.DialogResult = true;
                        });
                }
            }
        }
    }
}
