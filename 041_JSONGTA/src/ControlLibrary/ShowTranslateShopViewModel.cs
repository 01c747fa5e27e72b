/*
 * View model for a pop-up panel of translation options. It holds the source and target language
 * names, a remaining-character count and the panel's visibility, and raises PropertyChanged
 * through INPCBase whenever one of these changes. ClickCommand shows the panel and
 * MouseLeaveCommand collapses it. Both are created in the constructor and bound by the view.
 */
using System.Windows;

namespace JSON.GTA.ControlLibrary
{
    public class ShowTranslateShopViewModel : INPCBase
    {
        public SimpleCommand ClickCommand { get; private set; }
        public SimpleCommand MouseLeaveCommand { get; private set; }
        public SimpleCommand ShoppingCommand { get; private set; }
        public SimpleCommand FreeTranslateCommand { get; private set; }
        public SimpleCommand PaidTranslateCommand { get; private set; }
        public ShowTranslateShopViewModel(string soLanguage, string trLanguage)
        {
            // The arguments go straight into the fields, so passed values raise no notification.
            // Only the defaults go through the setters: a null or empty source becomes Chinese and
            // a null or empty target becomes English.
            this.sourceLanguage = soLanguage;
            this.targetLanguage = trLanguage;
            if (string.IsNullOrEmpty(sourceLanguage))
            {
                SourceLanguage = "中文";
            }
            if (string.IsNullOrEmpty(targetLanguage))
            {
                TargetLanguage = "英文";
            }
            // Each SimpleCommand wraps a handler that only changes ShowStackPanel, which the view
            // binds to the panel's visibility.
            this.ClickCommand = new SimpleCommand(ClickCommandExcutive);
            this.MouseLeaveCommand = new SimpleCommand(MouseLeaveCommandExcutive);
        }

        private void ClickCommandExcutive(object parameter)
        {
            ShowStackPanel = Visibility.Visible;
        }

        private void MouseLeaveCommandExcutive(object parameter)
        {
            ShowStackPanel = Visibility.Collapsed;
        }

        private void ShoppingCommandExcutive(object parameter)
        {
            ShowStackPanel = Visibility.Collapsed;
        }

        private void FreeTranslateCommandExcutive(object parameter)
        {
            ShowStackPanel = Visibility.Collapsed;
        }

        private void PaidTranslateCommandExcutive(object parameter)
        {
            ShowStackPanel = Visibility.Collapsed;
        }

        /// <summary>
        /// The default Visibility value is Visible, so the panel starts shown until the first
        /// mouse-leave collapses it.
        /// </summary>
        private Visibility showStackPanel;
        public Visibility ShowStackPanel
        {
            get { return showStackPanel; }
            set
            {
                if (showStackPanel != value)
                {
                    showStackPanel = value;
                    this.NotifyChanged("ShowStackPanel");
                }
            }
        }

        /// <summary>
        /// Stored as a double and compared with exact inequality, so any changed value raises a
        /// notification.
        /// </summary>
        private double charactersRemaining;
        public double CharactersRemaining
        {
            get { return charactersRemaining; }
            set
            {
                if (charactersRemaining != value)
                {
                    charactersRemaining = value;
                    this.NotifyChanged("CharactersRemaining");
                }
            }
        }

        private string sourceLanguage;
        public string SourceLanguage
        {
            get { return sourceLanguage; }
            set
            {
                if (sourceLanguage != value)
                {
                    sourceLanguage = value;
                    this.NotifyChanged("SourceLanguage");
                }
            }
        }

        public string targetLanguage;
        public string TargetLanguage
        {
            get { return targetLanguage; }
            set
            {
                if (targetLanguage != value)
                {
                    targetLanguage = value;
                    this.NotifyChanged("TargetLanguage");
                }
            }
        }
    }
}
