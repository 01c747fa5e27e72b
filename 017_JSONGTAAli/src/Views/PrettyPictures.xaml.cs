/*
 * Lets the user swap product images. The constructor drops blank and duplicate addresses and wraps
 * each remaining one in an ImagesData marked Translate. Each row has a browse button for picking a
 * file. On OK, only the items whose new address differs from the original are kept, and the dialog
 * closes only if at least one image was changed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.ControlLibrary.MelroDex;

namespace JSON.GTA.Ali
{
    /// <summary>
    /// 一键美图：列出要美化的图片，每张可换成美化后的图片（地址或本地文件）；
    /// 替换后 Data 为换过的图片（InitialImagesUrl 原图，TranslatedImagesUrl 新图，类型 ImagesDataType.Translate）
    /// </summary>
    public partial class PrettyPictures : BaseWindow
    {
        private readonly ImagesData[] _items;

        public PrettyPictures(string[] images)
        {
            InitializeComponent();
            // A null array gives an empty list, and duplicates are matched exactly; ["a", " ",
            // "a", "b"] becomes two items, a and b.
            _items = (images ?? new string[0]).Where(i => !string.IsNullOrWhiteSpace(i)).Distinct().Select(i => new ImagesData(i) { Type = ImagesDataType.Translate }).ToArray();
            pictures.ItemsSource = _items;
            Data = new List<ImagesData>();
        }

        /// <summary>
        /// 换过的图片
        /// </summary>
        public List<ImagesData> Data { get; private set; }

        /// <summary>
        /// 填了新图的项（新图与原图相同的不算）
        /// </summary>
        public static List<ImagesData> Changed(IEnumerable<ImagesData> items)
        {
            // The new address is trimmed before the comparison but the original is not, so a copy
            // of the original with trailing spaces does not count as a change.
            return items.Where(i => !string.IsNullOrWhiteSpace(i.TranslatedImagesUrl) && i.TranslatedImagesUrl.Trim() != i.InitialImagesUrl).ToList();
        }

        private void Browse_Click(object sender, RoutedEventArgs e)
        {
            // Each row's button carries its ImagesData in Tag, and the chosen file path is written
            // into that item.
            var item = (sender as Button).Tag as ImagesData;
            var dialog = new Microsoft.Win32.OpenFileDialog { Filter = "图片|*.jpg;*.jpeg;*.png;*.gif;*.bmp" };
            if (dialog.ShowDialog(this) == true)
            {
                item.TranslatedImagesUrl = dialog.FileName;
            }
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Data is replaced even when nothing changed, so after a rejected OK it holds an empty
            // list.
            Data = Changed(_items);
            if (Data.Count == 0)
            {
                MessageBoxHelper.ShowMessage("请填入要替换的图片.");
                return;
            }
            DialogResult = true;
        }
    }
}
