/*
 * A plain name and value pair of label-printing configuration, with no behaviour or validation of
 * its own.
 */
namespace JSON.GTA.LogisticsNew.Model
{
    /// <summary>
    /// 面单打印的一项配置（名称与值），随每个要打印的包裹交给物流商（021 PrintManagerModel.PrintConfiguration）
    /// </summary>
    public class LogisticsConfig
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
