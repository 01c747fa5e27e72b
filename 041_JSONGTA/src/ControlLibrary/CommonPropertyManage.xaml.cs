/*
 * Editor for custom SKU properties. The list is bound to the shared CommonPropertyBLL instance,
 * and the text boxes show the property held in _editing. Show is the one path that fills the boxes
 * and syncs the list selection. Save validates through CommonPropertyText, writes into _editing or
 * a new property, and stores it through the BLL. System properties keep their name and Chinese
 * name read-only, but their values stay editable.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.BLL;
using JSON.GTA.Entity;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 自定义规格：the member's own SKU properties and their values (CommonPropertyBLL, kept in
    /// the local CommonProperty store), which SelectCommonProperty offers when editing products.
    /// </summary>
    public partial class CommonPropertyManage : BaseWindow
    {
        private readonly CommonPropertyBLL _bll;
        /// <summary>
        /// Null means the boxes describe a new property that Save will create.
        /// </summary>
        private CommonSkuProperty _editing;

        public CommonPropertyManage()
        {
            InitializeComponent();
            DataContext = _bll = CommonPropertyBLL.EnsureInstance();
            // Opens on the BLL's last selected property, or else the first one; with an empty
            // list, Show(null) starts a new property.
            Show(_bll.SelectedItem ?? _bll.Datas.FirstOrDefault());
        }

        private void Show(CommonSkuProperty property)
        {
            _editing = property;
            // _editing is set before the selection changes, so the SelectionChanged this raises
            // finds the property already being edited and doesn't call Show again.
            if (listBox.SelectedItem != property)
            {
                listBox.SelectedItem = property;
            }
            nameText.Text = property != null ? property.PropertyName : string.Empty;
            cnNameText.Text = property != null ? property.PropertyCnName : string.Empty;
            valuesText.Text = property != null ? CommonPropertyText.Format(property.PropertyValues) : string.Empty;
            bool editable = property == null || !property.IsSystem;
            nameText.IsReadOnly = !editable;
            cnNameText.IsReadOnly = !editable;
        }

        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var property = listBox.SelectedItem as CommonSkuProperty;
            // A null selection, as raised by Add_Click, is ignored, so the blank boxes for a new
            // property aren't overwritten.
            if (property != null && property != _editing)
            {
                Show(property);
            }
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the selection first raises SelectionChanged with null, which is ignored;
            // Show(null) then empties the boxes and sets _editing to null.
            listBox.SelectedItem = null;
            Show(null);
            nameText.Focus();
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            var property = listBox.SelectedItem as CommonSkuProperty;
            if (property == null)
            {
                return;
            }
            if (property.IsSystem)
            {
                MessageBoxHelper.ShowMessage("系统规格不能删除");
                return;
            }
            if (MessageBoxHelper.ConfirmYesNo(string.Format("确定删除规格“{0}”？", property.PropertyName), null))
            {
                _bll.Delete(property);
                if (_bll.SelectedItem == property)
                {
                    _bll.SelectedItem = null;
                }
                // After a delete, the first remaining property is shown, or a blank new one if
                // none are left.
                Show(_bll.Datas.FirstOrDefault());
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            var name = nameText.Text.Trim();
            var values = CommonPropertyText.Parse(valuesText.Text);
            // Check skips _editing when looking for duplicate names, so saving a property under
            // its own name passes.
            var error = CommonPropertyText.Check(name, values, _bll.Datas, _editing);
            if (error != null)
            {
                MessageBoxHelper.ShowMessage(error);
                return;
            }
            // Without _editing, a new object is created; Show then makes it _editing, so a second
            // Save updates it instead of adding another.
            var property = _editing ?? new CommonSkuProperty();
            property.PropertyName = name;
            property.PropertyCnName = cnNameText.Text.Trim();
            property.PropertyValues = values;
            _bll.Save(property);
            Show(property);
            MessageBoxHelper.ShowMessage("保存成功");
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
