/*
 * Holds a pair of strings, a name and a value, both set by the constructor and writable
 * afterwards.
 */
namespace JSON.GTA.Logistics.SmartParcel
{
    public class MyTypes
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public MyTypes(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }
}
