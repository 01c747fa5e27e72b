/*
 * Builds one order-search filter per MgtOrderSearchItemKey value, each pairing a localized title
 * with a test on an MgtOrder's status and amount due. CreateInstances walks the keys and calls the
 * private constructor, which hands GetTitle's text to the base type. OnFilter defers to the static
 * Filter, so callers can also test an order against a key without an instance.
 */
using JSON.GTA.Magento.Entity;
using System;
using System.Linq.Expressions;
using JSON.GTA.Magento.DAL;

namespace JSON.GTA.Magento.BLL
{
    public class MgtOrderSearchItem : JSON.GTA.BLL.SearchItemBase<MgtOrder, MgtOrderSearchItemKey>
    {
        private MgtOrderSearchItem(MgtOrderSearchItemKey key) : base(GetTitle(key), key, false) { }

        /// <summary>
        /// Pending, PaymentReview and PendingPayment count as pending, and WaitingPayment builds on
        /// this.
        /// </summary>
        public static bool CheckIsPending(MgtOrderStatus value)
        {
            return value == MgtOrderStatus.Pending || value == MgtOrderStatus.PaymentReview || value == MgtOrderStatus.PendingPayment;
        }

        public static bool Filter(MgtOrder value, MgtOrderSearchItemKey key)
        {
            switch (key)
            {
                case MgtOrderSearchItemKey.WaitingPayment:
                    // Because && binds tighter than ||, this matches any pending status, or
                    // PendingPayPal with a positive balance. For example, PendingPayPal with
                    // TotalDue 12.5 lands here, while the same status with TotalDue 0.0 lands in
                    // AwaitingShipping.
                    return CheckIsPending(value.Status) || value.Status == MgtOrderStatus.PendingPayPal && value.TotalDue > 0.0;
                case MgtOrderSearchItemKey.AwaitingShipping:
                    return value.Status == MgtOrderStatus.PendingPayPal && value.TotalDue == 0.0;
                case MgtOrderSearchItemKey.Complete:
                    return value.Status == MgtOrderStatus.Complete;
                case MgtOrderSearchItemKey.Holded:
                    return value.Status == MgtOrderStatus.Holded;
                case MgtOrderSearchItemKey.Closed:
                    return value.Status == MgtOrderStatus.Closed;
                case MgtOrderSearchItemKey.Canceled:
                    return value.Status == MgtOrderStatus.Canceled;
                // All, and any key without a case, matches every order.
                default:
                    return true;
            }
        }

        protected override bool OnFilter(MgtOrder value)
        {
            return Filter(value, Key);
        }

        private static string GetTitle(MgtOrderSearchItemKey key)
        {
            switch (key)
            {
                // Keys without a case get an empty title.
                default: return string.Empty;
                case MgtOrderSearchItemKey.All: return lang.OrderSearchItemKeyAll;
                case MgtOrderSearchItemKey.WaitingPayment: return lang.OrderSearchItemKeyWaitingPayment;
                case MgtOrderSearchItemKey.AwaitingShipping: return lang.OrderSearchItemKeyAwaitingShipping;
                case MgtOrderSearchItemKey.Complete: return lang.OrderSearchItemKeyComplete;
                case MgtOrderSearchItemKey.Holded: return lang.OrderSearchItemKeyHolded;
                case MgtOrderSearchItemKey.Closed: return lang.OrderSearchItemKeyClosed;
                case MgtOrderSearchItemKey.Canceled: return lang.OrderSearchItemKeyCanceled;
            }
        }

        /// <summary>
        /// Returns one item per enum value, in the order Enum.GetValues yields them, so the array
        /// length tracks the enum.
        /// </summary>
        public static MgtOrderSearchItem[] CreateInstances()
        {
            Array keys = Enum.GetValues(typeof(MgtOrderSearchItemKey));
            MgtOrderSearchItem[] result = new MgtOrderSearchItem[keys.Length];
            int i = 0;

            foreach (MgtOrderSearchItemKey key in keys)
                result[i++] = new MgtOrderSearchItem(key);

            return result;
        }
    }
}
