/*
 * Defines a fixed set of order tabs: one group for all invoices, one for invoices flagged as
 * exceptions, and one for each of five local statuses. Filter decides whether an invoice belongs
 * to a group. Statistics recounts every group from an invoice array and writes Count, which raises
 * PropertyChanged only when the number changes. Exception invoices are kept out of every status
 * group. Each invoice therefore lands in All plus exactly one other group, or in All alone when
 * its status is none of the five.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA.Wish.Entity
{
    public class WishOrderGroup : INotifyPropertyChanged
    {
        #region NotifyProperty

        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        //分组的Key
        public bool IsAll { get; private set; }
        public bool IsException { get; private set; }
        public WishOrderLocalStatus LocalStatus { get; private set; }

        //标题
        public string Title { get; private set; }
        /// <summary>
        /// Checks the flags before LocalStatus, because the All and Exception groups leave
        /// LocalStatus at its enum default; a status group returns the name of its enum member.
        /// </summary>
        public string Key
        {
            get
            {
                if (this.IsAll)
                    return "All";
                if (this.IsException)
                    return "Exception";
                return this.LocalStatus.ToString();
            }
        }

        private int _count;
        public int Count
        {
            get { return this._count; }
            private set
            {
                if (this._count != value)
                {
                    this._count = value;
                    this.OnPropertyChanged("Count");
                }
            }
        }

        /// <summary>
        /// Applies the same rules as the counting in Statistics: a WaitSend invoice flagged as an
        /// exception passes the All and Exception groups but not the WaitSend group.
        /// </summary>
        public bool Filter(WishInvoice item)
        {
            if (this.IsAll) return true;
            if (this.IsException) return item.IsException;
            return !item.IsException && item.LocalStatus == this.LocalStatus;
        }

        public WishOrderGroup()
        {
            this.IsException = false;
            this.IsAll = false;

        }
        /// <summary>
        /// Chains to the public constructor, which clears both flags, then takes Title from
        /// DisplayHelper for the given status.
        /// </summary>
        private WishOrderGroup(WishOrderLocalStatus localStatus) : this()
        {
            this.LocalStatus = localStatus;
            this.Title = DisplayHelper.GetDisplayName(localStatus);
        }

        /// <summary>
        /// The object initializers can set the private setters because they run inside the class.
        /// Groups are returned in array order.
        /// </summary>
        public static WishOrderGroup[] CreateInstances()
        {
            return new WishOrderGroup[]
            {
                new WishOrderGroup(){IsAll=true,Title="所有订单" },
                new WishOrderGroup(){IsException=true,Title="异常订单" },
                new WishOrderGroup(WishOrderLocalStatus.Other  ),
                new WishOrderGroup(WishOrderLocalStatus.WaitSend  ),
                new WishOrderGroup(WishOrderLocalStatus.PackDelivery  ),
                new WishOrderGroup(WishOrderLocalStatus.SendOff  ),
                new WishOrderGroup(WishOrderLocalStatus.Finish  ),
            };
        }

        /// <summary>
        /// Counts all invoices in one pass, then assigns the totals group by group. Example: three
        /// invoices, two WaitSend and one WaitSend flagged as an exception, give All 3, Exception
        /// 1, WaitSend 2 and 0 for the rest. A null array sets every group to 0, and a group whose
        /// status is none of the five cases falls to default and also gets 0.
        /// </summary>
        public static void Statistics(WishOrderGroup[] groups, WishInvoice[] datas)
        {
            if (datas != null)
            {
                int ex = 0;
                int other = 0;
                int waits = 0;
                int package = 0;
                int send = 0;
                int finish = 0;
                foreach (var order in datas)
                {
                    if (order.IsException)
                    {
                        ex++;
                        continue;
                    }
                    switch (order.LocalStatus)
                    {
                        case WishOrderLocalStatus.Other: other++; break;
                        case WishOrderLocalStatus.WaitSend: waits++; break;
                        case WishOrderLocalStatus.PackDelivery: package++; break;
                        case WishOrderLocalStatus.SendOff: send++; break;
                        case WishOrderLocalStatus.Finish: finish++; break;
                    }
                }

                foreach (var g in groups)
                {
                    if (g.IsAll)
                    {
                        g.Count = datas.Length;
                        continue;
                    }
                    if (g.IsException)
                    {
                        g.Count = ex;
                        continue;
                    }
                    switch (g.LocalStatus)
                    {
                        case WishOrderLocalStatus.Other: g.Count = other; break;
                        case WishOrderLocalStatus.WaitSend: g.Count = waits; break;
                        case WishOrderLocalStatus.PackDelivery: g.Count = package; break;
                        case WishOrderLocalStatus.SendOff: g.Count = send; break;
                        case WishOrderLocalStatus.Finish: g.Count = finish; break;
                        default:
                            g.Count = 0;
                            break;
                    }
                }
            }
            else
            {
                foreach (var g in groups)
                {
                    g.Count = 0;
                }
            }
        }

    }
}
