/*
 * Plain data holder for one tracking event, with its date, description, address, signer name and
 * status as settable properties.
 */
#region NameSpace

using System;
using System.ComponentModel.DataAnnotations;

#endregion

namespace JSON.GTA.Ali.Entity
{
    public class TrackingProcess
    {
        public DateTime EventDate { get; set; }
        public string EventDesc { get; set; }
        public string Address { get; set; }
        public string SignedName { get; set; }
        public string Status { get; set; }
    }
}
