/*
 * Pairs a Value code sent to the service with its display Name.
 */
namespace JSON.GTA.Logistics.Ecshipper
{
    public class MyType
    {
        public MyType(string value, string name)
        {
            this.Value = value;
            this.Name = name;
        }

        public string Name { get; set; }

        public string Value { get; set; }
    }
}
