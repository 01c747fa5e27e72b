/*
 * Carries a freight quote for a named service: an actual and a standard Freight value, each with
 * amount, cents, factor and Currency, plus an error code.
 */
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.Entity
{
    public class AliFreightInfo 
    {
        public string ServiceName { get; set; }


        public Freight ActualFreight { get; set; }

        public Freight StandardFreight { get; set; }

        public int ErrorCode { get; set; }

        public class Freight
        {
            public double Amount { get; set; }


            public int Cent { get; set; }

            /// <summary>
            /// Has no storage of its own and reads through Currency, which must be set before this
            /// is read.
            /// </summary>
            public string CurrencyCode { get { return Currency.CurrencyCode; } }

            public int CentFactor { get; set; }

            public Currency Currency { get; set; }
        }
    }
}
