/*
 * Edits an AliProduct's subject (title) text for each locale and fills those texts by machine
 * translation. The private ViewModel builds a dictionary of locale entries, each flagged true. The
 * en_US entry comes first, then one entry for each locale held under the SubjectLocaleTransition
 * setting key. The window binds to this dictionary through DataContext. Translate runs on a worker
 * through ThreadProxy and writes results into the entries' values; Save copies flagged entries
 * back to the product. The popup button next to a text box translates just that field, from
 * Chinese to Russian.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using System.Text.RegularExpressions;
using JSON.GTA.ControlLibrary;
using JSON.GTA.BasicLibrary;
using JSON.GTA.Utilities;
using System.Collections.ObjectModel;
using JSON.GTA.BLL;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 标题翻译
    /// </summary>
    public partial class EditSubject : BaseWindow
    {
        private ViewModel _viewModel;
        public EditSubject(Entity.AliProduct aliProduct)
        {
            InitializeComponent();
            // The one ViewModel instance serves both the XAML bindings and the event handlers
            // below, so both see the same SubjectList.
            this.DataContext = _viewModel = new ViewModel(aliProduct);
        }

        private void Translate_Click(object sender, RoutedEventArgs e)
        {
            // The progress state is raised before the background work starts, and CallbackMethod
            // lowers it again whether the work succeeds or fails.
            IsShowProgressBar = true;
            ProgressMessage = "正在翻译";
            // ThreadProxy runs Translate off the UI thread and then hands the outcome to
            // CallbackMethod.
            ThreadProxy.Execute(_viewModel.Translate, CallbackMethod);
        }

        private void CallbackMethod(ThreadProxyCallbackResult obj)
        {
            IsShowProgressBar = false;
            ProgressMessage = "";
            // Success needs no extra step, because Translate has already written into the
            // CommonModel entries in place.
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // SetSubject leaves the product unchanged when SubjectList is null or empty.
            _viewModel.SetSubject();

            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Assigning DialogResult closes a window opened with ShowDialog and reports false to
            // the caller.
            DialogResult = false;
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Passing the same SettingKey lets the configuration window edit the locale list that
            // Load reads.
            LanguagesConfiguration window = new LanguagesConfiguration(_viewModel.SettingKey);
            if (window.ShowDialog() == true)
            {
                // Load rebuilds the list so it matches the newly saved locales.
                _viewModel.Load();
            }
        }

        void TranslateButton_Click(object sender, RoutedEventArgs e)
        {
            // This handler expects the button's Parent to be a Popup whose PlacementTarget is the
            // TextBox to translate.
            var popup = (sender as Button).Parent as Popup;
            if (popup.IsOpen)
            {
                popup.IsOpen = false;
            }
            var textBox = popup.PlacementTarget as TextBox;
            if (textBox != null && !string.IsNullOrWhiteSpace(textBox.Text))
            {
                // The box is disabled while the async call is pending and enabled again in the
                // callback, whatever the result.
                textBox.IsEnabled = false;
                var to = LanguagesEnum.Russian;
                new JSON.GTA.BLL.TranslatorBLL(AppContext.CurrentShop, _viewModel.AliProduct.ProductId).AsyncTranslate(textBox.Text, LanguagesEnum.Chinese, to, new Action<bool, string>((isSuccess, result) =>
                {
                    if (isSuccess)
                    {
                        textBox.Text = result;
                        // This forces the new text into the bound source now, instead of waiting
                        // for the binding's own update trigger.
                        textBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                    }
                    textBox.IsEnabled = true;
                }));
            }
        }

        private class ViewModel : INotifyPropertyChanged
        {
            /// <summary>
            /// 属性改变通知事件
            /// </summary>
            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// 属性改变简易方法
            /// </summary>
            /// <param name="propertyName"></param>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            /// <summary>
            /// Names the setting whose Datas list says which locales appear, besides en_US.
            /// </summary>
            public GTA.Entity.SettingKeys SettingKey = GTA.Entity.SettingKeys.SubjectLocaleTransition;
            private bool _isWaiting;
           
            /// <summary>
            /// Each key's Name is a locale and its Value is the subject text; the bool marks the
            /// entry as selected, and Load always sets it to true.
            /// </summary>
            private Dictionary<CommonModel, bool> _subjectList;

            /// <summary>
            /// 初始化视图对象 构造方法
            /// </summary>
            public ViewModel(Entity.AliProduct aliProduct)
            {
                AliProduct = aliProduct;
                Load();
            }

            public void Load()
            {
                // Each item of Datas is compared by ToString against locale names.
                var settingKeyModel = AliSettingKeysBLL.Ensureinstance(SettingKey).Datas;
                // On this branch the list is built from scratch; the else branch keeps values the
                // user already has for locales the product lacks.
                if (!SubjectList.IsEmptyAndGreaterThanZero())
                {
                    // en_US is added first, from the product's en_US subject;
                    // FirstOrDefault(...).Value needs that subject to exist.
                    SubjectList = new Dictionary<CommonModel, bool>();
                    //设置默认值
                    SubjectList.Add(new CommonModel(Locale.en_US.ToString(), AliProduct.SubjectList.FirstOrDefault(o => o.Name == Locale.en_US.ToString()).Value), true);
                    //排除默认值
                    foreach (var item in settingKeyModel)
                    {
                        // en_US is skipped because it was already added. Example: settings [en_US,
                        // ru_RU, es_ES] on a product with en_US and ru_RU give en_US and ru_RU
                        // from the product and es_ES as an empty string.
                        if (settingKeyModel != null && item.ToString() != Locale.en_US.ToString())
                        {
                            var model = AliProduct.SubjectList.FirstOrDefault(o => o.Name.ToString() == item.ToString());
                            if (model != null)
                            {
                                SubjectList.Add(new CommonModel(model.Name, model.Value), true);
                            }
                            else
                            {
                                SubjectList.Add(new CommonModel(item.ToString(), string.Empty), true);
                            }
                        }
                    }
                }
                else//如果有数据，不用在设置了
                {
                    // Building a new dictionary gives the SubjectList setter a different
                    // reference, so it raises the change notification.
                    Dictionary<CommonModel, bool> s = new Dictionary<CommonModel, bool>();
                    //设置默认值
                    s.Add(new CommonModel(Locale.en_US.ToString(), AliProduct.SubjectList.FirstOrDefault(o => o.Name == Locale.en_US.ToString()).Value), true);
                    //排除默认值
                    foreach (var item in settingKeyModel)
                    {
                        if (item.ToString() != Locale.en_US.ToString())
                        {
                            var model = AliProduct.SubjectList.FirstOrDefault(o => o.Name.ToString() == item.ToString());
                            if (model != null)
                            {
                                s.Add(new CommonModel(model.Name, model.Value), true);
                            }
                            else
                            {
                                // When no entry matches, FirstOrDefault returns a default pair
                                // with a null Key, so Key?.Value falls through to the empty-string
                                // branch.
                                var vuse = SubjectList.FirstOrDefault(o => o.Key.Name == item.ToString());
                                if (!string.IsNullOrWhiteSpace(vuse.Key?.Value))
                                {
                                    s.Add(new CommonModel(item.ToString(), vuse.Key.Value), true);
                                }
                                else
                                {
                                    s.Add(new CommonModel(item.ToString(), string.Empty), true);
                                }
                            }
                        }
                    }
                    SubjectList = s;
                }
            }

            /// <summary>
            /// 是否正在加载中
            /// </summary>
            public bool IsWaiting
            {
                get { return _isWaiting; }
                set
                {
                    if (_isWaiting != value)
                    {
                        _isWaiting = value;
                        OnPropertyChanged("IsWaiting");
                    }
                }
            }

            public Dictionary<CommonModel, bool> SubjectList
            {
                get
                {
                    return _subjectList;
                }
                set
                {
                    // The check compares references, so changing the current dictionary in place
                    // raises no notification.
                    if (_subjectList != value)
                    {
                        _subjectList = value;
                        OnPropertyChanged("SubjectList");
                    }
                }
            }

            public Entity.AliProduct AliProduct { get; private set; }

            public void SetSubject()
            {
                if (SubjectList != null && SubjectList.Any())
                {
                    // Only entries flagged true are written back, in the dictionary's enumeration
                    // order.
                    AliProduct.SubjectList = new ReadOnlyCollection<CommonModel>(SubjectList.Where(w => w.Value).Select(s => s.Key).ToList());
                }
            }

            public void Translate()
            {
                // More than one flagged entry is required, meaning en_US plus at least one target;
                // with en_US alone nothing is translated.
                if (SubjectList.Where(o => o.Value).Count() > 1)
                {
                    string str = SubjectList.FirstOrDefault(o => o.Key.Name == "en_US").Key.Value;
                    // Matches text made only of 7-bit ASCII characters. Example: "Red Dress"
                    // passes and is used as is; text holding Chinese characters fails.
                    Regex regex = new Regex("^[\\x00-\\x7F]*$");
                    if (!regex.IsMatch(str))
                    {
                        // Non-ASCII source text is treated as Chinese and turned into Russian,
                        // which the loop below then uses as its source language.
                        str = new TranslatorBLL(AppContext.CurrentShop, AliProduct.ProductId).Translate(str, LanguagesEnum.Chinese, LanguagesEnum.Russian, null);
                    }

                    foreach (var item in SubjectList)
                    {
                        if (item.Value && item.Key.Name != Locale.en_US.ToString())
                        {
                            // Only the CommonModel's Value changes, not the dictionary, so the
                            // foreach keeps going; Convert maps the locale name to the target
                            // language.
                            item.Key.Value = new TranslatorBLL().Translate(str, LanguagesEnum.Russian, LocaleTransitionMethod.Convert(item.Key.Name), null);
                        }
                    }
                }
            }
        }

       
    }
}
