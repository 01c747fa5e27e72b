using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// DataGridEx 的文字列：TabIndex 决定 Tab 键的移动顺序
    /// </summary>
    public class DataGridExTextColumn : DataGridTextColumn
    {
        public static readonly DependencyProperty TabIndexProperty = DependencyProperty.Register("TabIndex", typeof(int), typeof(DataGridExTextColumn), new PropertyMetadata(0));

        public int TabIndex
        {
            get { return (int)GetValue(TabIndexProperty); }
            set { SetValue(TabIndexProperty, value); }
        }
    }
}
