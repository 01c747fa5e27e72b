/*
 * Holds a unit's code with its Chinese and English names, set through the constructor and left
 * writable afterwards.
 */
namespace JSON.GTA.Logistics.FourPX
{
    public class UnitInfo
    {
        public UnitInfo(string code, string cnname, string enname)
        {
            this.Code = code;
            this.CNName = cnname;
            this.EnName = enname;
        }

        public string Code { get; set; }

        public string CNName { get; set; }

        public string EnName { get; set; }
    }
}
