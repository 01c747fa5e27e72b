/*
 * Lets the user pick several product properties in a multi-select list box and keeps the picks in
 * sync with one SKU attribute mapping of a MappingModel. Setting CaptureMappingInfo or
 * TargeAttrName reloads the selection from the mapping whose TargeAttrName matches. The
 * IsSelectionChanged flag is raised during that reload, so the reload does not write back. A user
 * change in the list box flows into SelectedItems, whose change callback recomputes SourceAttr and
 * SourceAttrValues, rewrites CaptureSkuMappings and raises CaptureSkuMappingWindowShowDialog with
 * a SkuCongruentRelationship.
 */
using GTA.Collect.Model.CollectBox;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.CaptureData.Controls
{
    public partial class CaptureMappingSkuMultipleControl
    {
        #region 依赖属性
        public int TextWidth
        {
            get { return (int)GetValue(TextWidthProperty); }
            set { SetValue(TextWidthProperty, value); }
        }
        /// <summary>
        /// Defaults to 600 when no value is set.
        /// </summary>
        public static readonly DependencyProperty TextWidthProperty = DependencyProperty.Register("TextWidth", typeof(int), typeof(CaptureMappingSkuMultipleControl), new PropertyMetadata(600));
        public IEnumerable SelectedItems
        {
            get
            {
                return (IEnumerable)GetValue(SelectedItemsProperty);
            }
            set
            {
                SetValue(SelectedItemsProperty, value);
            }
        }
        /// <summary>
        /// Arrays are compared by reference, so every assignment of a new array counts as a change
        /// and runs MultiSelectListBox_SelectionChanged, even when the same properties are selected
        /// again.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register("SelectedItems", typeof(IEnumerable), typeof(CaptureMappingSkuMultipleControl), new PropertyMetadata(null, OnSelectedItemsChanged));
        private static void OnSelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as CaptureMappingSkuMultipleControl).MultiSelectListBox_SelectionChanged();
        }

        public string TargeAttrName
        {
            get { return (string)GetValue(TargeAttrNameProperty); }
            set { SetValue(TargeAttrNameProperty, value); }
        }
        /// <summary>
        /// Changing the target attribute reloads which source properties are shown as selected.
        /// </summary>
        public static readonly DependencyProperty TargeAttrNameProperty = DependencyProperty.Register("TargeAttrName", typeof(string), typeof(CaptureMappingSkuMultipleControl), new PropertyMetadata(OnTargeAttrNameInfo));
        private static void OnTargeAttrNameInfo(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as CaptureMappingSkuMultipleControl).OnCaptureMappingInfo();
        }
        /// <summary>
        /// 基础配置名(数据源)
        /// </summary>
        public string SourceAttr
        {
            get { return (string)GetValue(SourceAttrProperty); }
            set { SetValue(SourceAttrProperty, value); }
        }
        /// <summary>
        /// Set by the control as output: the selected property names, sorted and comma-joined, or
        /// null when nothing is selected.
        /// </summary>
        public static readonly DependencyProperty SourceAttrProperty = DependencyProperty.Register("SourceAttr", typeof(string), typeof(CaptureMappingSkuMultipleControl), new PropertyMetadata());
        public string[] SourceAttrValues
        {
            get { return (string[])GetValue(SourceAttrValuesProperty); }
            set { SetValue(SourceAttrValuesProperty, value); }
        }
        /// <summary>
        /// One comma-joined string per combination of the selected properties' values; null when
        /// nothing is selected.
        /// </summary>
        public static readonly DependencyProperty SourceAttrValuesProperty = DependencyProperty.Register("SourceAttrValues", typeof(string[]), typeof(CaptureMappingSkuMultipleControl), new PropertyMetadata());
        /// <summary>
        /// 采集属性关系
        /// </summary>
        public MappingModel CaptureMappingInfo
        {
            get { return (MappingModel)GetValue(CaptureMappingInfoProperty); }
            set { SetValue(CaptureMappingInfoProperty, value); }
        }
        public static readonly DependencyProperty CaptureMappingInfoProperty = DependencyProperty.Register("CaptureMappingInfo", typeof(MappingModel), typeof(CaptureMappingSkuMultipleControl), new PropertyMetadata(OnCaptureMappingInfo));
        private static void OnCaptureMappingInfo(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Any value that is not a MappingModel, null included, hides the whole control; the
            // reload below still runs and then clears the selection.
            if (!(e.NewValue is MappingModel))
            {
                (d as CaptureMappingSkuMultipleControl).Visibility = Visibility.Collapsed;
            }
            else
            {
                (d as CaptureMappingSkuMultipleControl).Visibility = Visibility.Visible;
            }

            (d as CaptureMappingSkuMultipleControl).OnCaptureMappingInfo();
        }
        #endregion
        public CaptureMappingSkuMultipleControl()
        {
            InitializeComponent();

        }
        public void OnCaptureMappingInfo()
        {
            // Raised for the whole reload so that the SelectedItems change below only recomputes
            // SourceAttr and SourceAttrValues, without rewriting CaptureSkuMappings or raising the
            // dialog event, and so that the list box handler ignores the change.
            IsSelectionChanged = true;
            List<ProductProperty> properties = new List<ProductProperty>();
            // All four conditions must hold: a mapping list, a non-blank target, a filter property
            // list and a mapping for this target; otherwise properties stays empty and the
            // selection is cleared.
            if (CaptureMappingInfo?.CaptureSkuMappings.IsEmptyAndGreaterThanZero() == true && !string.IsNullOrWhiteSpace(TargeAttrName)
                && CaptureMappingInfo.SourceProductInfo.FilterSkuPropertys.IsEmptyAndGreaterThanZero() == true
                && CaptureMappingInfo.CaptureSkuMappings.Contains(o => o.TargeAttrName == TargeAttrName))
            {
                // Only the first mapping for this target is used; its SourceAttrName is a comma
                // list such as "Color,Size", and each name is kept only if a FilterSkuPropertys
                // entry has that PropertyName.
                var filterPropertyNameStr = CaptureMappingInfo.CaptureSkuMappings.FirstOrDefault(o => o?.TargeAttrName == TargeAttrName)?.SourceAttrName;
                var filterPropertyNames = filterPropertyNameStr?.Split(',');
                if (filterPropertyNames.IsEmptyAndGreaterThanZero())
                {
                    foreach (var item in filterPropertyNames)
                    {
                        if (CaptureMappingInfo.SourceProductInfo.FilterSkuPropertys.Contains(i => i.PropertyName == item))
                            properties.Add(CaptureMappingInfo.SourceProductInfo.FilterSkuPropertys.FirstOrDefault(i => i.PropertyName == item));
                    }
                }
            }
            // The right-hand assignment runs first, so this.SelectedItems changes and its callback
            // runs before the list box receives the same array.
            _multiSelectListBox.SelectedItems = this.SelectedItems = properties.ToArray();
            // Reset only after both assignments, so later user changes are written back again.
            IsSelectionChanged = false;
        }

        /// <summary>
        /// Raised with a SkuCongruentRelationship as sender rather than this control.
        /// </summary>
        public event EventHandler<EventArgs> CaptureSkuMappingWindowShowDialog;
        private void OnCaptureSkuMappingWindowShowDialog()
        {
            // Without subscribers nothing is built, and SourceAttr and SourceAttrValues are left
            // as MultiSelectListBox_SelectionChanged set them.
            if (CaptureSkuMappingWindowShowDialog != null)
            {
                SkuCongruentRelationship congruentRelationship = new SkuCongruentRelationship();
                congruentRelationship.TargeAttrName = TargeAttrName;
                congruentRelationship.Tag = Tag;
                var list = SelectedItems?.OfType<ProductProperty>().ToList();
                // With no selection the payload keeps SourceAttrName and SourceValues null and
                // only carries TargeAttrName and Tag.
                if (list.IsEmptyAndGreaterThanZero())
                {
                    List<string> values = new List<string>();
                    if (list.IsEmptyAndGreaterThanZero())
                    {
                        if (list.Count() == 1)
                        {
                            var vs = list[0].PropertyValueName.Split(',');
                            foreach (var item in vs)
                            {
                                values.Add(item);
                            }
                        }
                        else
                        {
                            // Properties are sorted by PropertyName so that the value order within
                            // each combination string matches the order of names in
                            // SourceAttrName.
                            var selectedProperties = list.OrderBy(o => o.PropertyName).ToArray();
                            List<List<int>> conversions = new List<List<int>>();
                            foreach (var item in selectedProperties)
                            {
                                // Conversion receives the number of comma-separated values of each
                                // property; each combination from AllCombinationsOf is then read
                                // as one index per property, position j matching
                                // selectedProperties[j].
                                conversions.Add(Bll.CaptureBLL.Conversion(item.PropertyValueName.Split(',').Count()));
                            }
                            foreach (var item in Bll.CaptureBLL.AllCombinationsOf(conversions))
                            {
                                List<string> propertyNames = new List<string>();
                                for (int j = 0; j < conversions.Count; j++)
                                {
                                    var index = item[j];
                                    // Example: with Color "Red,Blue" and Size "S,M", a combination
                                    // holding indices 1 and 0 yields "Blue,S".
                                    propertyNames.Add(selectedProperties[j].PropertyValueName.Split(',')[index]);
                                }
                                values.Add(string.Join(",", propertyNames));
                            }
                        }
                    }
                    // Same sorted order as the combination strings, e.g. "Color,Size".
                    congruentRelationship.SourceAttrName = string.Join(",", list.OrderBy(o => o.PropertyName).Select(o => o.PropertyName));

                    congruentRelationship.SourceValues = values;
                    // Also refreshes the control's own output properties with the same values.
                    SourceAttr = congruentRelationship.SourceAttrName;
                    SourceAttrValues = values.ToArray();
                }
                CaptureSkuMappingWindowShowDialog(congruentRelationship, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Runs from the SelectedItems change callback. It first derives SourceAttr and
        /// SourceAttrValues from the selection, then, unless a reload is in progress, stores the
        /// selection as the mapping for TargeAttrName and raises the dialog event.
        /// </summary>
        public void MultiSelectListBox_SelectionChanged()
        {
            var selectedProperties = SelectedItems?.OfType<ProductProperty>().ToArray();
            if (selectedProperties.IsEmptyAndGreaterThanZero())
            {
                List<string> values = new List<string>();
                var list = SelectedItems?.OfType<ProductProperty>().ToList();
                if (list.IsEmptyAndGreaterThanZero())
                {
                    if (list.Count() == 1)
                    {
                        // A single property needs no combining: each of its comma-separated values
                        // becomes one entry, so "S,M,L" gives three.
                        var vs = list[0].PropertyValueName.Split(',');
                        foreach (var item in vs)
                        {
                            values.Add(item);
                        }
                    }
                    else
                    {
                        // Same combination build as in OnCaptureSkuMappingWindowShowDialog, so
                        // both produce identical value lists for a given selection.
                        var selectedProperti = list.OrderBy(o => o.PropertyName).ToArray();
                        List<List<int>> conversions = new List<List<int>>();
                        foreach (var item in selectedProperti)
                        {
                            conversions.Add(Bll.CaptureBLL.Conversion(item.PropertyValueName.Split(',').Count()));
                        }
                        foreach (var item in Bll.CaptureBLL.AllCombinationsOf(conversions))
                        {
                            List<string> propertyNames = new List<string>();
                            for (int j = 0; j < conversions.Count; j++)
                            {
                                var index = item[j];
                                propertyNames.Add(selectedProperti[j].PropertyValueName.Split(',')[index]);
                            }
                            values.Add(string.Join(",", propertyNames));
                        }
                    }
                }
                SourceAttr = string.Join(",", list.OrderBy(o => o.PropertyName).Select(o => o.PropertyName));
                SourceAttrValues = values.ToArray();
            }
            else
            {
                // An empty or null selection clears both outputs.
                SourceAttr = null;
                SourceAttrValues = null;
            }
            // True only inside OnCaptureMappingInfo; there the selection came from the mapping
            // itself, so writing it back or prompting would only repeat it.
            if (!IsSelectionChanged)
            {
                if (!string.IsNullOrWhiteSpace(TargeAttrName))
                {
                    // Works on a new list of the mappings with a non-blank TargeAttrName, so
                    // blank-target entries are dropped when it is assigned back; the mapping
                    // objects are shared, so updating SourceAttrName below changes the existing
                    // entry in place.
                    var sku = CaptureMappingInfo?.CaptureSkuMappings?.Where(o => !string.IsNullOrWhiteSpace(o.TargeAttrName))?.ToList();
                    // A null or empty mapping list starts a fresh one.
                    if (!sku.IsEmptyAndGreaterThanZero())
                        sku = new List<CaptureAttrMapping>();
                    if (selectedProperties.IsEmptyAndGreaterThanZero())
                    {
                        var SourceAttrName = string.Join(",", selectedProperties.OrderBy(o => o.PropertyName).Select(o => o.PropertyName));
                        if (sku.Contains(o => o.TargeAttrName == TargeAttrName))
                        {
                            // Only the first mapping for this target is updated, the same one
                            // OnCaptureMappingInfo reads.
                            sku.FirstOrDefault(o => o.TargeAttrName == TargeAttrName).SourceAttrName = SourceAttrName;
                        }
                        else
                        {
                            sku.Add(new CaptureAttrMapping
                            {
                                SourceAttrName = SourceAttrName,
                                TargeAttrName = TargeAttrName
                            });
                        }
                    }
                    else
                    {
                        // Deselecting everything removes every mapping for this target.
                        sku.RemoveAll(o => o.TargeAttrName == TargeAttrName);
                    }
                    // The rebuilt list replaces the previous collection.
                    CaptureMappingInfo.CaptureSkuMappings = sku;
                }
                // Raised whenever the change came from outside a reload, even when TargeAttrName
                // is blank.
                OnCaptureSkuMappingWindowShowDialog();
            }
        }
        /// <summary>
        /// Starts false, so selection changes made before any reload are written back.
        /// </summary>
        private bool IsSelectionChanged = false;
        /// <summary>
        /// Handles the list box's own selection change; ignored while a reload is in progress.
        /// </summary>
        private void _multiSelectListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!IsSelectionChanged)
            {
                var selected = this.SelectedItems?.OfType<ProductProperty>().ToArray();
                var items = _multiSelectListBox.GetSelectedItems<ProductProperty>();
                // If the list box holds the same items as SelectedItems, with the same count and
                // each one contained, nothing is assigned, because a new array would count as a
                // change and rewrite the mapping and raise the dialog event again. Two empty
                // selections also count as equal.
                if (selected.Length == items.Length)
                {
                    bool iscontains = true;
                    if (items.IsEmptyAndGreaterThanZero())
                    {
                        foreach (var item in items)
                        {
                            if (!selected.Contains(item))
                            {
                                iscontains = false;
                                break;
                            }
                        }
                    }
                    if (iscontains)
                    {
                        return;
                    }
                }
                // Goes through the dependency property so its callback runs
                // MultiSelectListBox_SelectionChanged.
                SelectedItems = items;
            }
        }
    }
    /// <summary>
    /// Payload passed as sender of CaptureSkuMappingWindowShowDialog; SourceAttrName and
    /// SourceValues are filled only when at least one property is selected.
    /// </summary>
    public class SkuCongruentRelationship
    {
        public string TargeAttrName { get; set; }
        public string SourceAttrName { get; set; }
        public List<string> SourceValues { get; set; }
        public object Tag { get; set; }
    }
}
