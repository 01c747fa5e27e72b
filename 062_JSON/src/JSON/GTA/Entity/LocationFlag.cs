/*
 * Declares LocationFlag, whose zero value All is also its default value.
 */
namespace JSON.GTA.Entity
{
    public enum LocationFlag
    {
        All = 0,
        OrderManage = 1
    }
}
