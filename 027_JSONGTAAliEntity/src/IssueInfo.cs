/*
 * Holds issue details for one order, whose ID is fixed at construction, and ranks instances by
 * IssueStatus so they can be sorted.
 */
using System;

using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Entity
{
    public class IssueInfo : IComparable
    {
        public IssueInfo(long orderID)
        {
            this.OrderID = orderID;
        }

        public long OrderID { get; private set; }
        public string IssueModel { get; set; }
        public string ReasonCategoryId { get; set; }
        public string IssueStatus { get; set; }

        public int CompareTo(object obj)
        {
            if (obj != null)
            {
                IssueInfo p = (IssueInfo)obj;
                // The other object's status is the first argument, so sorting gives descending,
                // case-insensitive status order, and a non-IssueInfo argument fails the cast.
                return string.Compare(p.IssueStatus, this.IssueStatus, true);
            }
            else
            {
                // A null argument ranks equal when this status is empty, otherwise lower.
                if (string.IsNullOrEmpty(IssueStatus))
                {
                    return 0;
                }
                return 1;
            }
        }
    }
}
