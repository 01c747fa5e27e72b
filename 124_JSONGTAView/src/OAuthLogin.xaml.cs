/*
 * Login dialog window bound to an OAuthLoginViewModel; when the view model raises Logined, the
 * window sets DialogResult to true, switching to the UI thread first if needed.
 */
using System;
using System.Windows;
using JSON.GTA.ViewModel;
using JSON.GTA.ControlLibrary;
using System.Windows.Threading;
using JSON.GTA.Tasks.Providerslib;
using JSON.GTA.Tasks;
using TaskSvcCommand = JSON.Libraries.TaskService.Core;
using JSON.GTA.Entity;

namespace JSON.GTA.View
{
	/// <summary>
	/// OAuthLogin.xaml 的交互逻辑
	/// </summary>
	public partial class OAuthLogin : BaseWindow
	{
		public OAuthLoginViewModel ViewModel
		{
			get { return viewModel; }
		}

		OAuthLoginViewModel viewModel;

		private OAuthLogin()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Chains to the private constructor so the XAML is loaded before the view model is
		/// attached.
		/// </summary>
		public OAuthLogin(OAuthLoginViewModel viewModel)
			: this()
		{
			this.DataContext = this.viewModel = viewModel;
			this.viewModel.Logined += new EventHandler(viewModel_Logined);
		}

		void viewModel_Logined(object sender, EventArgs e)
		{
			// Logined may fire off the UI thread; DialogResult must be set on the window's
			// dispatcher thread, so Invoke runs it there and waits.
			if (this.CheckAccess())
				this.DialogResult = true;
			else
				this.Dispatcher.Invoke(new Action(() =>
				{
					this.DialogResult = true;
				}));
		}
	}
}
