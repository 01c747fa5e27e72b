/*
 * Parses a text status into FrozenStatus: the IN_FROZEN name in any case, or "1", gives IN_FROZEN,
 * and anything else, null included, gives NO_FROZEN.
 */
namespace JSON.GTA.Ali.Entity
{
    public static class FrozenStatusHelper
    {
        public static FrozenStatus ConvertTo(string value)
        {
            if (string.Compare(value, FrozenStatus.IN_FROZEN.ToString(), true) == 0 || value == "1")
            {
                return FrozenStatus.IN_FROZEN;
            }

            return FrozenStatus.NO_FROZEN;
        }
    }
}
