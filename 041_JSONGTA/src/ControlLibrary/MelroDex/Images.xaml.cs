/*
 * A modal WPF window shows image sets grouped by target language and lets the user select images,
 * translate a language's set, preview images and confirm a replacement. The constructor builds an
 * ImagesViewModels and binds it as DataContext, and every handler reads or changes that model's
 * Data collection. The caller opens the window, then after it closes reads the selection through
 * datas, imagesdatas and TaskIdCollection. Replace closes it with DialogResult true only when some
 * image is selected, and Cancel closes it with false.
 */
using JSON.GTA.BasicLibrary;
using JSON.GTA.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JSON.GTA.API.Contract;

namespace JSON.GTA.ControlLibrary.MelroDex
{
    /// <summary>
    /// Images.xaml 的交互逻辑
    /// </summary>
    public partial class Images : BaseWindow
    {
        /// <summary>
        /// ViewModel
        /// </summary>
        ImagesViewModels viewModels;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="images">图片数据</param>
        public Images(Dictionary<LanguagesEnum, string[]> images, ShopType shopType)
        {
            // InitializeComponent must run first, since it creates the named elements such as
            // _language that the next lines use.
            this.InitializeComponent();
            this.DataContext = viewModels = new ImagesViewModels(images, shopType);
            // The language picker offers only English and Italian, whatever languages the images
            // dictionary holds.
            this._language.ItemsSource = new LanguagesEnum[] { LanguagesEnum.English, LanguagesEnum.Italian };
        }

        /// <summary>
        /// 选择全部
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // The checkbox's Tag carries the ListBox it controls, and an indeterminate (null)
            // state counts as unchecked and clears the selection.
            ListBox listbox = ((CheckBox)sender).Tag as ListBox;
            bool? isChecked = ((CheckBox)sender).IsChecked;
            if (isChecked == true)
                listbox.SelectAll();
            else
                listbox.UnselectAll();
        }

        /// <summary>
        /// 选择信息
        /// </summary>
        public LanguagesImagesData[] datas
        {
            get
            {
                // Each read copies Data into a new array, so resizing the array does not change
                // the view model.
                return viewModels.Data.ToArray();
            }
        }
        private void Replace_Click(object sender, RoutedEventArgs e)
        {
            // Null SelectChecked values drop out of the sum; for example sets with 2 and 0
            // selections give 2, which closes the dialog, while no selections shows the message
            // instead.
            if (viewModels.Data.Sum(o => o.SelectChecked?.Count()) > 0)
            {
                this.DialogResult = true;
                return;
            }
            MessageBoxHelper.ShowMessage("请选择需要替换的图片.");
        }

        /// <summary>
        /// 任务编号
        /// </summary>
        public List<long> TaskIdCollection
        {
            get
            {
                return viewModels.TaskIdCollection;
            }
        }
        /// <summary>
        /// 图片
        /// </summary>
        public LanguagesImagesData[] imagesdatas
        {
            get { return viewModels.Data.ToArray(); }
        }
        /// <summary>
        /// 翻译按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Translation_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag holds the language whose set should be translated.
            LanguagesEnum languages = (LanguagesEnum)(sender as Button).Tag;
            viewModels.Translation(languages);
        }


        /// <summary>
        /// 取消按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// 图片双击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // An Image has no double-click event: the style hands on its left-button presses.
            if (e.ClickCount != 2) return;
            var img = sender as JSON.GTA.Controls.Image;
            LanguagesEnum imageLang = (LanguagesEnum)img.Tag;
            ImagesData image = img.DataContext as ImagesData;
            // The image's Tag picks the language set, and the clicked image's index in that set
            // becomes the preview's starting position.
            var imageDs = viewModels.Data.Where(o => o.TargetLang == imageLang).FirstOrDefault().ImagesDatas;
            PreviewImage previewImage = new PreviewImage(imageDs.IndexOf(image), imageDs.ToArray());
            previewImage.ShowDialog();
            // After the preview closes, the set's collection is replaced with the preview's data
            // so its changes show in the list.
            viewModels.Data.Where(o => o.TargetLang == imageLang).FirstOrDefault().ImagesDatas = new System.Collections.ObjectModel.ObservableCollection<ImagesData>(previewImage.datas);
        }

        //全选按钮
        private void AllCheckBox_Click(object sender, RoutedEventArgs e)
        {
            bool? isCheckBox = ((CheckBox)sender).IsChecked;
            AllCheckBox(isCheckBox == true);
        }
        public void AllCheckBox(bool isCheckBox)
        {
            foreach (var item in viewModels.Data)
            {
                foreach (var itemsdata in item.ImagesDatas)
                {
                    // This sets each image's IsSelected flag in every language set, rather than
                    // changing ListBox selection directly.
                    itemsdata.IsSelected = isCheckBox;
                }
            }
        }
        /// <summary>
        /// 图片选到几张
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Casting to int? lets null selections be skipped; with 3 and 1 selected images the
            // label reads 已选4项.
            _text.Text = string.Format("已选{0}项",
                viewModels.Data.Sum(o => (int?)(o.SelectChecked?.Count())) ?? 0);
        }
    }
}
