/*
 * Connects the CNE logistics service to the application using a client account that it loads on
 * construction. If the account fails validation, the user is asked for it. Order creation and
 * label printing are handed to dialogs that receive this object. A single PDF label is fetched by
 * downloading from the label address with a signed query string. Its own validation forwards the
 * account's errors.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using JSON.GTA;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Logistics.Cnexps
{
    public class CneLogistics: ILogistics2, IDisposable, ILogistics5, System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.IDataErrorInfo
    {
        public CneLogistics(LogisticsCompany company)
        {
            // Company always returns CNE, so the account saved for that company is read. A missing
            // or malformed entry leaves the account invalid, which triggers the prompt on the next
            // line.
            this.Account = new ClientAccount(LogisticsClientHelper.Read(this.Company));
            this.CheckAndInputClientAccount(false);
        }

        [field: NonSerializedAttribute()]
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        internal bool CheckAndInputClientAccount(bool isForce = false)
        {
            // The dialog opens when forced or when the account has validation errors; a valid
            // account returns true without prompting.
            if (isForce || !string.IsNullOrWhiteSpace(this.Account.Error))
            {
                if (InputClientAccount.ShowDialog(this.Account))
                {
                    // Saves the id and then the key, which is the two-item layout the
                    // ClientAccount array constructor parses back. A null id is written as an
                    // empty string.
                    LogisticsClientHelper.Save(this.Company, new string[] { this.Account.AccountId.ToString(), this.Account.AccountKey });
                    return true;
                }
                else
                {
                    // False only when the dialog is cancelled, in which case nothing is saved.
                    return false;
                }
            }
            return true;
        }

        public ClientAccount Account { get; private set; }

        public string Error
        {
            get { return this["Account"]; }
        }

        public string this[string columnName]
        {
            get
            {
                if (columnName == "Account")
                {
                    return this.Account.Error;
                }
                return string.Empty;
            }
        }

        public LogisticsCompany Company
        {
            get { return LogisticsCompany.CNE; }
        }

        public bool CreateOrders(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            return CreateOrder.ShowDialog(datas, type, this);
        }

        public LogisticsResult2 QueryLogisticsInfo(LogisticsPackage packageList, ShopType type)
        {
            throw new NotSupportedException();
        }

        public bool GetPrintLabels(LogisticsPackage[] packageList, ShopType type)
        {
            // ShowDialog yields a nullable bool, so a null result counts as not printed.
            return new PrintLabels(LogisticsHelper.GetTrackingNumberList(packageList), this).ShowDialog() == true;
        }

        public void Dispose()
        {
        }

        public byte[] GetPdfLabel(LogisticsPacket package, ShopType type)
        {
            using (System.Net.WebClient wbClient = new System.Net.WebClient())
            {
                string uri = Helper.BuildUri(Helper.LabelsUrl, SetPrint(package.TrackNumber));
                // DownloadData throws on a failed request; on success the response bytes are
                // returned unchanged.
                byte[] data = wbClient.DownloadData(uri);
                return data;
            }
        }

        private System.Collections.Specialized.NameValueCollection SetPrint(string trackingNumber)
        {
            // Joining a single-item array returns the number itself, so "ABC123" stays "ABC123".
            string trackingNumbers = string.Join(",", new string[] { trackingNumber});
            string IcID = Account.AccountId.ToString();
            string IcKey = Account.AccountKey;
            string cNos = trackingNumbers;
            System.Collections.Specialized.NameValueCollection queryString = new System.Collections.Specialized.NameValueCollection();
            queryString.Add("icID", IcID);
            queryString.Add("cNos", cNos);
            string template = "label10x10_0";
            queryString.Add("ptemp", template);
            // The key is never sent in the query and only enters the signature input. For example,
            // id 1001, number "ABC123" and key "k" give "1001ABC123k".
            string signature = Helper.GenMD5(IcID + cNos + IcKey);
            queryString.Add("signature", signature);
            return queryString;
        }
    }
}
