/*
 * Gives each shop one shared notification object, cached by shop id in a static dictionary, and
 * routes notification requests to the matching NotifyAPI call according to the requested type.
 */
using JSON.GTA.Entity;
using JSON.GTA.Wish.API;
using JSON.GTA.Wish.Entity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using GTA.Collect.Model;

namespace JSON.GTA.Wish.BLL
{
    /// <summary>
    /// Wish通知相关的方法
    /// </summary>
    public class NotifyBLL : BaseBLL
    {
        /// <summary>
        /// Entries are never removed, so each instance lives for the rest of the process.
        /// </summary>
        private static readonly Dictionary<long, NotifyBLL> _instances = new Dictionary<long, NotifyBLL>();

        private NotifyAPI _notifyAPI;
        private OnlineShop _currentShop;
        public NotifyBLL(OnlineShop currentShop)
            : base(currentShop)
        {
            _notifyAPI = new NotifyAPI();
            _currentShop = currentShop;
        }
        public static NotifyBLL CreateInstance(OnlineShop currentShop)
        {
            // The lock keeps two threads from creating separate instances for the same shop id.
            lock (_instances)
            {
                NotifyBLL instance;
                // Lookup is by ShopId alone, so a later call with a different OnlineShop object
                // with the same id gets the first instance, whose shop is the first object passed.
                if (!_instances.TryGetValue(currentShop.ShopId, out instance))
                {
                    instance = new NotifyBLL(currentShop);
                    _instances[currentShop.ShopId] = instance;
                }
                return instance;
            }
        }

        /// <summary>
        /// 获取Wish
        /// 通知
        /// </summary>
        /// <param name="shop"></param>
        /// <param name="CurrentPage"></param>
        /// <param name="notifyType"></param>
        /// <returns></returns>
        public WishNotify[] GetNotifications(WishShop shop, int CurrentPage, NotifyType notifyType)
        {
            // A type not handled by the switch leaves this null, so callers can receive null.
            WishNotify[] results = null;
            switch (notifyType)
            {
                case NotifyType.Notify:
                    // CurrentPage is only used for Notify and Infractions; announcements and
                    // system updates are fetched without paging.
                    results = _notifyAPI.GetNotifications(CurrentPage, shop);
                    break;
                case NotifyType.DbAnnouncement:
                    results = _notifyAPI.GetDbAnnouncement(shop);
                    break;
                case NotifyType.Infractions:
                    results = _notifyAPI.GetInfractions(CurrentPage, shop);
                    break;
                case NotifyType.SysUpdatesNotify:
                    results = _notifyAPI.GetSysUpdatesNotify(shop);
                    break;
                default:
                    break;
            }
            return results;
        }

    }
}
