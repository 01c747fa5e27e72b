/*
 * Three byte-backed choices, Retry (0), Rebuild (1) and Ignore (2), each taking its display name
 * from the LangForButton resource entry of the same key.
 */
using System.Data.Common;
using System.Data.SQLite;
using JSON.GTA.BasicLibrary;
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.DAL.DB
{
    public enum SelectKinds : byte
    {
        [Display(ResourceType = typeof(LangForButton), Name = "Retry")]
        Retry,
        [Display(ResourceType = typeof(LangForButton), Name = "Rebuild")]
        Rebuild,
        [Display(ResourceType = typeof(LangForButton), Name = "Ignore")]
        Ignore
    }
}
