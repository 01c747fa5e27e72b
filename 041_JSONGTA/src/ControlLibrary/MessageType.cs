/*
 * Three message levels, from Information to Error.
 */
namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 消息框显示的消息类别（MessageBoxHelper.ShowMessage(message, type)）
    /// </summary>
    public enum MessageType
    {
        Information,
        Warning,
        Error
    }
}
