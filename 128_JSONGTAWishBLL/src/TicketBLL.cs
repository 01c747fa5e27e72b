/*
 * Gives one cached object per shop for working with Wish support tickets. CreateInstance returns
 * the cached TicketBLL for a ShopId, although the public constructor can still create more. Every
 * ticket method passes its arguments straight to a TicketAPI created with the instance. The
 * WishShop argument, not the shop given to the constructor, selects the store each call acts for.
 * IsWaiting and Content notify only when their value changes.
 */
using System.Collections.Generic;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Wish.API;
using JSON.GTA.Wish.Entity;

namespace JSON.GTA.Wish.BLL
{
    public class TicketBLL:BaseBLL
    {
        private TicketAPI _ticketAPI;

        public TicketBLL(OnlineShop currentShop)
            :base(currentShop)
        {
            _ticketAPI = new TicketAPI();
        }
        #region 单实例
        /// <summary>
        /// Cache keyed by ShopId widened to long. The lock below makes concurrent requests for one
        /// id share a single instance.
        /// </summary>
        private static readonly Dictionary<long, TicketBLL> _instances = new Dictionary<long, TicketBLL>();
        public static TicketBLL CreateInstance(OnlineShop currentShop)
        {
            lock (_instances)
            {
                TicketBLL instance;
                if (!_instances.TryGetValue((long)(currentShop.ShopId), out instance))
                {
                    instance = new TicketBLL(currentShop);
                    _instances[(long)(currentShop.ShopId)] = instance;
                }
                return instance;
            }
        }
        #endregion

        #region 属性 用控制等待动画
        private bool _isWaiting;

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

        private string _content;

        public string Content
        {
            get { return _content; }
            set
            {
                if(_content != value)
                {
                    _content = value;
                    OnPropertyChanged("Content");
                }
            }
        }
      

        #endregion

        #region 工单方法

        /// <summary>
        /// start and limit are passed through unchanged as the paging window.
        /// </summary>
        public WishTicket[] GetAllTicket(int start, int limit,WishShop shop)
        {
            return _ticketAPI.GetAllWishTicket(start, limit,shop);
        }

        public WishTicket GetTicketRetrieve(WishTicket wishTicket, WishShop shop)
        {
            // Only the ID of wishTicket is used; a fresh ticket is returned, not the argument.
            return _ticketAPI.GetWishTicket(wishTicket.ID,shop);
        }

        public bool ReplyTicket(string ticketID, string reply,WishShop shop)
        {
            return _ticketAPI.ReplyToTicket(ticketID, reply,shop);
        }

        public bool CloseTicket(string ticketID,WishShop shop)
        {
            return _ticketAPI.CloseTicket(ticketID,shop);
        }

        public bool AppealToWishSupportForTicket(string ticketID, WishShop shop)
        {
            return _ticketAPI.AppealToWishSupportTicket(ticketID, shop);
        }
        #endregion
    }
}
