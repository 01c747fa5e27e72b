/*
 * Same three members and values as MobileDetailType, but it is a separate type, so converting
 * between them needs a cast.
 */
namespace JSON.GTA.Ali.Entity
{
  public enum MobileDetailType1 : int
  {
    Text = 0,
    Image = 1,
    Separator = 2
  }
}
