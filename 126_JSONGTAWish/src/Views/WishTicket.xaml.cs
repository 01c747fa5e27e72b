/*
 * Lists the selected shop's Wish tickets one page at a time and opens a reply window for the
 * chosen ticket. WishTicketViewModels holds the shared state: the selected shop, the page number
 * and size, the loaded tickets and a waiting flag. The window's Previous and Next handlers change
 * CurrentPage and then call GetWishTicket. GetWishTicket sets IsWaiting and hands GetAllWishTicket
 * to ThreadProxy, and DefaultCallBack clears the flag and shows any error. Choosing a shop resets
 * the page to zero and starts a load, and the window cannot close while a load is pending.
 */
namespace JSON.GTA.Wish.Views
{
	using System;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using JSON.GTA.ControlLibrary;
	using JSON.GTA.Wish.BLL;
	using JSON.GTA.Wish.Entity;
	using JSON.GTA.BasicLibrary;
	using JSON.GTA.Utilities;
	using lang = JSON.GTA.Wish.lang;
	using AppContext = JSON.GTA.AppContext;

	internal class WishTicketViewModels : INotifyPropertyChanged
	{
		/// <summary>
		/// Backing delegate for the PropertyChanged event, which uses explicit add and remove
		/// accessors. It is excluded from serialization.
		/// </summary>
		[NonSerialized()]private PropertyChangedEventHandler _propertyChanged;

		private bool _isWaiting;
		private WishShop _selectShop;
		private ObservableCollection<Entity.WishTicket> _datas;
		private Entity.WishTicket _selectTicket;
		private int _pageSize = 20;
		private int _currentPage;

		public WishTicketViewModels(TicketBLL ticketBll)
		{
			this.TicketBll = ticketBll;
			// The shop BLL is built from the ticket BLL's current shop, so both work against the
			// same shop context.
			this.shopBLL = ShopBLL.CreateInstance(ticketBll.CurrentShop);
			if (this.shopBLL.EnableShop != null && this.shopBLL.EnableShop.Count > 0)
			{
				// Assigning through the setter rather than the field is what triggers the first
				// page load when the view model is created.
				this.SelectShop = this.shopBLL.EnableShop.FirstOrDefault();
			}
		}

		public event PropertyChangedEventHandler PropertyChanged
		{
			add { this._propertyChanged += value; }
			remove { this._propertyChanged -= value; }
		}

