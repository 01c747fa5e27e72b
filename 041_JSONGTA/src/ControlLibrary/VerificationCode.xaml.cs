/*
 * Shows a modal arithmetic check: the user must type the sum of two random numbers before the
 * dialog returns true. Show builds the window, attaches the owner and returns ShowDialog's result.
 * OK closes the dialog with true only on a correct sum, and Cancel closes it with false.
 */
using System;
using System.Windows;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// VerificationCode.xaml 的交互逻辑
    /// </summary>
    public partial class VerificationCode : BaseWindow
    {
        public VerificationCode(Window owner, string message)
        {
            
            this.InitializeComponent();
            this.txtMessage.Text = message;            
            // Next's upper bound is exclusive, so OneNumber is 0–99 and TwoNumber is 0–9; for
            // example, 42 and 7 expect 49.
            Random r = new Random();
            this.OneNumber = r.Next(0, 100);
            this.TwoNumber = r.Next(0, 10);
            this.txtOneNumber.Text = this.OneNumber.ToString();
            this.txtTwoNumber.Text = this.TwoNumber.ToString();
        }

        private int OneNumber { get; set; }
        private int TwoNumber { get; set; }

        public static bool? Show(string message,Window owner = null)
        {
            VerificationCode f = new VerificationCode(owner, message);
            if (owner != null) f.Owner = Window.GetWindow(owner);
            return f.ShowDialog();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            int results;
            if( int.TryParse(this.txtResults.Text, out results))
            {
                if( this.OneNumber +  this.TwoNumber == results)
                {
                    this.DialogResult = true;
                }
                else
                {
                    MessageBoxHelper.ShowMessage("输入结果不正确，请重新输入！");
                    // Returning without setting DialogResult keeps the dialog open so the user can
                    // try again.
                    return;
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("输入结果不正确，请重新输入！");
                return;
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
