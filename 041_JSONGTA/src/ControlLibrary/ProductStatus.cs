/*
 * Product listing states numbered 0 to 3 from onSelling, with lowercase member names and Chinese
 * Display labels.
 */
namespace JSON.GTA.ControlLibrary
{
    public enum ProductStatus
    {
        [System.ComponentModel.DataAnnotations.Display(Name = "销售中")]
        onSelling,
        [System.ComponentModel.DataAnnotations.Display(Name = "下架")]
        offline,
        [System.ComponentModel.DataAnnotations.Display(Name = "审核中")]
        auditing,
        [System.ComponentModel.DataAnnotations.Display(Name = "审核不通过")]
        editingRequired
    }
}
