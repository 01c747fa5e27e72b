namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 选项：确认窗口里随所选项一起提供的一个选项（OptionCollection 的一项）
    /// </summary>
    public class Option
    {
    }
}
