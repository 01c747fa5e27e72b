/*
 * Holder for a named string value.
 */
namespace JSON.GTA.Logistics.SFHLExpress
{
    public class MyTypes
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
