/*
 * Defines a byte-backed enum of declaration categories, each tagged with a Display name for
 * presentation.
 */
using JSON.GTA.Logistics.FourPX.OrderOnlineService;
using System.IO;

namespace JSON.GTA.Logistics.FourPX
{
    public enum DeclareType : byte
    {
        [System.ComponentModel.DataAnnotations.Display(Name = "礼品")]
        Gift = 1,
        [System.ComponentModel.DataAnnotations.Display(Name = "文件")]
        File = 2,
        [System.ComponentModel.DataAnnotations.Display(Name = "商品货样")]
        Sample = 3,
        /// <summary>
        /// No member has value 4 or 0, so casting either yields an unnamed value.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "其它")]
        Other = 5
    }
}
