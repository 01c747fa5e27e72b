using System;
using System.Reflection;
using System.Windows;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// OrderManage.xaml.cs declares the fields of its elements itself. In OrderManage.xaml those
    /// elements carry the field's name as x:Uid instead of x:Name (which would declare them again),
    /// and this handler sets the field as each element is built, inside InitializeComponent.
    /// </summary>
    public partial class OrderManage
    {
        private void Field_Initialized(object sender, EventArgs e)
        {
            Root = this;
            var element = (UIElement)sender;
            GetType().GetField(element.Uid, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(this, element);
        }
    }
}
