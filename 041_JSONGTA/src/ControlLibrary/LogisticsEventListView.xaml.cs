/*
 * User control that shows a list of logistics tracking events and lets the user translate their
 * descriptions from Chinese into simplified or traditional Chinese. It stays collapsed until
 * EventList is set. Setting EventList shows the control and, when a default language is stored in
 * settings, starts a translation right away. Translation runs through ThreadProxy and rewrites
 * EventDesc in the items of the array itself. The first list passed to Translate is copied into
 * static storage so the reset button can restore the original texts. Choosing a language in the
 * combo box saves it as the new default and translates again.
 */
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// LogisticsEventListView.xaml 的交互逻辑
    /// </summary>
    public partial class LogisticsEventListView : UserControl
    {
        /// <summary>
        /// 头的标题
        /// </summary>
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(string), typeof(LogisticsEventListView), new PropertyMetadata(string.Empty));

        /// <summary>
        /// 包含轨迹信息的集合
        /// </summary>
        public static readonly DependencyProperty EventListProperty = DependencyProperty.Register("EventList", typeof(IEnumerable), typeof(LogisticsEventListView), new PropertyMetadata(null, new PropertyChangedCallback(OnEventListChanged)));
        /// <summary>
        /// Static and shared by every instance. It is true until the first translation, which
        /// snapshots the original descriptions and sets it to false; no shown code sets it back.
        /// </summary>
        private static bool isRead = true;

        /// <summary>
        /// Used only to fill the language list; Translate creates its own TranslatorBLL.
        /// </summary>
        private TranslatorBLL translatorBLL ;

        public LogisticsEventListView()
        {
            InitializeComponent();
            translatorBLL = new TranslatorBLL();
            this.Visibility = Visibility.Collapsed;
            // Only the two Chinese variants among the translator's languages are offered.
            this.cmbTranslate.ItemsSource = this.translatorBLL.Langs.Where(m => m == LanguagesEnum.Chinese|| m == LanguagesEnum.LanguageTraditionalChinese );
        }

        /// <summary>
        /// 头的标题
        /// </summary>
        public string Header
        {
            get
            {
                return (string)GetValue(HeaderProperty);
            }
            set
            {
                SetValue(HeaderProperty, value);
            }
        }

        /// <summary>
        /// 包含轨迹信息的集合
        /// </summary>
        public IEnumerable EventList
        {
            get
            {
                return (IEnumerable)GetValue(EventListProperty);
            }
            set
            {
                SetValue(EventListProperty, value);
            }
        }

        private static void OnEventListChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null list hides the control; any non-null list shows it, even an empty one.
            if (e.NewValue != null)
            {
                ((LogisticsEventListView)d).Visibility = Visibility.Visible;
                var lang = GetLogisticsTrackers();
                // When no language is stored, or the settings read fails (GetLogisticsTrackers
                // turns that into null), the list is shown untranslated.
                if (!string.IsNullOrWhiteSpace(lang))
                {
                    // The stored value must be the name of a LanguagesEnum member, as written by
                    // SaveLogisticsTrackers from the selected item's ToString.
                    LanguagesEnum toLang = (LanguagesEnum)Enum.Parse(typeof(LanguagesEnum), lang);
                    var cmb = ((LogisticsEventListView)d).cmbTranslate;
                    cmb.SelectedItem = toLang;
                    // The combo box stays disabled until the callback below re-enables it, which
                    // blocks a second language change during translation.
                    cmb.IsEnabled = false;
                    // EventList is cast to LogisticsTrackingResult[], so the property must hold
                    // such an array whenever a translation starts.
                    ThreadProxy.Execute<LogisticsTrackingResult[], LanguagesEnum>(Translate, (LogisticsTrackingResult[])e.NewValue, toLang, new Action<ThreadProxyCallbackResult>(result =>
                     {
                         cmb.IsEnabled = true;
                         if (result.HasError)
                         {
                             MessageBoxHelper.ShowMessage(result.Error.Message);
                         }
                     }));
                   
                }
            }
            else
            {
                ((LogisticsEventListView)d).Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Static snapshot of the descriptions, shared by all instances and taken from the first
        /// list translated; Button_Click restores from it by index.
        /// </summary>
        static LogisticsTrackingResult[] OldEventlist;
        private static void Translate(LogisticsTrackingResult[] eventList, LanguagesEnum to)
        {
            if (eventList != null && eventList.Length != 0)
            {
                TranslatorBLL translator = new TranslatorBLL();
                string[] temp;

                if (isRead)
                {
                    isRead = false;
                    var old = new System.Collections.Generic.List<LogisticsTrackingResult>();
                    foreach (var item in eventList)
                    {
                        // New objects are built so that later translations, which overwrite
                        // EventDesc in the original items, leave the snapshot untouched.
                        old.Add(new LogisticsTrackingResult(item.EventDate, item.EventDesc, item.Status));
                    }
                    OldEventlist = old.ToArray();

                }

                // The source language is always Chinese, whatever the list currently holds, and
                // all descriptions are sent as one batch.
                temp = translator.Translate(eventList.Select(tmp => tmp.EventDesc).ToArray(), LanguagesEnum.Chinese, to);
                // Results are written back only when the translator returns one entry per event,
                // so that index i maps to event i. Otherwise the list stays as it was.
                if (temp.Length == eventList.Length)
                {
                    for (int i = 0; i < eventList.Length; i++)
                    {
                        eventList[i].EventDesc = temp[i];
                    }
                }
            }
           
        }

        private void cmbTranslate_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (EventList == null)
                return;
            var cmb = (ComboBox)sender;
            // Disabled until the translation callback runs.
            cmb.IsEnabled = false;
            var toLang = cmb.SelectedItem;
            // The choice is saved first, so the next list assigned to any instance is translated
            // into this language automatically.
            this.SaveLogisticsTrackers(toLang.ToString());
            if (toLang != null)
            {
                ThreadProxy.Execute<LogisticsTrackingResult[], LanguagesEnum>(Translate, (LogisticsTrackingResult[])EventList, (LanguagesEnum)toLang, new Action<ThreadProxyCallbackResult>(result =>
                 {
                     cmb.IsEnabled = true;
                     if (result.HasError)
                     {
                         MessageBoxHelper.ShowMessage(result.Error.Message);
                     }
                 }));
            }
        }

        /// <summary>
        /// 保存语言
        /// </summary>
        /// <param name="lang"></param>
        void SaveLogisticsTrackers(string lang)
        {
            BLL.SettingBLL.CreateInstance().SaveSetting(SettingKeys.LogisticsTrackers, lang);
        }
        /// <summary>
        /// 获取轨迹默认语言
        /// </summary>
        /// <returns></returns>
        private static string GetLogisticsTrackers()
        {
            try
            {
                // Any exception from the settings store is swallowed and treated as if no language
                // were stored.
                return BLL.SettingBLL.CreateInstance().GetSetting(SettingKeys.LogisticsTrackers);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 对原文进行重置
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var o = (LogisticsTrackingResult[])this.EventList;

            // Restores only when the snapshot has the same length as the current list; a list of
            // another size is left unchanged.
            if (OldEventlist != null && OldEventlist.Length == o.Length)
            {
                for (int i = 0; i < o.Length; i++)
                {
                    o[i].EventDesc = OldEventlist[i].EventDesc;
                }
            }
        }

        /// <summary>
        /// 对翻译的结果进行复制
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            var o = (LogisticsTrackingResult[])this.EventList;

            if (o != null && o.Length != 0)
            {
                // Each event becomes one line: the date as yyyy-MM-dd HH:mm, a comma, then the
                // current, possibly translated, description.
                ClipboardUtility.SetText(string.Join(Environment.NewLine, o.Select(d => d.EventDate.ToString("yyyy-MM-dd HH:mm") + "," + d.EventDesc)));
            }
        }
    }
}
