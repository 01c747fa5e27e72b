/*
 * Two module kinds with no display labels; Relation is zero and therefore the default.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
   public enum ModuleType
    {
      //店铺推荐
      Relation=0,

      //自定义产品
      Custom=1
    }
}
