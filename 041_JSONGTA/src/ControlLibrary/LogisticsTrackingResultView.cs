/*
 * Displays an array of tracking events held in the control's Content and offers two actions on it.
 * Translate rewrites each event description in place on a background thread. Copy puts the events
 * on the clipboard as text.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// LogisticsTrackingResultView.xaml 的交互逻辑
    /// </summary>
    public partial class LogisticsTrackingResultView : UserControl
    {
        public LogisticsTrackingResultView()
        {
            InitializeComponent();
        }

        private void Translate_Click(object sender, RoutedEventArgs e)
        {
            var eventList = this.Content as Entity.LogisticsTrackingResult[];
            if (eventList != null && eventList.Length > 0)
            {
                var element = sender as FrameworkElement;
                // The button stays disabled until the background callback runs, which stops a
                // second translation from starting at the same time.
                element.IsEnabled = false;
                Utilities.ThreadProxy.Execute<Entity.LogisticsTrackingResult[]>(Translate, eventList, result =>
                {
                    element.IsEnabled = true;
                    if (result.HasError)
                    {
                        MessageBoxHelper.ShowMessage(result.Error.Message);
                    }
                });
            }
        }

        void Translate(Entity.LogisticsTrackingResult[] eventList)
        {
            if (eventList != null && eventList.Length > 0)
            {
                var translator = new BLL.TranslatorBLL();
                // The descriptions are sent in one batch, with the language arguments given as
                // German and Chinese.
                var translatedList = translator.Translate(eventList.Select(tmp => tmp.EventDesc).ToArray(), BasicLibrary.LanguagesEnum.German, BasicLibrary.LanguagesEnum.Chinese);
                // The results are written back only if the counts match, so each translation lands
                // on the event at the same index; otherwise no entry changes.
                if (translatedList.Length == eventList.Length)
                {
                    for (var i = 0; i < eventList.Length; i++)
                    {
                        eventList[i].EventDesc = translatedList[i];
                    }
                }
            }
        }

        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            var eventList = this.Content as Entity.LogisticsTrackingResult[];
            if (eventList != null && eventList.Length > 0)
            {
                // Each event becomes one line: its date formatted as yyyy-MM-dd HH:mm, then a
                // comma, then its description.
                Utilities.ClipboardUtility.SetText(string.Join(Environment.NewLine, eventList.Select(d => $"{d.EventDate.ToString("yyyy-MM-dd HH:mm")},{d.EventDesc}")));
            }
        }
    }
}
