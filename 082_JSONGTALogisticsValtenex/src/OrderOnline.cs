/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
using JSON.GTA.Logistics;

namespace JSON.GTA.Logistics.Valtenex
{
    public class OrderOnline
    {
        public OrderOnline() { }
    }
}
