using System.Windows.Controls;

namespace JSON.GTA.Wish.CustomControls
{
    /// <summary>
    /// Interaction logic for OrderContactNameInfo.xaml
    /// </summary>
    public partial class OrderContactNameInfo : UserControl
    {
        /// <summary>
        /// This code-behind only loads the XAML; the control adds no logic of its own.
        /// </summary>
        public OrderContactNameInfo()
        {
            InitializeComponent();
        }
    }
}
