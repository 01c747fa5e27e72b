/*
 * Dialog that asks for a name, offering the given strings in ComNames, and passes the chosen or
 * typed text to the caller's callback. Blank or whitespace text is refused with a message and the
 * window stays open, while Cancel closes without calling back.
 */
using System.Collections.Generic;
using System.Windows;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 保存商品对应的关系
    /// </summary>
    public partial class SavaCorrespondingRelations : BaseWindow
    {
        public SavaCorrespondingRelations(DelSava delSava, List<string> lisStr)
        {
            InitializeComponent();
            ComNames.ItemsSource = lisStr;
            DelSave = delSava;
        }

        public delegate void DelSava(string name);
        private DelSava DelSave;

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(ComNames.Text))
            {
                DelSave(ComNames.Text);
                Close();
            }
            else
            {
                MessageBoxHelper.ShowMessage("名称不能为空");
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
