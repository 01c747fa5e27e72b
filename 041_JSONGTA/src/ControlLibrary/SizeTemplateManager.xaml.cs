/*
 * Lists the member's size templates from the server and lets the user add, edit, copy or delete
 * them. Each saved edit and each delete attempt is followed by Reload, which fetches the list
 * again in the background and rebinds it.
 */
using System.Windows;
using GTA.Collect.Model.SizeTempalte;
using JSON.GTA.Utilities;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 尺码模板管理：会员的尺码模板，添加、编辑、复制、删除
    /// </summary>
    public partial class SizeTemplateManager : BaseWindow
    {
        public SizeTemplateManager()
        {
            InitializeComponent();
            // The list is fetched once the window has loaded, not in the constructor.
            Loaded += (s, e) => Reload();
        }

        private void Reload()
        {
            SetIsShowProgressBar(true);
            // The fetch runs off the UI thread; the callback hides the progress bar first, so the
            // bar clears on an error too.
            ThreadProxy.Execute(() => ApiClient.GetSizeTemplateClient().GetList(), result =>
            {
                SetIsShowProgressBar(false);
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                    return;
                }
                templateList.ItemsSource = result.Result as System.Collections.IEnumerable;
            });
        }

        private void Edit(SizeTemplateListModel template, bool isCopy)
        {
            // Reloads only when the edit dialog returns true; a null template means a new one.
            if (new EditSizeTemplate(template, isCopy) { Owner = this }.ShowDialog() == true)
                Reload();
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            Edit(null, false);
        }

        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            if (templateList.SelectedItem is SizeTemplateListModel template)
                Edit(template, false);
        }

        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            if (templateList.SelectedItem is SizeTemplateListModel template)
                Edit(template, true);
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            var template = templateList.SelectedItem as SizeTemplateListModel;
            if (template == null || !MessageBoxHelper.Confirm(string.Format("确定删除尺码模板“{0}”？", template.TemplateName), this))
                return;
            ThreadProxy.Execute(() => ApiClient.GetSizeTemplateClient().Delete(template.TemplateId), result =>
            {
                if (result.HasError)
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                // Reloads even after a failed delete, so the list shows the server's current
                // state.
                Reload();
            });
        }
    }
}
