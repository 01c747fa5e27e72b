/*
 * Holds a country code and full name; ToString returns only the full name.
 */
namespace JSON.GTA.Ali.Entity
{
    public class AliCountry
    {
        public string Code { get; set; }
        public string FullName { get; set; }

        public override string ToString()
        {
            return FullName;
        }
    }
}
