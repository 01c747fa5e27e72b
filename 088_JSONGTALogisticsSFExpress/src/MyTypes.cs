/*
 * Holds a pair of strings, a name and a value.
 */
namespace JSON.GTA.Logistics.SFExpress
{
    public class MyTypes
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
