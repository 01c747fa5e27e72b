/*
 * Upload lifecycle of an image, from not uploaded through uploading to uploaded, failed or
 * duplicate.
 */
namespace JSON.GTA.Ali.Entity
{
    public enum ImageState : int
    {
        NoUpload=0,
        WaitUpload=1,
        Uploading=2,
        Uploaded=3,
        UploadFail=4,
        UploadedTemp=5,
       // 重复图片
        DuplicateImage=6
    }
}
