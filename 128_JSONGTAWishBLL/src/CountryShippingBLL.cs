/*
 * Declares a business-logic class whose only member is an empty parameterless constructor.
 */
namespace JSON.GTA.Wish.BLL
{
    public class CountryShippingBll
    {
        public CountryShippingBll()
        {
        }
    }
}
