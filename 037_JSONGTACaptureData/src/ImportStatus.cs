/*
 * Lists three import states with display labels: None shows as all, Import as claimed and
 * NotImport as unclaimed.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.CaptureData
{
    public enum ImportStatus
    {
        [Display(Name = "全部")]
        None,
        [Display(Name = "已认领")]
        Import,
        [Display(Name = "未认领")]
        NotImport
    }
}
