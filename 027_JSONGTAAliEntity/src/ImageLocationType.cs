namespace JSON.GTA.Ali.Entity
{
  /// <summary>
  /// Image library locations. allGroup at 0 means every group and acts as the unfiltered choice.
  /// </summary>
  public   enum ImageLocationType : byte
    {
         /// <summary>
      /// 全部分组
      /// </summary>
      allGroup=0,

      /// <summary>
      /// 临时目录
      /// </summary>
      temp=1,

      /// <summary>
      /// 子级分类 
      /// </summary>
      subGroup=2,

      /// <summary>
      /// 未分类
      /// </summary>
      unGroup=3
    }
}
