/*
 * Applies a batch edit to the multilingual product detail of one item, where the value pairs all
 * locale entries with a selector string. The protected pair-based Convert copies the entries,
 * walks the Locale enum and calls the virtual per-locale Convert for each selected locale, which
 * passes that locale's WebDetail to the abstract list Convert and stores the result back.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using JSON.GTA.Ali.BatchEdit;
using JSON.GTA.Ali.BLL;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
  /// <summary>
  /// 批量处理基类
  /// </summary>
  internal abstract class DetailMultilingual<Arg> : JSON.GTA.BatchEditBase.ProcessorBase<KeyValuePair<ReadOnlyCollection<DeTailLocale>, string>, Arg>
  {

    #region method
    public abstract override string Title { get; }
    protected abstract override Arg GetArgumentDefault();

    protected abstract override KeyValuePair<ReadOnlyCollection<DeTailLocale>, string> Process(KeyValuePair<ReadOnlyCollection<DeTailLocale>, string> value, Arg argument);
    /// <summary>
    /// Receives the WebDetail of one locale, or null when that locale has no entry, and returns the
    /// list that replaces it.
    /// </summary>
    protected abstract List<ProductDetailNew> Convert(List<ProductDetailNew> value, Arg argument);
    #endregion
    #region Converter

    /// 批量处理数据转换核心
    /// <summary>
    /// 批量处理数据转换核心
    /// </summary>
    /// <param name="values">需要转换的多语言数据</param>
    /// <param name="locale">当前的语言类型</param>
    /// <param name="argument">用户编辑后的数据类型</param>
    public virtual void Convert(List<DeTailLocale> values, Locale locale, Arg argument)
    {
      var newdetail = Convert(values?.FirstOrDefault(o => o.LocaleType == locale)?.WebDetail, argument);
      // The first matching entry is changed in place, so the caller's entry objects change too;
      // when there is none, a new entry holding only WebDetail is appended.
      if (values.FirstOrDefault(o => o.LocaleType == locale) != null)
      {
        values.FirstOrDefault(o => o.LocaleType == locale).WebDetail = newdetail;
      }
      else
        values.Add(new DeTailLocale() { LocaleType = locale, WebDetail = newdetail });
    }
    /// <summary>
    /// 是否多行
    /// </summary>
    public Boolean IsMultiline { get { return true; } }

    /// 批量处理数据转换核心
    /// <summary>
    /// 批量处理数据转换核心
    /// </summary>
    /// <param name="value">需要转换的多语言数据,Key 表示所有的多语言值,Value表示当前批量处理的语言</param>
    /// <param name="argument">用户编辑后的数据类型</param>
    protected KeyValuePair<ReadOnlyCollection<DeTailLocale>, string> Convert(KeyValuePair<ReadOnlyCollection<DeTailLocale>, string> value, Arg argument)
    {
      // ToList gives a separate list, so entries appended here leave the incoming read-only
      // collection untouched.
      var Result = value.Key?.ToList();
      if (!Result.IsEmptyAndGreaterThanZero())
      {
        Result = new List<DeTailLocale>();
      }
      var Locales = typeof(Locale).GetEnumValues().OfType<Locale>().ToArray();
      foreach (var item in Locales)
      {
        // A selector of "-1" converts every Locale member; otherwise only the member whose name
        // equals the selector is converted, and an unmatched selector returns the copied entries
        // unchanged.
        if (value.Value == "-1")
        {
          Convert(Result, item, argument);
        }
        else if (value.Value == item.ToString())
        {
          Convert(Result, item, argument);
          break;
        }
      }
      return new KeyValuePair<ReadOnlyCollection<DeTailLocale>, string>(new ReadOnlyCollection<DeTailLocale>(Result), value.Value);
    }
    #endregion
  }
}
