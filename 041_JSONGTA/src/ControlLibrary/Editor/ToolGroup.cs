/*
 * Groups editor tools into one toolbar row and defines the shared separator. Each null passed to a
 * ToolGroup becomes the single ToolBar.Current instance, and a null array gives an empty group.
 * Both types supply a DataTemplateKey that is used to look up their template.
 */
using System.Linq;

namespace JSON.GTA.ControlLibrary.Editor
{
    /// <summary>
    /// 一组工具；组内的 null 或 ToolBar.Current 为分隔符
    /// </summary>
    public class ToolGroup : ITool, IKey
    {
        public ToolGroup(params ITool[] tools)
        {
            Tools = (tools ?? new ITool[0]).Select(t => t ?? ToolBar.Current).ToArray();
        }

        public ITool[] Tools { get; private set; }

        public string Name
        {
            get { return "ToolGroup"; }
        }

        public string DataTemplateKey
        {
            get { return "ToolGroupTemplate"; }
        }
    }

    /// <summary>
    /// 工具组中的分隔符
    /// </summary>
    public sealed class ToolBar : ITool, IKey
    {
        /// <summary>
        /// There is only ever this one instance, because the constructor is private.
        /// </summary>
        public static readonly ToolBar Current = new ToolBar();

        private ToolBar()
        {
        }

        public string Name
        {
            get { return "|"; }
        }

        public string DataTemplateKey
        {
            get { return "ToolSeparatorTemplate"; }
        }
    }
}
