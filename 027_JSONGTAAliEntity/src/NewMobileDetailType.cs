/*
 * Block kind in the newer mobile detail; here Image is 0 and Text is 1, the reverse of
 * MobileDetailType.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
  public enum NewMobileDetailType:int
    {
      Image=0,
      Text=1,
      TextImage=2,
      Media=3,
      Dynamic=4,
      Html=5
    }

}
