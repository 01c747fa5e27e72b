/*
 * Dialog for picking one or more member marks from a list filled by the XAML. It preselects the
 * marks passed in by matching SeqId and filters the list by mark type. It closes with true only
 * when something is selected, after which the caller reads the choice through GetSelectedMarks.
 * When a PDF path is supplied, it also lets the user open that file and edit marks of the given
 * type.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// SelectMarks.xaml 的交互逻辑
    /// </summary>
    public partial class SelectMarks : BaseWindow
    {
        /// <summary>
        /// Read by Mark_Filter; when true, Exception marks are listed as well.
        /// </summary>
        private readonly bool _isAll;
        string PdfPath;
        MarkType? MarkType;


        public SelectMarks(bool isAll = false, bool isSetting = false, MemberMark[] marks = null, string title = null, string pdfPath = null, MarkType markType = API.Contract.MarkType.Normal)
        {
            _isAll = isAll;

            this.InitializeComponent();

            if (isSetting)
                checkBoxShow.Visibility = Visibility.Visible;

            // Each passed mark is matched to the list item with the same SeqId, because selection
            // needs the list's own instance; marks with no matching item are skipped.
            if (marks != null)
            {
                var array = listBox.Items.OfType<MemberMark>().ToArray();
                foreach (var mark in marks)
                {
                    if (array.FirstOrDefault(o => o.SeqId == mark.SeqId) != null)
                        listBox.SelectedItems.Add(array.FirstOrDefault(o => o.SeqId == mark.SeqId));
                }
            }

            if (title != null)
            {
                this.Title = title;
            }

            // PdfPath and MarkType are set only here, so without a path MarkType stays null and
            // SettingMark_Click does nothing.
            if (pdfPath != null)
            {
                PdfPath = pdfPath;
                this.MarkType = markType;
                _textBlock.Visibility = Visibility.Visible;
            }
        }

        private void Mark_Filter(object sender, FilterEventArgs e)
        {
            var t = (MemberMark)e.Item;
            // IOSS marks are never shown, and Exception marks are shown only when _isAll is true;
            // for example, with _isAll false a Normal mark is accepted and an Exception mark is
            // rejected.
            e.Accepted = t.MType != API.Contract.MarkType.IOSS && (_isAll || !(t.MType == API.Contract.MarkType.Exception));
        }

        public MemberMark[] GetSelectedMarks()
        {
            return listBox.SelectedItems.OfType<MemberMark>().ToArray();
        }


        private void OK_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // With no selection the message is shown and DialogResult is left unset, so the dialog
            // stays open.
            if (listBox.SelectedItems.Count > 0)
                this.DialogResult = true;
            else
                MessageBoxHelper.ShowMessage("请选择将要设置的标记！");
        }

        private void Cancel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            UpdateShopForSetting(false);
        }
        private void UpdateShopForSetting(bool isShow)
        {
            AppUtility.SaveForSetting("IsShopMarkSetting.txt", isShow.ToString());
        }

        private void checkBoxShow_Unchecked(object sender, RoutedEventArgs e)
        {
            UpdateShopForSetting(true);
        }

        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            ProcessHelper.OpenFileSelect(PdfPath);
        }

        private void SettingMark_Click(object sender, RoutedEventArgs e)
        {
            if (MarkType != null)
            {
                MarkView.ShowDialog(Window.GetWindow(this), MarkType.Value);
            }
        }
    }
}
