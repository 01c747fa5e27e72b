/*
 * Plain tracking result made of a title and a list of time-and-note entries. Infos is null until
 * it is assigned.
 */
using System;
using System.Collections.Generic;

namespace JSON.GTA.Logistics.Veltarix
{
    public class TrackingInfos
    {
        public string Title {get;set;}

        public List<DetailInfo> Infos { get; set; }
    }

    public class DetailInfo
    {
        public DateTime Time { get; set; }

        public string Note { get; set; }
    }
}
