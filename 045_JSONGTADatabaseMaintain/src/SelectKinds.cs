/*
 * Three button choices stored as a byte, 0 to 2, each labelled by a Display attribute that takes
 * its name from the LangForButton resources.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.DatabaseMaintain
{
    public enum SelectKinds : byte
    {
        [Display(ResourceType = typeof(LangForButton), Name = "Retry")]
        Retry = 0,
        [Display(ResourceType = typeof(LangForButton), Name = "Rebuild")]
        Rebuild = 1,
        [Display(ResourceType = typeof(LangForButton), Name = "Ignore")]
        Ignore = 2
    }
}
