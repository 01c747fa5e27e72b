/*
 * Collection of order packets owned by one AliOrder, built on AsyncObservableCollection with the
 * given SynchronizationContext. Each insert or replacement links the packet to the owner order
 * before storing it.
 */
using System.Threading;
using JSON.GTA.ComponentModel;

namespace JSON.GTA.Ali.Entity
{
    public class AsyncOrderPacketObservable<T> : AsyncObservableCollection<T> where T : OrderPacketInfo
    {
        public AsyncOrderPacketObservable(SynchronizationContext current, AliOrder order)
            : base(current)
        {
            OwnerOrder = order;
        }

        public AliOrder OwnerOrder { get; private set; }

        protected override void InsertItem(int index, T item)
        {
            // A null item throws here, before it reaches the base collection.
            item.ShipOrder = OwnerOrder;
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, T item)
        {
            item.ShipOrder = OwnerOrder;
            base.SetItem(index, item);
        }
    }
}
