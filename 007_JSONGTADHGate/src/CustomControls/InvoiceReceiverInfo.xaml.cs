/*
 * Shows an invoice's receiver details in a read-only panel and lets the user switch to an editable
 * form. Edit_Click swaps the panels. Save_Click builds a DHReceiver from the input fields and
 * hands it, with the bound invoice, to the current shop's order logic. Cancel_Click reloads every
 * field from its binding source. Both Save_Click and Cancel_Click finish by calling EndEdit to
 * restore the read-only panels.
 */
using JSON.GTA.DHGate.BLL;
using JSON.GTA.DHGate.Entity;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.DHGate.CustomControls
{
    /// <summary>
    /// InvoiceReceiverInfo.xaml 的交互逻辑
    /// </summary>
    public partial class InvoiceReceiverInfo : UserControl
    {
        public DHInvoice Value
        {
            get { return (DHInvoice)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        /// <summary>
        /// Registered with a null default, so Value stays null until a binding or caller supplies
        /// an invoice; Save_Click passes it on unchanged.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(DHInvoice), typeof(InvoiceReceiverInfo), new PropertyMetadata(null));


        public InvoiceReceiverInfo()
        {
            InitializeComponent();
        }

        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            BeginEdit();
        }

        private void BeginEdit()
        {
            // The read panel and edit button hide while the write panel and its save and cancel
            // buttons show; EndEdit sets exactly the opposite state.
            read.Visibility = Visibility.Collapsed;
            write.Visibility = Visibility.Visible;
            edit.Visibility = Visibility.Collapsed;
            save.Visibility = Visibility.Visible;
            cancelEdit.Visibility = Visibility.Visible;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            DHReceiver receiver = new DHReceiver
            {
                FirstName = txtFirstName.Text,
                LastName = txtLastName.Text,
                AddressLine1 = txtAddressLine1.Text,
                AddressLine2 = txtAddressLine2.Text,
                City = txtCity.Text,
                State = txtState.Text,
                Country = (string)cmbCountry.SelectedValue,
                PostalCode = txtPostalCode.Text,
                Tel = txtTel.Text,
                Email = txtEmail.Text
            };
            // Runs before EndEdit, so if SetReceiver throws, the form stays in edit mode with the
            // typed values still in place.
            OrderBLL.CreateInstance(AppContext.CurrentShop).SetReceiver(Value, receiver);

            EndEdit();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // UpdateTarget copies each binding's source value back into its control, discarding
            // what was typed. Each control here therefore needs a binding on that property, since
            // GetBindingExpression returns null otherwise.
            txtFirstName.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
            txtLastName.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
            txtAddressLine1.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
            txtAddressLine2.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
            txtCity.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
            txtState.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
            cmbCountry.GetBindingExpression(ComboBox.SelectedValueProperty).UpdateTarget();
            txtPostalCode.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
            txtTel.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
            txtEmail.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
            EndEdit();
        }

        private void EndEdit()
        {
            read.Visibility = Visibility.Visible;
            write.Visibility = Visibility.Collapsed;
            edit.Visibility = Visibility.Visible;
            save.Visibility = Visibility.Collapsed;
            cancelEdit.Visibility = Visibility.Collapsed;
        }
    }


}
