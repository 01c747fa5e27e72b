/*
 * Tool kinds: Normal = 0, GroupBtn = 1, GroupDropDown = 2.
 */
namespace JSON.GTA.ControlLibrary
{
    public enum ToolKind
    {
        Normal,
        GroupBtn,
        GroupDropDown,
    }
}
