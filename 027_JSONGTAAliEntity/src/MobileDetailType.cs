/*
 * Block kind in a mobile detail: text, image or separator.
 */
namespace JSON.GTA.Ali.Entity
{
  public enum MobileDetailType:int
    {
      Text=0,
      Image=1,
      Separator=2
    }
}
