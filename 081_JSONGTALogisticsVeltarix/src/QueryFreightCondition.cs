/*
 * Serializable freight query input holding a destination country and a weight, both checked when
 * the object is constructed.
 */
using System;
using System.Runtime.Serialization;
using JSON.Veltarix.API.Contract;

namespace JSON.GTA.Logistics.Veltarix
{
    [DataContract]
    public class QueryFreightCondition
    {
        [DataMember]
        public string Country { get; private set; }

        [DataMember]
        public double Weight { get; private set; }

        [DataMember]
        public ChannelKinds ChannelKind { get; private set; }

        public QueryFreightCondition(string country, double weight)
        {
            // A blank or whitespace-only country and a weight of zero or less both throw.
            // ChannelKind is not assigned here and keeps its enum default.
            if (string.IsNullOrWhiteSpace(country))
            {
                throw new ArgumentNullException("country");
            }
            if (weight <= 0)
            {
                throw new ArgumentNullException("weight");
            }
            this.Country = country;
            this.Weight = weight;
        }
    }
}
