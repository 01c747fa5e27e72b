namespace JSON.GTA.Logistics.GardeVia
{
    /// <summary>
    /// Text shown (Name) and code sent (Value).
    /// </summary>
    public class MyTypes
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
