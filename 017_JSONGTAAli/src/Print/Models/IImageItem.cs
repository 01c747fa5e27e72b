/*
 * Image item with raw picture bytes and a downloaded flag.
 */
namespace JSON.GTA.Ali.Print.Models
{

    interface IImageItem
    {
        bool IsDownloaded { get; set; }

        byte[] Picture { get; set; }
    }
}
