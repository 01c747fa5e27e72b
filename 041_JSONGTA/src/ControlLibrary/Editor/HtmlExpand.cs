using mshtml;

namespace JSON.GTA.ControlLibrary.Editor
{
    /// <summary>
    /// 编辑器 HTML 文档的拓展方法
    /// </summary>
    public static class HtmlExpand
    {
        /// <summary>
        /// 从 element 起（含自身）向上找第一个标签名为 tagName 的元素，找不到时返回 null
        /// </summary>
        public static IHTMLElement FindParentElement(IHTMLElement element, string tagName)
        {
            while (element != null)
            {
                if (string.Equals(element.tagName, tagName, System.StringComparison.OrdinalIgnoreCase))
                {
                    return element;
                }
                element = element.parentElement;
            }
            return null;
        }

        /// <summary>
        /// 单元格作为元素
        /// </summary>
        public static IHTMLElement GetElement(this IHTMLTableCell cell)
        {
            return (IHTMLElement)cell;
        }

        /// <summary>
        /// 行作为元素
        /// </summary>
        public static IHTMLElement GetElement(this IHTMLTableRow row)
        {
            return (IHTMLElement)row;
        }

        /// <summary>
        /// 表格作为元素
        /// </summary>
        public static IHTMLElement GetElement(this IHTMLTable table)
        {
            return (IHTMLElement)table;
        }
    }
}