		protected void OnPropertyChanged(string propertyName)
		{
			var handle = this._propertyChanged;
			if (handle != null)
			{
				handle(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public TicketBLL TicketBll { get; private set; }

		public ShopBLL shopBLL { get; private set; }

		/// <summary>
		/// 是否正在等待.
		/// </summary>
		public bool IsWaiting
		{
			get
			{
				return this._isWaiting;
			}
			set
			{
				if (this._isWaiting != value)
				{
					this._isWaiting = value;
					this.OnPropertyChanged("IsWaiting");
				}
			}
		}

		public WishShop SelectShop
		{
			get
			{
				return this._selectShop;
			}
			set
			{
				if (this._selectShop != value)
				{
					this._selectShop = value;
					this.OnPropertyChanged("SelectShop");
					// The page is reset before loading so a newly chosen shop always starts from
					// its first page.
					this.CurrentPage = 0;
					// A new load is skipped while one is still pending, and also when the
					// selection is cleared to null.
					if (!this.IsWaiting && value != null)
					{
						this.GetWishTicket();
					}
				}
			}
		}

		/// <summary>
		/// 事物
		/// </summary>
		public ObservableCollection<Entity.WishTicket> Datas
		{
			get
			{
				return this._datas;
			}
			set
			{
				if (this._datas != value)
				{
					this._datas = value;
					this.OnPropertyChanged("Datas");
				}
			}
		}

		/// <summary>
		///  选中项
		/// </summary>
		public Entity.WishTicket SelectTicket
		{
			get
			{
				return this._selectTicket;
			}
			set
			{
				if (this._selectTicket != value)
				{
					this._selectTicket = value;
					this.OnPropertyChanged("SelectTicket");
				}
			}
		}

		/// <summary>
		/// 分页值
		/// </summary>
		public int PageSize
		{
			get
			{
				return this._pageSize;
			}
			set
			{
				if (this._pageSize != value)
				{
					this._pageSize = value;
					this.OnPropertyChanged("PageSize");
				}
			}
		}

		/// <summary>
		/// 当前页
		/// </summary>
		public int CurrentPage
		{
			get
			{
				return this._currentPage;
			}
			set
			{
				if (this._currentPage != value)
				{
					this._currentPage = value;
					this.OnPropertyChanged("CurrentPage");
				}
			}
		}

		public void GetWishTicket()
		{
			// IsWaiting stays true until DefaultCallBack runs, and the window's OnClosing reads it
			// to refuse closing.
			this.IsWaiting = true;
			ThreadProxy.Execute<WishShop>(
                this.GetAllWishTicket,
				this.SelectShop,
                this.DefaultCallBack,
				null
            );
		}

		private void DefaultCallBack(ThreadProxyCallbackResult result)
		{
			this.IsWaiting = false;
			if (result != null && result.HasError)
			{
				MessageBoxHelper.ShowMessage(result.Error.Message);
			}
		}


		private void GetAllWishTicket(WishShop shop)
		{
			try
			{
				// The offset is PageSize times CurrentPage, so page 2 with a size of 20 skips 40
				// tickets and asks for the next 20.
				var datas = this.TicketBll.GetAllTicket(this.PageSize * this.CurrentPage, this.PageSize, shop);
				if (datas != null && datas.Length > 0)
				{
					this.Datas = new ObservableCollection<Entity.WishTicket>(datas);
					return;
				}
				// An empty result steps the page back, so Next can increment blindly. The
				// previously shown Datas are left unchanged.
				if (this.CurrentPage > 0)
				{
					this.CurrentPage--;
				}
                MessageBoxHelper.ShowMessage(lang.NoGetMoreWishTicket);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
	}


	
	/// <summary>
	/// WishTicket.xaml 的交互逻辑
	/// </summary>
	public partial class WishTicket : BaseWindow
	{
		private WishTicketViewModels _viewModels;

		public WishTicket()
		{
			this.InitializeComponent();
			this.DataContext = this._viewModels = new WishTicketViewModels(TicketBLL.CreateInstance(AppContext.CurrentShop));
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
            // Closing is cancelled while a ticket load is still pending, and the user is told to
            // wait.
            if (this._viewModels.IsWaiting)
            {
                e.Cancel = true;
                MessageBoxHelper.ShowMessage(lang.PleaseBePatient);
            }
			base.OnClosing(e);
		}

		private void LookDetails_Click(object sender, RoutedEventArgs e)
		{
			var link = (System.Windows.Documents.Hyperlink)sender;
			var wishticket = link.Tag as Entity.WishTicket;
			// The clicked hyperlink's Tag carries the ticket for its row. That ticket becomes the
			// selection and is shown in a modal reply window owned by this window.
			this._viewModels.SelectTicket = wishticket;
			WishTicketReply s = new WishTicketReply(this._viewModels.SelectTicket);
			s.Owner = Window.GetWindow(this);
			s.ShowDialog();
		}

		private void Previous_Click(object sender, RoutedEventArgs e)
		{
			if (this._viewModels.CurrentPage > 0)
			{
				this._viewModels.CurrentPage--;
				this._viewModels.GetWishTicket();
			}
			else
			{
                MessageBoxHelper.ShowMessage(lang.AlreadyOnePage);
			}
		}

		private void Next_Click(object sender, RoutedEventArgs e)
		{
			// There is no upper bound here. If the next page comes back empty, GetAllWishTicket
			// decrements CurrentPage again and shows a message.
			this._viewModels.CurrentPage++;
			this._viewModels.GetWishTicket();
		}
	}
}
