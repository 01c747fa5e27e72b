/*
 * A plain data holder for a channel's id, name and code, with no behavior.
 */
namespace JSON.GTA.Logistics.Alsator
{
    public class SZChannel
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }
    }
}
