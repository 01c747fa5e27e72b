/*
 * Plain data holder for one order shipment: its identifiers, optional creation time, total
 * quantity and tracking entries, with no logic of its own.
 */
namespace JSON.GTA.Magento.Entity
{
    using System;

    /// <summary>
     /// A Magento order shipment class.
     /// </summary>
    public class MgtOrderShipment
    {
        public int ShipmentID { get; set; }

        public string ShipmentIncrementID { get; set; }

        public DateTime? CreatedAt { get; set; }

        public int TotalQuantity { get; set; }

        public MgtOrderTrackInfo[] Tracks { get; set; }
    }
}
