/*
 * Manages the website list of an online shop, keeping one instance per shop in a static
 * dictionary. OnInit creates the store accessor and the remote service accessor that OnLoad and
 * OnRefresh depend on. Loading reads the local store first and refreshes from the remote service
 * when the store is empty. A refresh removes stored websites that the remote list no longer
 * contains, saves every fetched website, and returns the list; OnCallback assigns it to Items,
 * which raises the change notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON;
using JSON.GTA.Magento.Entity;

namespace JSON.GTA.Magento.BLL
{
    public class MgtWebsiteBll : Base<MgtWebsite[]>
    {
        static Dictionary<JSON.GTA.Entity.OnlineShop, MgtWebsiteBll> _dict = new Dictionary<JSON.GTA.Entity.OnlineShop, MgtWebsiteBll>();

        private JSON.GTA.Magento.IDAL.IMgtWebsiteDAL _dal;
        private JSON.GTA.Magento.IAPI.IMgtWebsiteApi _api;
        private MgtWebsite[] _items;

        private MgtWebsiteBll(JSON.GTA.Entity.OnlineShop currentShop)
            : base(currentShop)
        {
        }

        public static MgtWebsiteBll CreateInstance(JSON.GTA.Entity.OnlineShop currentShop)
        {
            MgtWebsiteBll bll;
            // Dictionary lookup uses the shop's equality, so repeated calls for an equal shop
            // return the first instance created.
            if (!_dict.TryGetValue(currentShop, out bll))
            {
                bll = new MgtWebsiteBll(currentShop);
                _dict[currentShop] = bll;
            }
            return bll;
        }

        public MgtWebsite[] Items
        {
            get { return _items; }
            set
            {
                // This is a reference comparison: assigning the same array raises nothing, but a
                // new array with identical contents raises both notifications.
                if (_items != value)
                {
                    _items = value;
                    OnPropertyChanged("Items");
                    OnItemsChanged();
                }
            }
        }

        public event EventHandler ItemsChanged;

        protected virtual void OnItemsChanged()
        {
            if (ItemsChanged != null)
            {
                ItemsChanged.Invoke(this, EventArgs.Empty);
            }
        }

        protected override void OnInit()
        {
            _dal = JSON.GTA.Magento.DAL.DALFactory.EnsureInstance().CreateWebsiteDAL((JSON.GTA.Entity.ONLINE_SHOP)CurrentShop);
            _api = APIFactory.APIFactory.CreateWebsiteApi((JSON.GTA.Entity.ONLINE_SHOP)CurrentShop);
        }

        protected override void OnCallback(MgtWebsite[] value)
        {
            Items = value;
        }

        protected override MgtWebsite[] OnLoad()
        {
            var lst = _dal.GetList();
            // A null or empty store falls back to the remote service, whose refresh also saves the
            // results, so a later load can be served from the store.
            if (lst == null || lst.Length == 0)
            {
                return OnRefresh();
            }
            else
            {
                return lst;
            }
        }

        protected override MgtWebsite[] OnRefresh()
        {
            var lst = _api.GetList();
            if (lst != null)
            {
                // Removal compares against the in-memory Items by WebsiteId, e.g. Items {1, 2, 3}
                // and remote {1, 3} removes website 2; with Items null, nothing is removed.
                if (Items != null)
                {
                    foreach (var item in Items)
                    {
                        if (!lst.Contains(temp => temp.WebsiteId == item.WebsiteId))
                        {
                            _dal.Remove(item);
                        }
                    }
                }

                foreach (var item in lst)
                {
                    _dal.Save(item);
                }
            }
            // A null remote result leaves the store untouched and is returned as is.
            return lst;
        }
    }
}
