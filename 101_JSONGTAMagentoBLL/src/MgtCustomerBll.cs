/*
 * Holds the customer groups of one shop, fetched through a customer API client created in OnInit.
 * Load and Refresh both call the API, since OnRefresh just calls OnLoad. CreateInstance caches one
 * instance per shop in a static dictionary, and GetAddress passes an address lookup straight to
 * the API.
 */
using System.Collections.Generic;
using JSON.GTA.Utilities;
using JSON.GTA.Entity;
using JSON.GTA.Logistics;
using JSON.GTA.Magento.IAPI.MagentoService;
using JSON.GTA.Magento.IAPI;

namespace JSON.GTA.Magento.BLL
{
    public class MgtCustomerBll : Base<customerGroupEntity[]>
    {
        private IMgtCustomerApi _api;
        private static Dictionary<OnlineShop, MgtCustomerBll> _dictionary = new Dictionary<OnlineShop, MgtCustomerBll>();
        private customerGroupEntity[] _groups;

        /// <summary>
        /// Private, so instances come only from CreateInstance.
        /// </summary>
        private MgtCustomerBll(OnlineShop currentShop) : base(currentShop) { }

        protected override void OnInit()
        {
            _api = APIFactory.APIFactory.CreateCustomerApi((ONLINE_SHOP)CurrentShop);
        }
        protected override void OnCallback(customerGroupEntity[] value)
        {
            Groups = value;
        }
        protected override customerGroupEntity[] OnLoad()
        {
            return _api.GetGroups();
        }
        protected override customerGroupEntity[] OnRefresh()
        {
            return OnLoad();
        }

        public customerGroupEntity[] Groups
        {
            get { return _groups; }
            // Private setter, so Groups changes only through OnCallback after a load or refresh.
            private set
            {
                if (_groups != value)
                {
                    _groups = value;
                    OnPropertyChanged("Groups");
                }
            }
        }

        public static MgtCustomerBll CreateInstance(OnlineShop currentShop)
        {
            MgtCustomerBll result;
            // Only the first call for a shop builds an instance and starts its load; later calls
            // return the cached one.
            if (!_dictionary.TryGetValue(currentShop, out result))
            {
                result = new MgtCustomerBll(currentShop);
                _dictionary[currentShop] = result;
            }

            return result;
        }



        public customerAddressEntityItem GetAddress(int addressId)
        {
            // Runs directly on the caller's thread, outside ThreadProxy, and ignores IsRunning.
            return _api.GetAddress(addressId);
        }

    }
}
