/*
 * A code and name pair describing one transport way, with no behaviour.
 */
namespace JSON.GTA.Logistics.E56
{
    public class TransportWay
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }
}
