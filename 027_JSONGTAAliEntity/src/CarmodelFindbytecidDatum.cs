/*
 * Plain data holder with the same fields as CarCascadeData: country, trim, year, engine, model,
 * make, Afid and a numeric CarType.
 */
namespace JSON.GTA.Ali.Entity
{
    public class CarmodelFindbytecidDatum
    {
        public string Country { get; set; }
        public string Trim { get; set; }
        public string Year { get; set; }
        public string Engine { get; set; }
        public string Model { get; set; }
        public string Make { get; set; }
        public string Afid { get; set; }
        public long CarType { get; set; }
    }
}
