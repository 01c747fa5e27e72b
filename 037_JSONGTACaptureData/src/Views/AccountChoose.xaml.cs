/*
 * Modal picker that lists the given accounts in a combo box and preselects the first. On execute
 * it exposes the chosen item as Member and closes with true.
 */
using GTA.Collect.Model.CollectBox;
using JSON.GTA.ControlLibrary;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.CaptureData.Views
{
    /// <summary>
    /// AccountChoose.xaml 的交互逻辑
    /// </summary>
    public partial class AccountChoose : BaseWindow
    {
        public AccountChoose(TaoBaoGlobalMember[] taoBaoGlobalMembers)
        {
            InitializeComponent();
            _comboBox.ItemsSource = taoBaoGlobalMembers;
            _comboBox.SelectedIndex = 0;
        }
        public TaoBaoGlobalMember Member { get; set; }

        private void BtExecute_Click(object sender, RoutedEventArgs e)
        {
            // The as cast yields null when nothing is selected.
            Member = _comboBox.SelectedItem as TaoBaoGlobalMember;
            this.DialogResult = true;
        }
    }
}
