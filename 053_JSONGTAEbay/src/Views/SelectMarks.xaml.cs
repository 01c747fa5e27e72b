/*
 * A dialog that lists member marks for multi-selection. Its filter hides marks of type Sort and
 * Brand. OK sets DialogResult to true only when at least one item is selected, and the caller then
 * reads the choice through GetSelectedMarks.
 */
using System.Linq;
using System.Windows;
using System.Windows.Data;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ebay.Views
{
    /// <summary>
    /// Interaction logic for the SelectMarks.xaml
    /// </summary>
    public partial class SelectMarks : BaseWindow
    {
        public SelectMarks()
        {
            InitializeComponent();
        }

        private void Mark_Filter(object sender, FilterEventArgs e)
        {


            var item = (MemberMark)e.Item;
            e.Accepted = item.MType != MarkType.Sort && item.MType != MarkType.Brand;
        }

        /// <summary>
        /// 返回选中的标记项列表
        /// </summary>
        public MemberMark[] GetSelectedMarks()
        {
            // OfType skips any selected item that is not a MemberMark instead of throwing.
            return listBox.SelectedItems.OfType<MemberMark>().ToArray();
        }

        private void OK_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            if (listBox.SelectedItems.Count > 0)
            {
                DialogResult = true;
            }
            else
            {
                MessageBoxHelper.ShowMessage(Lang.NotSelectMarkItemsMessage);
            }
        }

        private void Cancel_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
