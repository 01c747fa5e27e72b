/*
 * Shows text with a caption in a standard WPF message box.
 */
namespace JSON.GTA.Ali
{
    internal class Message
    {
        public static void Show(string messageBoxText, string caption)
        {
            System.Windows.MessageBox.Show(messageBoxText, caption);
        }
    }
}
