/*
 * Shared constants: a fixed page size of 20 and a default date-time format string.
 */
namespace JSON.GTA.DHGate.API
{
  public  class   Common
    {
        public const int PageSize = 20;
        public const string DefaultDateTimeFormat = "yyyy-MM-dd HH:mm:ss";
    }
}
