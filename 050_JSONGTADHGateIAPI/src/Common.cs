/*
 * Shared constants: a page size of 20 and a date-time format pattern.
 */
namespace JSON.GTA.DHGate.IAPI
{
    public class Common
    {
        public const int PageSize = 20;

        public const string DefaultDateTimeFormat = "yyyy-MM-dd HH:mm:ss";
    }
}
