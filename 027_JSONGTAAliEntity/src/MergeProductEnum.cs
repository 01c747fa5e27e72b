/*
 * Product-merge setting; zero merges products whose Chinese and English names match, and one never
 * merges.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 自动合并产品属性（可以解决有相同属性却不能自动合并的问题）
    /// </summary>
    public enum MergeProductEnum:int
    {
      [Display(Name="合并(中文和英文品名一致)")]
        MergeProductName=0,

        [Display(Name="不合并")]
        Nonjoinder=1
    }
}
