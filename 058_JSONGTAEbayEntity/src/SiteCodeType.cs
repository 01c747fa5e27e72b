/*
 * Lists the site codes as an enum whose members take implicit integer values in declaration order,
 * so US is 0 and CanadaFrench is 25.
 */
namespace JSON.GTA.Ebay.Entity
{
    /// <summary>
    /// Site Codes
    /// </summary>
    public enum EbaySiteCodeType
    {
        US,
        Canada,
        UK,
        Australia,
        Austria,
        Belgium_French,
        France,
        Germany,
        Italy,
        Belgium_Dutch,
        Netherlands,
        Spain,
        Switzerland,
        Taiwan,
        eBayMotors,
        HongKong,
        Singapore,
        India,
        China,
        Ireland,
        Malaysia,
        Philippines,
        Poland,
        Sweden,
        CustomCode,
        /// <summary>
        /// Adding members after this one leaves every existing integer value unchanged.
        /// </summary>
        CanadaFrench
    }
}
