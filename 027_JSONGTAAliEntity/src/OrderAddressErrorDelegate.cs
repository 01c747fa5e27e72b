/*
 * Nests a delegate type that takes a list of orders and returns bool.
 */
using System.Collections.Generic;

namespace JSON.GTA.Ali.Entity
{
    public class OrderAddressErrorDelegate
    {
        public delegate bool ShowOrderAddressError(List<AliOrder> orders);
    }
}
