/*
 * Thin wrapper over TrendingSearchApi that returns hot and rising search words for a category id,
 * passing the id straight through.
 */
using System.Collections.Generic;

namespace JSON.GTA.BLL
{
    public class TrendingSearchBLL
    {
        private TrendingSearch.TrendingSearchApi _api;
        public TrendingSearchBLL()
        {
            _api = new TrendingSearch.TrendingSearchApi();
        }

        private static TrendingSearchBLL _settingBLL;

        /// <summary>
        /// Creates one shared instance on the first call and returns it afterwards; the public
        /// constructor still allows separate instances.
        /// </summary>
        public static TrendingSearchBLL CreateInstance()
        {
            if (_settingBLL == null)
            {
                _settingBLL = new TrendingSearchBLL();
            }
            return _settingBLL;
        }

        public List<TrendingSearch.HotWords> GetHotWords(long categoryId)
        {
            return _api.GetHotWords(categoryId);
        }

        public List<TrendingSearch.SoarWords> GetSoarWords(long categoryId)
        {
            return _api.GetSoarWords(categoryId);
        }

    }
}
