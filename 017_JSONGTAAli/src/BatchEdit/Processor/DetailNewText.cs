/*
 * Adds or replaces a text block in the web detail of the selected locales, with Index choosing the
 * mode: 1 prepends, 2 appends and 3 replaces the whole list with one ProductDetailNewForHtml whose
 * Contents is the argument text. Title and DataTemplateKey map the same index to a caption and a
 * template key, falling back to the number itself.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
  internal class DetailNewText : DetailMultilingual<string>
  {
    /// <summary>
    /// 前面添加：1.<br />
    /// 后面添加：2.<br />
    /// 全部替换：3.
    /// </summary>
    private int Index;
    public DetailNewText(int index)
    {
      Index = index;
    }
    public override string Title
    {
      get
      {
        switch (this.Index)
        {
          case 1: return "前面添加";
          case 2: return "后面添加";
          case 3: return "全部替换";
          default: return this.Index.ToString();
        }
      }
    }
    public override string DataTemplateKey
    {
      get
      {
        switch (this.Index)
        {
          case 1: return "FrontAddTextProcessor";
          case 2: return "BehindAddTextProcessor";
          case 3: return "ReplaceAllTextProcessor";
          default: return this.Index.ToString();
        }
      }
    }
    /// <summary>
    /// With this empty default, an unedited argument still inserts a block whose Contents is empty.
    /// </summary>
    protected override string GetArgumentDefault() { return ""; }

    /// <summary>
    /// Example with an existing list [A, B] and argument "x": Index 1 returns a new list [x, A, B],
    /// Index 2 adds x to the passed list itself giving [A, B, x], and Index 3 returns [x]; when the
    /// list fails the IsEmptyAndGreaterThanZero check, modes 1 and 2 also return [x], and any other
    /// Index returns the input unchanged.
    /// </summary>
    protected override List<ProductDetailNew> Convert(List<ProductDetailNew> value, string argument)
    {
      switch (Index)
      {
        case 1:
          if (value.IsEmptyAndGreaterThanZero())
          {
            var newvalue = new List<ProductDetailNew>()
                        {
                            new ProductDetailNewForHtml(){Contents = argument}
                        };
            newvalue.AddRange(value);
            return newvalue;
          }
          else
          {

            value = new List<ProductDetailNew>();
            value.Add(new ProductDetailNewForHtml() { Contents = argument });
          }
          break;
        case 2:
          if (value.IsEmptyAndGreaterThanZero())
          {
            value.Add(new ProductDetailNewForHtml() { Contents = argument });

          }
          else
          {

            value = new List<ProductDetailNew>();
            value.Add(new ProductDetailNewForHtml() { Contents = argument });
          }
          break;
        case 3:

          value = new List<ProductDetailNew>();
          value.Add(new ProductDetailNewForHtml() { Contents = argument });

          break;
        default:
          break;
      }
      return value;
    }
    protected override KeyValuePair<ReadOnlyCollection<DeTailLocale>, string> Process(KeyValuePair<ReadOnlyCollection<DeTailLocale>, string> value, string argument)
    {
      return Convert(value, argument);
    }
  }
}
