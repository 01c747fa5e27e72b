/*
 * Lets the user choose which locales are enabled for a given setting key. The view model builds
 * one row for each `Locale` value except `None`, and ticks a row when the list stored for that key
 * through `AliSettingKeysBLL.Ensureinstance` contains that locale. Save writes back only the
 * ticked locales and closes the window with `DialogResult` true. Cancel closes it with false and
 * stores nothing.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// LanguagesConfiguration.xaml 的交互逻辑
    /// </summary>
    public partial class LanguagesConfiguration : JSON.GTA.ControlLibrary.BaseWindow
    {
        LanguagesConfigurationViewModels viewModels;

        public LanguagesConfiguration(SettingKeys settingKeys)
        {
            // The view model is set as `DataContext` before `InitializeComponent`, so the XAML
            // bindings find it as soon as the markup loads.
            this.DataContext = viewModels = new LanguagesConfigurationViewModels(settingKeys);
            InitializeComponent();
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            // Saving comes before `DialogResult` because setting `DialogResult` on a modal window
            // closes it.
            viewModels.save();
            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }

    public class LanguagesConfigurationViewModels : INotifyPropertyChanged
    {
        [field: NonSerialized()]
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        SettingKeys SettingKey;
        public LanguagesConfigurationViewModels(SettingKeys settingKey)
        {
            this.SettingKey = settingKey;
            // For example, if `Locale` declares `None` and three other values, the list gets three
            // rows in enum declaration order.
            var locales = Enum.GetValues(typeof(Locale)).OfType<Locale>().Where(o => o != Locale.None).ToArray();
            var configurationLocales = AliSettingKeysBLL.Ensureinstance(this.SettingKey).Datas;
            this.Languages = new List<LanguageConfiguration>();
            foreach (var o in locales)
            {
                var t = new LanguageConfiguration();
                t.Locale = o;
                // A null stored list leaves every row unchecked.
                if (configurationLocales != null && configurationLocales.Contains(o))
                {
                    t.Checked = true;
                }
                else
                {
                    t.Checked = false;
                }
                this.Languages.Add(t);
            }
        }

        public void save()
        {
            // The ticked locales are saved in list order. If nothing is ticked, an empty array is
            // saved.
            AliSettingKeysBLL.Ensureinstance(this.SettingKey).Save(this.Languages.Where(o => o.Checked).Select(o => o.Locale).ToArray());

        }


        private List<LanguageConfiguration> _languages;
        public List<LanguageConfiguration> Languages
        {
            get { return this._languages; }
            set
            {
                // Notification fires only when the list reference changes. Toggling `Checked` on a
                // row raises nothing here.
                if ((this._languages != value))
                {
                    this._languages = value;
                    this.OnPropertyChanged("Languages");
                }
            }
        }

    }

    /// <summary>
    /// This is one row of the checklist, holding a locale and whether it is enabled.
    /// </summary>
    public class LanguageConfiguration
    {
        public Locale Locale { get; set; }

        public bool Checked { get; set; }
    }

}
