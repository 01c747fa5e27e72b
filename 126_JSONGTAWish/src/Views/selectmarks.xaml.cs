/*
 * Lets the user pick member marks. The filter accepts every MemberMark except MarkType.Other, and
 * also hides Address unless the window was built with isAll true. OK requires at least one
 * selection, and callers read the result through GetSelectedMarks.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using System.Diagnostics.CodeAnalysis;

namespace JSON.GTA.Wish.Views
{
    /// <summary>
    /// SelectMarks.xaml 的交互逻辑
    /// </summary>
    public partial class SelectMarks : BaseWindow
    {
        private readonly bool _isAll;

        public SelectMarks(bool isAll = false)
        {
            _isAll = isAll;
            InitializeComponent();
        }



        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        void Mark_Filter(object sender, FilterEventArgs e)
        {
            // The cast expects every filtered item to be a MemberMark.
            var item = (MemberMark)e.Item;

            // With _isAll false, both Other and Address marks are rejected; with it true, only
            // Other marks are.
            e.Accepted = item.MType != MarkType.Other
                         && (_isAll || item.MType != MarkType.Address);
        }

        public MemberMark[] GetSelectedMarks()
        {
            return listBox.SelectedItems.OfType<MemberMark>().ToArray();
        }

        void OK_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (listBox.SelectedItems.Count > 0)
            {
                // Setting DialogResult closes the window. With nothing selected the window stays
                // open and shows the message instead.
                DialogResult = true;
                return;
            }
            MessageBoxHelper.ShowMessage(Lang.NotSelectMarkItemsMessage);
        }

        void Cancel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
