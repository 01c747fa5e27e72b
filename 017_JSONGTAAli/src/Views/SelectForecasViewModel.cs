/*
 * View model that builds the list of companies available for forecasting and, once one is chosen,
 * the list of its accounts. The constructor flattens every ForecastSupportList from LogisticsBLL's
 * ForecastCompanies into a dictionary from company code to its description. Setting SelectCompany
 * runs GetAccounts, which filters the LogisticsBLL accounts by company id and preselects one only
 * when it is the sole match. The owning dialog reads SelectCompany and SelectAccount when the user
 * confirms.
 */
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using Willv.Logistics.Sdk.Enums;
using JSON.GTA.LogisticsNew.BLL;
using JSON.GTA.LogisticsNew.Model;

namespace JSON.GTA.Ali.Views
{
    public class SelectForecasViewModel : INotifyPropertyChanged
    {
        #region PropertyChanged Support

        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// Raised when a property on this object has a new value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// Raises this object's PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">The property that has a new value.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion // PropertyChanged Support

        public SelectForecasViewModel()
        {
            List<ForecastCompanyConfig> forecastCompanys = LogisticsBLL.CreateInstance().ForecastCompanies;
            ForecastCompanys = new Dictionary<LogisticsCompanyEnum, string>();
            foreach (var item in forecastCompanys)
            {
                foreach (var item2 in item.ForecastSupportList)
                {
                    // The same company can appear under several configs; only the first occurrence
                    // is kept, because Dictionary.Add throws on a repeated key.
                    if (!ForecastCompanys.ContainsKey(item2.CompanyCode))
                    {
                        // The value is the enum's GetDescription text, used as the display label.
                        ForecastCompanys.Add(item2.CompanyCode, item2.CompanyCode.GetDescription());
                    }
                }
            }
        }

        LogisticsCompanyEnum _selectCompany;

        ReadOnlyCollection<LogisticsCompanyAccount> _accounts;
        LogisticsCompanyAccount _selectAccount;

        public Dictionary<LogisticsCompanyEnum, string> ForecastCompanys { get; set; }

        public LogisticsCompanyEnum SelectCompany
        {
            get { return _selectCompany; }
            set
            {
                if (_selectCompany != value)
                {
                    _selectCompany = value;

                    // The company notification is raised before the account list is rebuilt, and
                    // Accounts then raises its own notification.
                    OnPropertyChanged("SelectCompany");
                    if (value != LogisticsCompanyEnum.Unknown)
                    {
                        GetAccounts();
                    }
                    else
                    {
                        // Unknown means no company is selected, so no accounts are offered.
                        Accounts = null;
                    }
                }
            }
        }

        public ReadOnlyCollection<LogisticsCompanyAccount> Accounts
        {
            get { return _accounts; }
            set
            {
                if (_accounts != value)
                {
                    _accounts = value;
                    OnPropertyChanged("Accounts");
                }
            }
        }

        public LogisticsCompanyAccount SelectAccount
        {
            get { return _selectAccount; }
            set
            {
                if (_selectAccount != value)
                {
                    _selectAccount = value;
                    OnPropertyChanged("SelectAccount");
                }
            }
        }

        private void GetAccounts()
        {
            // Accounts match on the enum's integer value, e.g. a company whose underlying value is
            // 5 matches accounts whose LogisticsCompanyId is 5.
            var getaccounts = LogisticsBLL.CreateInstance().Accounts.Where(s => s.LogisticsCompanyId == (int)SelectCompany);
            // Where never returns null, so in practice Any() makes the decision.
            if (getaccounts != null && getaccounts.Any())
            {
                // ToArray takes a snapshot, so the read-only list does not run the query again
                // each time it is enumerated.
                Accounts = new ReadOnlyCollection<LogisticsCompanyAccount>(getaccounts.ToArray());
                // With exactly one account it is preselected; with several, the selection is
                // cleared so that the user has to pick one.
                if (Accounts.Count == 1)
                {
                    SelectAccount = Accounts.FirstOrDefault();
                }
                else
                {
                    SelectAccount = null;
                }
            }
            else
            {
                Accounts = null;
            }
        }
    }
}
