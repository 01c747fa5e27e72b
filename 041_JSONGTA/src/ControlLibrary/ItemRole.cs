/*
 * Marks an item as top-level (0) or a submenu item (1).
 */
namespace JSON.GTA.ControlLibrary
{
    public enum ItemRole
    {
        TopLevelItem,
        SubmenuItem,
    }
}
