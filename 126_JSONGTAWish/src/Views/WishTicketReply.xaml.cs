/*
 * Shows a single Wish ticket's message thread as a FlowDocument and lets the user refresh it,
 * close it, appeal it to Wish support or reply to it. Each action sets the TicketBLL's IsWaiting
 * flag and runs a worker method through ThreadProxy, with a callback that clears the flag and
 * reports errors. Refresh swaps the ticket for a freshly fetched one and rebuilds the document. A
 * successful reply adds a local merchant message to the ticket and redraws without fetching again.
 * CreateMessageList and CreateMessageContent turn the ticket's messages into blocks: a colored
 * sender-and-date line, then the text, any Chinese translation and the first image.
 */
namespace JSON.GTA.Wish.Views
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;
	using System;
	using System.Collections.Generic;
	using System.Windows.Documents;
	using JSON.GTA.Wish.BLL;
	using JSON.GTA.Wish.Entity;
	using JSON.GTA.ControlLibrary;
	using JSON.GTA.Utilities;
	using lang = JSON.GTA.Wish.lang;
	using AppContext = JSON.GTA.AppContext;
	using System.Linq;

	public partial class WishTicketReply : BaseWindow
	{
		/// <summary>
		/// The TicketBLL instance doubles as the DataContext. Its Content holds the reply text and
		/// its IsWaiting marks a pending request.
		/// </summary>
		private TicketBLL ticketBll;
		/// <summary>
		/// 来自Wish的留言
		/// </summary>
		private Entity.WishTicket _ticket;


		public WishTicketReply(Entity.WishTicket ticket)
		{
			this.InitializeComponent();
			// The check runs after InitializeComponent, so a null ticket still throws before any
			// data is shown.
			if (ticket == null)
			{
				throw new ArgumentNullException("ticket");
			}
			this._ticket = ticket;
			// This BLL is created from the application's current shop, while each request below
			// passes the ticket's own OwnerShop.
			this.DataContext = this.ticketBll = TicketBLL.CreateInstance(AppContext.CurrentShop);
			this.DisplayDatas(this._ticket);
		}

		private void Refresh_Click(object sender, RoutedEventArgs e)
		{
			this.ticketBll.IsWaiting = true;
			// GetTicketRetrieve replaces _ticket with the fetched ticket.
			// GetTicketRetrieveCallBack then redraws from that new ticket.
			ThreadProxy.Execute<Entity.WishTicket, WishShop>(
				this.GetTicketRetrieve,
				this._ticket,
				this._ticket.OwnerShop,
				this.GetTicketRetrieveCallBack,
				null
			);
		}

		private void CloseTicket_Click(object sender, RoutedEventArgs e)
		{
			this.ticketBll.IsWaiting = true;
			ThreadProxy.Execute<string, WishShop>(
				this.CloseTicket,
				this._ticket.ID, this._ticket.OwnerShop,
				this.DefaultCallBack,
				null
			);
		}

		private void AppealToWish_Click(object sender, RoutedEventArgs e)
		{
			this.ticketBll.IsWaiting = true;
			ThreadProxy.Execute<string, WishShop>(
				this.AppealToWishSupportForTicket,
				this._ticket.ID, this._ticket.OwnerShop,
				this.DefaultCallBack,
				null
			);
		}

		private void OK_Click(object sender, RoutedEventArgs e)
		{
			// A reply must be non-blank and at most 2000 characters. For example, 2000 characters
			// are sent, while 2001 characters show the length message instead.
			if (!string.IsNullOrWhiteSpace(this.ticketBll.Content))
			{
				if (this.ticketBll.Content.Length <= 2000)
				{
					this.ticketBll.IsWaiting = true;
					ThreadProxy.Execute<string, string, WishShop>(
                        this.ReplyTicket,
						this._ticket.ID, this.ticketBll.Content, this._ticket.OwnerShop,
                        this.ReplyTicketCallBack,
						null
                    );
					return;
				}
				MessageBoxHelper.ShowMessage(lang.ReplyTicketThanLength);
				return;
			}
			MessageBoxHelper.ShowMessage(lang.ReplyContentNull);
		}

		private void Cancel_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
		}

		/// <summary>
		/// 显示消息
		/// </summary>
		/// <param name="items"></param>
		private void DisplayDatas(Entity.WishTicket items)
		{
			if (items != null)
			{
				// The ticket's own OwnerShop decides which messages count as the shop's own and
				// are colored that way.
				this.document.Blocks.AddRange(this.CreateMessageList(items, items.OwnerShop));
			}
			else
			{
				// A null ticket produces a single red paragraph in place of the message list.
				this.document.Blocks.AddRange(new Block[]
				{
					CreateErrorMessage("没有留言！"),
				});
			}
		}

		/// <summary>
		/// 错误消息显示
		/// </summary>
		/// <param name="message"></param>
		/// <returns></returns>
		private static Block CreateErrorMessage(string message)
		{
			return new Paragraph(new Run(message)
			{
				Foreground = Brushes.Red,
			});
		}

		/// <summary>
		/// 创建买家和卖家消息.
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public IEnumerable<Block> CreateMessageList(Entity.WishTicket item,WishShop shop)
		{
			// Each message in WishTicketRetrieves gets exactly one block, in array order.
			if (item != null && item.WishTicketRetrieves.Length > 0)
			{
				var blocks = new Block[item.WishTicketRetrieves.Length];
				// A null shop leaves the token null, so the comparison below uses null against
				// BuyerId.
				string token = shop == null ? null : shop.ShopToken;
				for (int i = 0; i < blocks.Length; i++)
				{
					blocks[i] = CreateMessageContent(item.WishTicketRetrieves[i], 
						0 == string.Compare(item.BuyerId, token, true));
				}
				return blocks;
			}
			else
			{
				return new Block[] { CreateErrorMessage("没有留言！") };
			}
		}

		/// <summary>
		/// 创建消息内容
		/// </summary>
		/// <param name="item"></param>
		/// <param name="isSelf">是否是自己说的话</param>
		/// <returns></returns>
		public Block CreateMessageContent(WishTicketRetrieve item, bool isSelf)
		{
			var section = new Section();
			section.Margin = new Thickness(0);
			section.Padding = new Thickness(0);
			var title = new Paragraph();
			title.Margin = new Thickness(0, 10, 0, 0);
			title.Padding = new Thickness(0);
			// The title line is green when isSelf is true and blue otherwise.
			if (isSelf)
			{
				title.Foreground = new SolidColorBrush(Color.FromRgb(0x42, 0xB4, 0x75));
			}
			else
			{
				title.Foreground = new SolidColorBrush(Color.FromRgb(0, 0, 0xFF));
			}
			title.Inlines.Add(new Run(item.Sender)
			{
			});
			// The leading space in the format string separates the date from the sender name in
			// the title.
			title.Inlines.Add(new Run(item.Date.ToString(" yyyy-MM-dd HH:mm:ss"))
			{
			});
            string cnMessage = string.Empty;
            // When a Chinese translation exists, it is appended to the message in parentheses, for
            // example "Hi(你好)".
            if (!string.IsNullOrWhiteSpace(item.TranslatedMessageZH))
            {
                cnMessage = "(" + item.TranslatedMessageZH + ")";
            }
			section.Blocks.Add(title);
			var content = new Paragraph(new Run(item.Message + cnMessage)
			{
			})
			{
				Padding = new Thickness(0),
				Margin = new Thickness(10, 0, 0, 0),
			};
			// Only the first image URL is shown, as a 500 by 200 image inside a Figure in the
			// message paragraph.
			if (item.ImageUrls != null)
			{
				var image = new JSON.GTA.Controls.Image();
				// Properties set between BeginInit and EndInit are applied together once
				// initialization ends.
				image.BeginInit();
				image.Height = 200;
				image.Width = 500;
				image.UriSource = item.ImageUrls[0];
				image.HorizontalAlignment = HorizontalAlignment.Left;
				image.EndInit();
				var blockContainer = new BlockUIContainer(image);
				blockContainer.Margin = new Thickness(0);
				blockContainer.Padding = new Thickness(0);
				content.Inlines.Add(new Figure(blockContainer)
				{
					Margin = new Thickness(0),
					Padding = new Thickness(5),
				});
			}
			section.Blocks.Add(content);
			return section;
		}

		/// <summary>
		/// 获取Wish的回复
		/// </summary>
		/// <returns></returns>
		public void GetTicketRetrieve(Entity.WishTicket wishTicket, WishShop shop)
		{
			// The worker only swaps in the returned ticket. Redrawing happens in
			// GetTicketRetrieveCallBack.
			this._ticket = this.ticketBll.GetTicketRetrieve(wishTicket, shop);
		}

		/// <summary>
		/// 关闭问题
		/// </summary>
		/// <param name="ticketID"></param>
		public void CloseTicket(string ticketID, WishShop shop)
		{
			// A success message is shown only when the BLL returns true. A false result shows
			// nothing.
			if (this.ticketBll.CloseTicket(ticketID, shop))
			{
				MessageBoxHelper.ShowMessage(lang.CloseTicketSuccess);
			}
		}

		/// <summary>
		/// 请求Wish介入
		/// </summary>
		/// <param name="ticketID"></param>
		public void AppealToWishSupportForTicket(string ticketID, WishShop shop)
		{
			if (this.ticketBll.AppealToWishSupportForTicket(ticketID,shop))
			{
				MessageBoxHelper.ShowMessage(lang.AppealToWishSupportSuccess);
			}
		}

		/// <summary>
		/// 回复买家
		/// </summary>
		/// <param name="ticketID"></param>
		/// <param name="reply"></param>
		public void ReplyTicket(string ticketID, string reply, WishShop shop)
		{
			if (this.ticketBll.ReplyTicket(ticketID, reply, shop))
			{
				MessageBoxHelper.ShowMessage(lang.ReplyTicketSuccess);
			}
		}

		private void DefaultCallBack(ThreadProxyCallbackResult result)
		{
			this.ticketBll.IsWaiting = false;
			if (result != null && result.HasError)
			{
				MessageBoxHelper.ShowMessage(result.Error.Message);
			}
		}

		private void GetTicketRetrieveCallBack(ThreadProxyCallbackResult result)
		{
			this.ticketBll.IsWaiting = false;
			if (result != null)
			{
				if (result.HasError)
				{
					MessageBoxHelper.ShowMessage(result.Error.Message);
					return;
				}
				// The document is cleared first because DisplayDatas appends blocks, so redrawing
				// without clearing would duplicate the thread.
				this.document.Blocks.Clear();
				//重新获取数据，并显示
				this.DisplayDatas(this._ticket);
			}
		}

		private void ReplyTicketCallBack(ThreadProxyCallbackResult result)
		{
			this.ticketBll.IsWaiting = false;
			if (result != null)
			{
				if (result.HasError)
				{
					MessageBoxHelper.ShowMessage(result.Error.Message);
					return;
				}
				// After a successful reply, a message from "merchant" with the current time is
				// added locally instead of fetching the ticket again. The array is rebuilt with
				// one extra entry.
				WishTicketRetrieve sendRetrieve = new WishTicketRetrieve(_ticket);
				sendRetrieve.Message = ticketBll.Content;
				sendRetrieve.Date = DateTime.Now;
				sendRetrieve.Sender = "merchant";
				List<WishTicketRetrieve> allRetrieves = new List<WishTicketRetrieve>();
				allRetrieves.AddRange(_ticket.WishTicketRetrieves.ToList());
				allRetrieves.Add(sendRetrieve);
				_ticket.WishTicketRetrieves = allRetrieves.ToArray();

				this.document.Blocks.Clear();
				//重新显示数据
				this.DisplayDatas(this._ticket);
				// Content is cleared only after its text has been copied into the new message
				// above. Reversing these steps would record an empty reply.
				this.ticketBll.Content = string.Empty;
			}
		}
	}
}
