/*
 * Plain pair of settable strings; RusOrder.InsureTypes lists them, and order building reads Value.
 */
namespace JSON.GTA.Logistics.Ralvivan
{
  /// <summary>
  /// 用来区分Combox存放保险类型的数据结构
  /// </summary>
  public class Map
  {
    #region Public Property

    public string Name
    {
      get;
      set;
    }

    public string Value
    {
      get;
      set;
    }

    #endregion
  }
}
