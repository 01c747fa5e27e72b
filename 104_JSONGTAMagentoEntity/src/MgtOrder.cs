/*
 * Represents an order as serializable data: amounts, status and customer names, plus two
 * runtime-only members, Info and LoadStatus. XML serialization skips those two, and they raise
 * PropertyChanged when their value changes. CreatePackage reads Info to propose the next shipping
 * package for the order.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace JSON.GTA.Magento.Entity
{
    [Serializable]
    public class MgtOrder : INotifyPropertyChanged
    {
        public int OrderId { get; set; }
        public string IncrementId { get; set; }
        public string StoreName { get; set; }
        public DateTime? CreatedAt { get; set; }
        public DateTime? UpdatedAt { get; set; }
        public MgtOrderStatus Status { get; set; }
        public string BillingName { get; set; }
        public string ShippingName { get; set; }
        public string CurrencyCode { get; set; }
        public double Subtotal { get; set; }
        public double Shipping { get; set; }
        public double GrandTotal { get; set; }
        public double TotalPaid { get; set; }
        public double TotalRefunded { get; set; }

        /// <summary>
        /// Computed on each read, so XML serialization skips it. It subtracts only TotalPaid, and
        /// TotalRefunded does not enter it. Example: GrandTotal 120 and TotalPaid 45 give 75.
        /// </summary>
        [XmlIgnore]
        public double TotalDue
        {
            get
            {
                return GrandTotal - TotalPaid;
            }
        }

        #region INotify
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Info
        private MgtOrderInfo _info;
        /// <summary>
        /// Info and LoadStatus notify only when the new value differs from the stored one. The
        /// plain auto-properties above raise no notification at all.
        /// </summary>
        [XmlIgnore]
        public MgtOrderInfo Info { get { return _info; } set { if (_info != value) { _info = value; OnPropertyChanged("Info"); } } }
        #endregion

        #region Load Status
        private MgtLoadStatus _loadStatus;
        [XmlIgnore]
        public MgtLoadStatus LoadStatus { get { return _loadStatus; } set { if (_loadStatus != value) { _loadStatus = value; OnPropertyChanged("LoadStatus"); } } }
        #endregion

        /// <summary>
        /// Info must be non-null before calling, because both branches depend on its PackageList
        /// being read first.
        /// </summary>
        public MgtOrderPackage CreatePackage()
        {
            MgtOrderPackage x = new MgtOrderPackage();
            // When packages already exist, the id is IncrementId plus the first two-digit suffix
            // from 01 to 99 not yet used. With IncrementId "A" and "A01" already present, the loop
            // stops at "A02".
            if (Info.PackageList != null && Info.PackageList.Length > 0)
            {
                string pkgId = IncrementId;
                for (int i = 1; i < 100; i++)
                {
                    pkgId = IncrementId + i.ToString("00");
                    if (!Info.PackageList.Contains(p => p.PackageId == pkgId))
                    {
                        break;
                    }
                }

                x.PackageId = pkgId;
                // An additional package copies the first existing package's trade name and
                // declares a fixed weight of 0.5 and a fixed value of 5.
                x.TradeName = Info.PackageList[0].TradeName;
                x.DeclareWeight = 0.5;
                x.DeclareValue = 5;
            }
            else
            {
                // The first package takes the bare IncrementId and declares the order subtotal as
                // its value.
                x.PackageId = IncrementId;
                x.TradeName = "Other";
                x.DeclareWeight = 0.5;
                x.DeclareValue = Subtotal;
            }

            return x;
        }
    }
}
