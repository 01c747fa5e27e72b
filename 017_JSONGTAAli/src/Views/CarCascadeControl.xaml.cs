/*
 * Shows the attributes of one cascade level, filters them by search text, and bulk-selects or
 * inverts their children. Any change to LevelAttr, SearchMulti, AlwaysShowSelected or the search
 * box reruns Search. Search saves the SearchMulti setting, builds a predicate, and assigns it to
 * every attribute's Filter through ThreadProxy, with Refresh as the callback. The
 * CollectionViewSource filter hides attributes whose DisplayChildren is null or empty. SelectAll
 * and Inverse route through the cSelectAll and cInverse commands into SetSelectStatus, which
 * checks the resulting total against a limit before changing anything.
 */
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using static JSON.GTA.ControlLibrary.MessageBoxHelper;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// CarCascadeControl.xaml 的交互逻辑
    /// </summary>
    public partial class CarCascadeControl : UserControl
    {
        public CarCascadeControl()
        {
            this.InitializeComponent();

            // The saved flag is read before any LevelAttr exists, and only a non-blank stored
            // value replaces the default false. Setting it reruns Search, which writes the setting
            // back; with no LevelAttr yet, that Search filters nothing.
            var str = SettingBLL.CreateInstance().GetSetting(SettingKeys.Ali_Vehicle_Search_Multi);

            if (!string.IsNullOrWhiteSpace(str))
            {
                this.SearchMulti = str.ToBoolean(false);
            }
        }

        public bool IsVirtualizing
        {
            get { return (bool)GetValue(IsVirtualizingProperty); }
            set { SetValue(IsVirtualizingProperty, value); }
        }

        // Using a DependencyProperty as the backing store for IsVirtualizing.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IsVirtualizingProperty =
            DependencyProperty.Register("IsVirtualizing", typeof(bool), typeof(CarCascadeControl), new PropertyMetadata(true));

        public ViewModels.CarCascadeLevelAttr LevelAttr
        {
            get { return (ViewModels.CarCascadeLevelAttr)GetValue(LevelAttrProperty); }
            set { SetValue(LevelAttrProperty, value); }
        }

        public static readonly DependencyProperty LevelAttrProperty =
            DependencyProperty.Register("LevelAttr", typeof(ViewModels.CarCascadeLevelAttr), typeof(CarCascadeControl), new PropertyMetadata(null, OnLevelAttrChanged));

        /// <summary>
        /// A new LevelAttr reruns Search so its attributes get a filter for the current text. A
        /// null LevelAttr is skipped inside Search.
        /// </summary>
        private static void OnLevelAttrChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var car = (CarCascadeControl)d;

            car.Search();
        }

        public bool SearchMulti
        {
            get { return (bool)GetValue(SearchMultiProperty); }
            set { SetValue(SearchMultiProperty, value); }
        }

        /// <summary>
        /// 是否启用多项搜索
        /// </summary>
        public static readonly DependencyProperty SearchMultiProperty =
            DependencyProperty.Register("SearchMulti", typeof(bool), typeof(CarCascadeControl), new PropertyMetadata(false, SearchMultiChanged));

        private static void SearchMultiChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var car = (CarCascadeControl)d;

            car.Search();
        }

        /// <summary>
        /// When true, selected attributes pass the search filter even if their name doesn't match.
        /// </summary>
        public bool AlwaysShowSelected
        {
            get { return (bool)GetValue(AlwaysShowSelectedProperty); }
            set { SetValue(AlwaysShowSelectedProperty, value); }
        }

        /// <summary>
        /// 是否始终显示已选
        /// </summary>
        public static readonly DependencyProperty AlwaysShowSelectedProperty =
            DependencyProperty.Register("AlwaysShowSelected", typeof(bool), typeof(CarCascadeControl), new PropertyMetadata(true, OnAlwaysShowSelectedChanged));

        private static void OnAlwaysShowSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var car = (CarCascadeControl)d;

            car.Search();
        }

        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            var attr = e.Item as JSON.GTA.Entity.CarCascadeAttr;

            // Null items and attributes whose DisplayChildren is null or empty are rejected,
            // because the lifted comparison null > 0 is false.
            e.Accepted = attr?.DisplayChildren?.Length > 0;
        }

        public void Refresh()
        {
            // The resource is looked up on first use and cached. FindResource throws if the key is
            // missing, and a null View is skipped.
            if (this._collectionViewSource == null)
            {
                this._collectionViewSource = this.FindResource("CollectionViewSource") as CollectionViewSource;
            }

            this._collectionViewSource?.View?.Refresh();
        }


        public void SelectAll()
        {
            // Going through the command with a null parameter takes the same path as the button,
            // covering every attribute of the current level.
            this.cSelectAll.Command.Execute(null);
        }
        private void SelectAll_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A CarCascadeAttr parameter limits the operation to that one attribute. Anything
            // else, including null, applies it to every attribute in LevelAttr.Attrs.
            if (e.Parameter is JSON.GTA.Entity.CarCascadeAttr attr)
            {
                this.SetSelectStatus(SelectWay.SelectAll, attr);
            }
            else
            {
                this.SetSelectStatus(SelectWay.SelectAll, this.LevelAttr.Attrs.ToArray());
            }
        }


        public void Inverse()
        {
            this.cInverse.Command.Execute(null);
        }

        private void Inverse_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Same parameter rule as SelectAll_Executed.
            if (e.Parameter is JSON.GTA.Entity.CarCascadeAttr attr)
            {
                this.SetSelectStatus(SelectWay.Inverse, attr);
            }
            else
            {
                this.SetSelectStatus(SelectWay.Inverse, this.LevelAttr.Attrs.ToArray());
            }
        }

        /// <summary>
        /// Only children in DisplayChildren are touched; other children keep their state. The limit
        /// is checked first, and an over-limit result shows a message and changes nothing.
        /// </summary>
        private void SetSelectStatus(SelectWay selectWay, params JSON.GTA.Entity.CarCascadeAttr[] attrs)
        {
            if (attrs == null)
            {
                throw new ArgumentNullException(nameof(attrs));
            }

            // The starting count is SelectedQty summed over the whole level, not just over attrs.
            var selectionCount = this.LevelAttr.Attrs.Sum(attr => attr.SelectedQty);

            if (selectWay == SelectWay.SelectAll)
            {
                // Example: 5000 already selected plus 600 unselected children in DisplayChildren
                // gives 5600. That is above 5500, so the message is shown and nothing changes.
                selectionCount += attrs.Sum(attr => attr.DisplayChildren?.Count(c => !c.IsSelected) ?? 0);

                if (selectionCount > 5500)
                {
                    MessageBoxHelper.ShowDialogMessage($"“全选”操作后所选项将为 {selectionCount} 项，已严重超过速卖通限制最大 5000 项，“全选”操作已中止，请搜索后再进行此操作。");
                    return;
                }
            }
            else
            {
                // For Inverse, both the attrs' SelectedQty and their unselected DisplayChildren
                // count are subtracted from the level total, and the absolute value is compared.
                // Example: level total 300, attrs selected 100, unselected 50 gives 300 - 150 =
                // 150.
                selectionCount -= attrs.Sum(attr => attr.SelectedQty) + attrs.Sum(attr => attr.DisplayChildren?.Count(c => !c.IsSelected) ?? 0);

                if (Math.Abs(selectionCount) > 5500)
                {
                    MessageBoxHelper.ShowDialogMessage($"“反选”操作后所选项将为 {Math.Abs(selectionCount)} 项，已严重超过速卖通限制最大 5000 项，“反选”操作已中止，请搜索后再进行此操作。");
                    return;
                }
            }

            foreach (var attr in attrs)
            {
                if (attr.DisplayChildren != null)
                {
                    foreach (var child in attr.DisplayChildren)
                    {
                        // Selected children stay as they are under SelectAll and are cleared under
                        // Inverse. Unselected children are set in both modes.
                        if (child.IsSelected)
                        {
                            if (selectWay == SelectWay.Inverse)
                            {
                                child.IsSelected = false;
                            }
                        }
                        else
                        {
                            child.IsSelected = true;
                        }
                    }
                }
            }

        }

        private CollectionViewSource _collectionViewSource;

        private void SearchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.Search();
        }

        private void Search()
        {
            // The setting is saved on every call, including calls caused by typing and by
            // LevelAttr changes.
            SettingBLL.CreateInstance().SaveSetting(SettingKeys.Ali_Vehicle_Search_Multi, this.SearchMulti.ToString());

            var attr = this.LevelAttr;

            if (attr != null)
            {
                string[] searchTexts;

                // Multi mode splits on spaces and drops empty pieces, so "a  b" becomes two terms
                // and blank text becomes no terms. Single mode keeps the whole text, spaces
                // included, as one term, which may be null.
                if (this.SearchMulti)
                {
                    searchTexts = attr.SearchText?.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                }
                else
                {
                    searchTexts = new string[] { attr.SearchText };
                }

                // Read once into a local so the predicate keeps this snapshot and never reads the
                // dependency property when it runs through ThreadProxy.
                var alwaysShowSelected = this.AlwaysShowSelected;

                Predicate<JSON.GTA.Entity.CarCascadeAttr> filter = attr1 =>
                {
                    if (attr1 == null) return false;

                    if (alwaysShowSelected && attr1.IsSelected) return true;

                    // An attribute passes if any term occurs in FullDisplayName, ignoring case. A
                    // null term passes everything, and with no terms every non-null attribute
                    // passes.
                    if (searchTexts?.Length > 0)
                    {


                        foreach (var text in searchTexts)
                        {
                            if (text == null || attr1.FullDisplayName.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                return true;
                            }
                        }

                        return false;
                    }

                    return true;
                };

                // ThreadProxy.Execute gets the action, the level's Attrs and the predicate as its
                // two arguments, plus a callback that calls Refresh so the view re-evaluates its
                // filter.
                ThreadProxy.Execute<ObservableCollection<JSON.GTA.Entity.CarCascadeAttr>, Predicate<JSON.GTA.Entity.CarCascadeAttr>>
                    ((attrs, _filter) =>
                {
                    // Null Attrs skips the assignment.
                    if (attrs != null)
                    {
                        foreach (var attr1 in attrs)
                        {
                            attr1.Filter = _filter;
                        }
                    }
                }, attr.Attrs, filter, result =>
                {
                    this.Refresh();
                });
            }
        }
    }
}
