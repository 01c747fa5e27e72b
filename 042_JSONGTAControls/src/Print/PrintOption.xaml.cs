/*
 * Dialog window that shows a PrintConfig loaded from a file as its data context; Save writes the
 * edited options back to that file and closes with true, while Cancel closes with false and leaves
 * the file untouched.
 */
using FastReport;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Controls.Print
{
    /// <summary>
    /// Interaction logic for PrintOption.xaml
    /// </summary>
    public partial class PrintOption : Window
    {
        PrintConfig _config;

        public PrintOption()
        {
            InitializeComponent();
        }

        public void Bind(string configFile, Report report)
        {
            _config = PrintConfig.Load(configFile, report);
            this.DataContext = _config;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            _config.Save();
            this.DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
