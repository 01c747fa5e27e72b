/*
 * Clears the new-style description of the selected locales by setting WebDetail, MobileDetail or
 * both to null, with EmptyDetailInfo carrying which detail kind to clear and handling its display
 * text and JSON round trip.
 */
using JSON.GTA.Ali.Entity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using JSON.GTA.Ali.BLL;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
  /// <summary>
  /// 清空描述的批量处理
  /// </summary>
  internal class EmptyDetailProcessor : DetailMultilingual<EmptyDetailInfo>
  {
    #region method
    public override string Title
    {
      get { return "根据所选条件来清空新版描述"; }
    }
    public override string DataTemplateKey
    {
      get { return "EmptyDescribeProcessor"; }
    }
    protected override EmptyDetailInfo GetArgumentDefault()
    {
      return new EmptyDetailInfo();
    }

    protected override KeyValuePair<ReadOnlyCollection<DeTailLocale>, string> Process(KeyValuePair<ReadOnlyCollection<DeTailLocale>, string> value, EmptyDetailInfo argument)
    {
      return Convert(value, argument);
    }

    #endregion
    #region Converter
    /// <summary>
    /// Unlike the base version this never adds an entry: when the list fails the
    /// IsEmptyAndGreaterThanZero check or has no entry for the locale, nothing changes.
    /// </summary>
    public override void Convert(List<DeTailLocale> values, Locale locale, EmptyDetailInfo argument)
    {
      if (values.IsEmptyAndGreaterThanZero())
      {
        var locales = values.FirstOrDefault(o => o.LocaleType == locale);

        if (locales != null)
        {
          // A DetailType of "-1" clears both details; any other value is parsed as a DetailType
          // name or number, Enum.Parse throws on text it cannot parse, and a parsed member other
          // than the two handled ones leaves the entry as it is.
          if (argument.DetailType.Equals("-1"))
          {
            locales.WebDetail = Convert(locales.WebDetail, argument);
            locales.MobileDetail = Convert(locales.MobileDetail, argument);
            return;
          }
          switch ((DetailType)Enum.Parse(typeof(DetailType), argument.DetailType))
          {
            case DetailType.WebDetail:
              locales.WebDetail = Convert(locales.WebDetail, argument);
              break;
            case DetailType.MobileDetail:
              locales.MobileDetail = Convert(locales.MobileDetail, argument);
              break;
          }
        }
      }
    }
    /// <summary>
    /// Returns null whatever it is given, which is what clearing stores into the chosen detail.
    /// </summary>
    protected override List<ProductDetailNew> Convert(List<ProductDetailNew> value, EmptyDetailInfo argument)
    {
      return null;
    }
    #endregion
  }
  /// <summary>
  /// 清除描述信息
  /// </summary>
  public class EmptyDetailInfo : ProcessorConvert
  {
    /// <summary>
    /// 默认为-1:全部类型  其他参考DetailType
    /// </summary>
    public String DetailType { get { return _detailType; } set { if (_detailType != value) { _detailType = value; OnPropertyChanged("DetailType"); } } }
    /// <summary>
    /// 默认为-1:全部类型  其他参考DetailType
    /// </summary>
    private String _detailType = "-1";

    /// <summary>
    /// 用于展示 批量操作的条件
    /// </summary>
    public override string ToString()
    {
   
      // Shows 全部 for "-1" and otherwise the display name of the parsed DetailType member.
      return string.Format("清空描述的条件为描述的类型:{0}", 
        DetailType == "-1"?"全部": DisplayHelper.GetDisplayName((DetailType)Enum.Parse(typeof(DetailType), DetailType)));
    }

    /// <summary>
    /// 序列化方法
    /// </summary>
    public override String SerializeObject()
    {
      // Writes an object with a single DetailType property, which DeserializeObject reads back by
      // that same name.
      return base.SerializeObject(new { DetailType});
    }
    /// <summary>
    /// 反序列化
    /// </summary>
    /// <param name="Data">序列化后的数据</param>
    public override void DeserializeObject(string Data)
    {
      var jobj = JObject.Parse(Data);
      DetailType = jobj.Value<string>("DetailType");
    }
  }
}
