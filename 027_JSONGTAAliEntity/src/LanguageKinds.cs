/*
 * Two language codes, with Chinese as zero and English as one.
 */
namespace JSON.GTA.Ali.Entity
{
  public enum LanguageKinds:int
    {
        zh=0,
        en=1
    }
}
