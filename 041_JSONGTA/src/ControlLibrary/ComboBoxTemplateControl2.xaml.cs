/*
 * Shows a searchable list of quote templates, narrowed to the ones the user chose, and passes its
 * buttons and commands on to the host. TemplateItems holds every template, and TemplateItemsData
 * holds the subset InitTemplateItems picks using the ids or names stored in TemplateItems.txt. The
 * show/hide dialog rewrites that file and then reloads the subset. Typing in the search box stores
 * the text in a field and refreshes a CollectionViewSource, whose Filter handler reads that field.
 * The edit, use and delete commands copy their parameter into SelectedTemplate before calling the
 * host's handler, so the handler can read which template was chosen.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.BasicLibrary;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using MessageBox = System.Windows.MessageBox;
using UserControl = System.Windows.Controls.UserControl;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// ComboBoxTemplateControl2.xaml 的交互逻辑
    /// </summary>
    public partial class ComboBoxTemplateControl2 : UserControl
    {
        public static readonly DependencyProperty IsVisibilityOldProperty = DependencyProperty.Register("IsVisibilityOld", typeof(bool), typeof(ComboBoxTemplateControl2), new PropertyMetadata(false));
        public static readonly DependencyProperty SaveAsColumnWidthProperty = DependencyProperty.Register("SaveAsColumnWidth", typeof(GridLength), typeof(ComboBoxTemplateControl2), new PropertyMetadata(GridLength.Auto));

        /// <summary>
        /// Current search text. It is kept in a field because the Filter handler receives only the
        /// item and must read the text from here. A null or whitespace value lets every item
        /// through.
        /// </summary>
        private string search = null;
        /// <summary>
        /// Holds the visible templates, one entry per line: SaveSelectedTemplate writes SeqId
        /// values and InitTemplateItems reads them back.
        /// </summary>
        private string _fileName = System.IO.Path.Combine(AppUtility.SettingsPath, "TemplateItems.txt");

        //是否显示老版
        public bool IsVisibilityOld
        {
            get => (bool)GetValue(IsVisibilityOldProperty);
            set => SetValue(IsVisibilityOldProperty, value);
        }

        public GridLength SaveAsColumnWidth
        {
            get { return (GridLength)GetValue(SaveAsColumnWidthProperty); }
            set { SetValue(SaveAsColumnWidthProperty, value); }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the named property only when a listener is attached; the
        /// dependency properties here notify through WPF without it.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #region 属性设值
        /// <summary>
        /// Registered under the name TemplateItemsData, which is the name bindings must use. It
        /// holds the shown subset that InitTemplateItems rebuilds from TemplateItems.
        /// </summary>
        public static DependencyProperty ItemsDataProperty = DependencyProperty.Register("TemplateItemsData", typeof(ObservableCollection<NewNationQuoteTemplate>), typeof(ComboBoxTemplateControl2), new PropertyMetadata(null));

        public ObservableCollection<NewNationQuoteTemplate> TemplateItemsData
        {
            get { return (ObservableCollection<NewNationQuoteTemplate>)GetValue(ItemsDataProperty); }
            set { SetValue(ItemsDataProperty, value); }
        }

        /// <summary>
        /// Full list of templates. InitTemplateItems and the show/hide dialog both read it, so it
        /// must be set before either runs.
        /// </summary>
        public static DependencyProperty ItemsProperty = DependencyProperty.Register("TemplateItems", typeof(ObservableCollection<NewNationQuoteTemplate>), typeof(ComboBoxTemplateControl2), new PropertyMetadata(null));

        public ObservableCollection<NewNationQuoteTemplate> TemplateItems
        {
            get { return (ObservableCollection<NewNationQuoteTemplate>)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        /// <summary>
        /// The edit, use and delete handlers set this to the command parameter just before raising
        /// their event, so hosts read the chosen template here rather than from the event args.
        /// </summary>
        public static DependencyProperty SelectedTemplateProperty = DependencyProperty.Register("SelectedTemplate", typeof(NewNationQuoteTemplate), typeof(ComboBoxTemplateControl2), new PropertyMetadata(null));
        public NewNationQuoteTemplate SelectedTemplate
        {
            get { return (NewNationQuoteTemplate)GetValue(SelectedTemplateProperty); }
            set { SetValue(SelectedTemplateProperty, value); }
        }


        /// <summary>
        /// 事件声明
        /// </summary>
        public event EventHandler<ExecutedRoutedEventArgs> EditTemplate;
        public event EventHandler<ExecutedRoutedEventArgs> DelTemplate;
        /// <summary>
        /// 保存加价模板事件声明
        /// </summary>
        public event EventHandler<RoutedEventArgs> SaveAsTemplate1;
        public event EventHandler<RoutedEventArgs> CopyTemplateExcel;
        public event EventHandler<RoutedEventArgs> StickyTemplateExcel;

        /// <summary>
        /// The handler-typed properties below are assigned from outside like ordinary values, and
        /// the EventChanged callback reveals the matching button once a handler arrives.
        /// </summary>
        public static readonly DependencyProperty SaveAsTemplateProperty = DependencyProperty.Register("SaveAsTemplate", typeof(EventHandler<RoutedEventArgs>), typeof(ComboBoxTemplateControl2), new PropertyMetadata(null, EventChanged));
        public EventHandler<RoutedEventArgs> SaveAsTemplate
        {
            get { return (EventHandler<RoutedEventArgs>)GetValue(SaveAsTemplateProperty); }
            set { SetValue(SaveAsTemplateProperty, value); }
        }

        public static readonly DependencyProperty AddTemplateProperty = DependencyProperty.Register("AddTemplate", typeof(EventHandler<RoutedEventArgs>), typeof(ComboBoxTemplateControl2), new PropertyMetadata(null, EventChanged));
        public EventHandler<RoutedEventArgs> AddTemplate
        {
            get { return (EventHandler<RoutedEventArgs>)GetValue(AddTemplateProperty); }
            set { SetValue(AddTemplateProperty, value); }
        }
        public static readonly DependencyProperty UseTemplateProperty = DependencyProperty.Register("UseTemplate", typeof(EventHandler<RoutedEventArgs>), typeof(ComboBoxTemplateControl2), new PropertyMetadata(null, EventChanged));
        public EventHandler<RoutedEventArgs> UseTemplate
        {
            get { return (EventHandler<RoutedEventArgs>)GetValue(UseTemplateProperty); }
            set { SetValue(UseTemplateProperty, value); }
        }

        /// <summary>
        /// Static callback shared by the three handler properties; it passes the new value and the
        /// property name to the instance overload.
        /// </summary>
        private static void EventChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var t = (ComboBoxTemplateControl2)d;
            t.EventChanged(e.NewValue, e.Property.Name);
        }

        /// <summary>
        /// Only a non-null value for SaveAsTemplate or AddTemplate changes anything, by making the
        /// matching button visible. UseTemplate has no case, and setting any of them back to null
        /// does not hide a button again.
        /// </summary>
        private void EventChanged(object newValue, string name)
        {
            if (newValue != null)
            {
                switch (name)
                {
                    case nameof(SaveAsTemplate):
                        butSave.Visibility = Visibility.Visible;
                        break;

                    case nameof(AddTemplate):
                        butAdd.Visibility = Visibility.Visible;
                        break;
                }
            }
        }
        #endregion

        public ComboBoxTemplateControl2()
        {
            InitializeComponent();
            // The save button starts collapsed so it appears only after a SaveAsTemplate handler
            // is assigned.
            butSave.Visibility = Visibility.Collapsed;
        }

        private void AddTemplate_Click(object sender, RoutedEventArgs e)
        {
            if (AddTemplate != null)
            {
                AddTemplate(sender, e);
            }
        }
        private void SaveAsTemplate_Click(object sender, RoutedEventArgs e)
        {
            if (SaveAsTemplate != null)
            {
                SaveAsTemplate(sender, e);
            }
        }
        /// <summary>
        /// Does nothing unless a host listens. If the parameter is not a template, the as cast
        /// yields null and SelectedTemplate is cleared to null.
        /// </summary>
        private void TemplateEdit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (EditTemplate != null)
            {
                var data = e.Parameter as NewNationQuoteTemplate;
                SelectedTemplate = data;
                EditTemplate(sender, e);
            }
        }
        private void UseTemplate_Click(object sender, ExecutedRoutedEventArgs e)
        {
            if (UseTemplate != null)
            {
                var data = e.Parameter as NewNationQuoteTemplate;
                SelectedTemplate = data;
                UseTemplate(sender, e);
            }
        }
        private void TemplateDel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (DelTemplate != null)
            {
                var data = e.Parameter as NewNationQuoteTemplate;
                SelectedTemplate = data;
                DelTemplate(sender, e);
                // Reloads the shown subset from TemplateItems and the saved file after the host's
                // handler has run, so a template the handler removed from TemplateItems drops out
                // of the list.
                InitTemplateItems();
            }
        }

        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            if (CopyTemplateExcel != null)
            {
                CopyTemplateExcel(sender, e);
            }
        }
        private void Sticky_Click(object sender, RoutedEventArgs e)
        {

            if (StickyTemplateExcel != null)
            {
                StickyTemplateExcel(sender, e);
            }
        }

        private void AddTemplate1_Click(object sender, RoutedEventArgs e)
        {
            if (SaveAsTemplate1 != null)
            {
                SaveAsTemplate1(sender, e);
            }
        }

        /// <summary>
        /// Stores the text and then refreshes the view, which runs TemplateItemsDataSource_Filter
        /// again for every item. FindResource throws if no resource has that key, while a null view
        /// is simply skipped.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            search = ((TextBox)sender).Text;
            var viewSource = (CollectionViewSource)FindResource("TemplateItemsData");
            viewSource?.View?.Refresh();
        }

        /// <summary>
        /// Case-insensitive substring match on TempName. With search "asia", a template named "East
        /// Asia" is accepted and "Europe" is rejected; a blank search accepts everything.
        /// </summary>
        private void TemplateItemsDataSource_Filter(object sender, FilterEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(search))
            {
                if (((NewNationQuoteTemplate)e.Item).TempName.ToLower().Contains(search.ToLower()))
                {
                    e.Accepted = true;
                    return;
                }

                e.Accepted = false;
                return;
            }

            e.Accepted = true;
        }

        private void IsShowHide_Click(object sender, RoutedEventArgs e)
        {
            var oldData = TemplateItems.Select(m => m.TempName).ToArray() ?? new string[] { };
            var oldTempData = TemplateItemsData?.Select(m => m.TempName)?.ToArray() ?? new string[] { };
            // The dialog receives the full list and the currently visible subset and returns the
            // chosen templates, or null, in which case nothing is saved or reloaded.
            List<NewNationQuoteTemplate> result = ShowHideConfig.ShowDialog("显示或隐藏区域调价模板", TemplateItems, TemplateItemsData, Window.GetWindow(this), false);
            if (result != null)
            {
                // Saves the choice as SeqId strings, then rebuilds TemplateItemsData from the file
                // so the shown list and the file stay in step.
                SaveSelectedTemplate(result.Select(o => o.SeqId.ToString()).ToList());
                InitTemplateItems();
            }
        }

        /// <summary>
        /// 初始化模板列表数据
        /// </summary>
        public void InitTemplateItems()
        {
            //获取选中标识的模板
            string[] readDatas = AppUtility.ReadFileForTxt(_fileName);
            // When the read yields null, every template is shown.
            if (readDatas == null)
            {
                TemplateItemsData = new ObservableCollection<NewNationQuoteTemplate>(TemplateItems);
                return;
            }
            int[] iNums = null;
            // If any line is not an integer, int.Parse throws, the exception is swallowed and
            // iNums stays null.
            try
            {
                iNums = Array.ConvertAll(readDatas, int.Parse);
            }
            catch
            {
            }

            if (iNums.IsEmptyAndGreaterThanZero())
            {
                TemplateItemsData = new ObservableCollection<NewNationQuoteTemplate>(TemplateItems.Where(m => iNums.Contains(p => p == m.SeqId)).ToArray());
            }
            else
            {
                // Uses the predicate form of Contains on the string lines, so a template is kept
                // when any line equals its TempName exactly.
                TemplateItemsData = new ObservableCollection<NewNationQuoteTemplate>(TemplateItems.Where(m => readDatas.Contains(p => p == m.TempName)).ToArray());
            }
        }

        /// <summary>
        /// 选中模板数据的本地保存
        /// </summary>
        /// <param name="selectItems"></param>
        public void SaveSelectedTemplate(List<string> selectItems)
        {
            // Writes one entry per item. Callers pass SeqId strings so InitTemplateItems can parse
            // them back as integers.
            AppUtility.SaveFileForTxt(_fileName, selectItems.ToArray());
        }

        private void more_click(object sender, RoutedEventArgs e)
        {
            // Setting the dependency property lets XAML bound to IsVisibilityOld react; this
            // handler only turns it on.
            IsVisibilityOld = true;
        }
    }
}
