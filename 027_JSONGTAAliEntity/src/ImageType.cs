/*
 * Classifies where an image comes from, with consignment or other as zero.
 */
namespace JSON.GTA.Ali.Entity
{
    public  enum ImageType:int
    {
      ConsignmentOrOther=0,
      ImageBank=1,
      ProductImage=2,
      AliImg=3
    }
}
