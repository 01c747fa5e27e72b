/*
 * Keeps a local copy of the platform country list in step with the online API. Get serves the
 * local copy, and when it is empty refills it synchronously through GetOnline. When the copy
 * exists but the sync log reports NeedSync, Get queues GetOnline as a background task and returns
 * the current local rows. GetOnline clears the table, re-adds each fetched country and stamps the
 * sync time under Platform scope, so one timestamp serves every shop.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Tasks;
using System;
using System.Collections.Generic;
namespace JSON.GTA.Ali.BLL
{
    public class Country
    {
        private ICountryAPI countryAPI;
        private ICountryDAL countryDAL;
        public Country(ONLINE_SHOP shop)
        {
            this.CurrentShop = shop;
            countryAPI = global::JSON.GTA.Ali.AliFactory.APIFactory.CreateCountryAPI();
            countryDAL = DALFactory.DALFactory.CreateCountryDAL(shop);
        }
        public ONLINE_SHOP CurrentShop
        {
            get;
            set;
        }
        public IList<AliCountry> GetOnline()
        {
            var countries = countryAPI.Get();
            // If clearing fails, the fetched list is still returned, but nothing is stored and no
            // sync time is recorded. A null fetch still leaves the table cleared and the time
            // stamped.
            if (!countryDAL.DelAll())
                return countries;
            if (countries != null)
            {
                foreach (var country in countries)
                    EnsureLocalCountryLatest(country);
            }
            {
                var syncLog = SyncLog.GetInstance(CurrentShop);
                syncLog.SetLastAsyncTime(SyncLogType.CountrySync, DateTime.Now, SynlogScope.Platform, null, true);
            }
            return countries;
        }
        private bool EnsureLocalCountryLatest(AliCountry country)
        {
            if (country == null)
                return false;
            // An existing row is updated, otherwise the country is added; GetOnline ignores the
            // returned flag.
            if (countryDAL.Exist(country))
                return countryDAL.Update(country);
            else
                return countryDAL.Add(country);
        }
        public IList<AliCountry> Get(out GTATask task)
        {
            IList<AliCountry> countries = countryDAL.GetAll();
            var syncLog = SyncLog.GetInstance(CurrentShop);
            bool needSync = false;
            needSync = syncLog.IsAsyncData(SyncLogType.CountrySync, SynlogScope.Platform) == SynclogState.NeedSync;
            if (countries == null || countries.Count <= 0)
            {
                // The caller has already waited for the synchronous refresh, so no task is
                // returned here.
                task = null;
                countries = GetOnline();
            }
            else
            {
                if (needSync)
                {
                    var taskName = RSBll.SyncCountries;
                    task = new GTATask(taskName, (Func<IList<AliCountry>>)GetOnline, false, false);
                    TaskEngine.AddTask(task);
                }
                else
                    task = null;
            }
            return countries;
        }
    }
}
