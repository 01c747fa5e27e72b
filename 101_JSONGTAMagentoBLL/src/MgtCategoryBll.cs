/*
 * Keeps one category tree per shop. OnInit creates an API client and a DAL for the shop. OnLoad
 * reads the stored tree and falls back to OnRefresh when the store returns null. OnRefresh fetches
 * from the API and saves the result before returning it. The finished tree lands in Root, which
 * raises PropertyChanged and then RootChanged.
 */
using System;
using System.Collections.Generic;
using JSON.GTA.Utilities;
using JSON.GTA.Entity;
using JSON.GTA.Magento.DAL;
using JSON.GTA.Magento.IAPI;
using JSON.GTA.Magento.IDAL;


namespace JSON.GTA.Magento.BLL
{
    public class MgtCategoryBll : Base<Entity.MgtCategory>
    {
        private IMgtCategoryApi _api;
        private IMgtCategoryDAL _dal;
        /// <summary>
        /// Static and shared by all shops; lookup relies on OnlineShop's Equals and GetHashCode.
        /// </summary>
        private static Dictionary<OnlineShop, MgtCategoryBll> _dict = new Dictionary<OnlineShop, MgtCategoryBll>();
        private Entity.MgtCategory _root;

        private MgtCategoryBll(OnlineShop shop)
            : base(shop)
        {
        }

        protected override void OnInit()
        {
            _api = APIFactory.APIFactory.CreateCategoryAPI((ONLINE_SHOP)CurrentShop);
            _dal = JSON.GTA.Magento.DAL.DALFactory.EnsureInstance().CreateCategoryDAL((ONLINE_SHOP)CurrentShop);
        }

        protected override void OnCallback(Entity.MgtCategory value)
        {
            this.Root = value;
        }

        protected override Entity.MgtCategory OnLoad()
        {
            Entity.MgtCategory result = _dal.GetTree();
            if (result == null)
            {
                // A null from the store triggers a fetch that is also saved, so later loads can
                // read it locally.
                return OnRefresh();
            }
            else
            {
                return result;
            }
        }

        protected override Entity.MgtCategory OnRefresh()
        {
            var result = _api.GetTree();
            // Saving before returning is what lets the next OnLoad find the tree without calling
            // the API.
            _dal.Save(result);

            return result;
        }

        public Entity.MgtCategory Root
        {
            get { return _root; }
            set
            {
                if (_root != value)
                {
                    _root = value;
                    OnPropertyChanged("Root");
                    OnRootChanged();
                }
            }
        }

        public event EventHandler RootChanged;
        protected virtual void OnRootChanged()
        {
            if (RootChanged != null)
            {
                RootChanged(this, EventArgs.Empty);
            }
        }

        public static MgtCategoryBll CreateInstance(OnlineShop currentShop)
        {
            MgtCategoryBll result;
            // Only the first call for a shop builds an instance, which starts a load in its
            // constructor; later calls return that instance without reloading.
            if (!_dict.TryGetValue(currentShop, out result))
            {
                result = new MgtCategoryBll(currentShop);
                _dict[currentShop] = result;
            }
            return result;
        }
    }
}
