/*
 * Asks the user to confirm a batch product publish and shows the product count. In multi-language
 * mode it shows a reminder; in English-only mode it hides the reminder and shrinks the window.
 * Skip and Continue both close the dialog with true, but each sets a different ProcessMode.
 * Callers should read ProcessMode only after a true result.
 */
using System.Windows;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.Views
{
	/// <summary>
	/// 确认发布产品
	/// </summary>
	public partial class ConfirmPublishProduct : JSON.GTA.ControlLibrary.BaseWindow
	{
		public ConfirmPublishProduct(int productNumber,bool isMultilin)
		{
			this.InitializeComponent();
            this.productNum.Text = productNumber.ToString();
            if (isMultilin)
            {
                remind.Visibility = System.Windows.Visibility.Visible;
                root.Title = "批量发布产品-多语种";
            }
            else
            {
                // English-only mode has no reminder to show, so the window is cut to 200 high to
                // close the gap.
                remind.Visibility = System.Windows.Visibility.Collapsed;
                root.Title = "批量发布产品-仅英语";
                root.Height = 200;
            }
		}

        /// <summary>
        /// 处理模式
        /// </summary>
        /// <value>The process mode.</value>
		public ProhibitedProcessModes ProcessMode
		{
            // Cancel never assigns this, so after a false result it keeps the enum's default
            // value.
            get;
            private set;
		}

        private void Skip_Click(object sender, RoutedEventArgs e)
        {
            // Skip maps to the Exception mode, and Continue below maps to Ignore.
            ProcessMode = ProhibitedProcessModes.Exception;
            this.DialogResult = true;
        }

        private void Continue_Click(object sender, RoutedEventArgs e)
        {
            ProcessMode = ProhibitedProcessModes.Ignore;
            this.DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
	}
}
