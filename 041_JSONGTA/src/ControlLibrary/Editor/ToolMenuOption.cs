/*
 * Pairs a dropdown option's display name with the value passed when it runs; ToString returns the
 * name so the option displays as its name.
 */
namespace JSON.GTA.ControlLibrary.Editor
{
    /// <summary>
    /// 下拉工具菜单的选项：显示文字和执行时的参数
    /// </summary>
    public class ToolMenuOption
    {
        public ToolMenuOption(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public object Value { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
