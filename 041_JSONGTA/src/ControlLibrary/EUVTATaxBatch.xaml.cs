/*
 * Modal dialog that collects one tax type and one tax value for bulk assignment; the caller shows
 * it with ShowDialog and, only when it returns true, reads eUVTATaxType and Tax, which the save
 * handler fills in before closing.
 */
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// EUVTATaxBatch.xaml 的交互逻辑
    /// </summary>
    public partial class EUVTATaxBatch : BaseWindow
    {
        public EUVTATaxBatch(EUVTATaxViewModel eUVTATaxManager)
        {
            InitializeComponent();

            this.DataContext = eUVTATaxManager;


            // Preselects the first entry so SelectedItem is set even if the user never touches the
            // list.
            _combox.SelectedIndex = 0;
        }

        /// <summary>
        /// 选择的批量设置类型
        /// </summary>
        public EUVTATaxType eUVTATaxType { get; set; }

        /// <summary>
        /// 批量设置的值
        /// </summary>
        public string Tax { get; set; }

        private void save_Click(object sender, RoutedEventArgs e)
        {
            this.Tax = _texbox.Text;

            this.eUVTATaxType = _combox.SelectedItem.ToEmun<EUVTATaxType>(default(EUVTATaxType));

            DialogResult = true;
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
