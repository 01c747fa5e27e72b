/*
 * Window that prints carrier labels for orders grouped by client account. Each dictionary entry
 * becomes a Group, which builds its carrier object, takes that carrier's print-parameter object
 * and turns its orders into query conditions. Selecting an account rebuilds the editor panel from
 * the public read-write properties of that parameter object. The editors are bound two-way, so
 * edits go straight into that group's Parameters. Print sends every group, gathers the failed ones
 * and closes with true only when none failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;

namespace JSON.GTA.Logistics.View
{
    /// <summary>
    /// 打印物流标签：订单按物流账号分组，每组用自己物流商的打印参数（标签尺寸、发票……）向物流商取标签打印。
    /// 参数的编辑项按参数类型的可写属性生成（开关、选项、文本）。
    /// </summary>
    public partial class FrmLogisticsOrderPrintView : Window
    {
        /// <summary>
        /// One group per account, in dictionary order. The list view and Print_Click share these
        /// same instances, so parameters edited for one account are kept when the user switches to
        /// another.
        /// </summary>
        private readonly List<Group> _groups;

        public FrmLogisticsOrderPrintView(Dictionary<LogisticsClientAccount, List<LogisticsOrder>> data)
        {
            InitializeComponent();
            _groups = data.Select(pair => new Group(pair.Key, pair.Value)).ToList();
            accountList.ItemsSource = _groups;
            // Selecting the first entry raises SelectionChanged, so the first account's editors
            // are shown when the window opens.
            accountList.SelectedIndex = 0;
        }

        private void AccountList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            parameterPanel.Children.Clear();
            var group = accountList.SelectedItem as Group;
            if (group == null)
                return;
            // Properties are read from the runtime type, so a derived parameter class shows its
            // own extra options. A property lacking either a getter or a setter is skipped.
            foreach (var property in group.Parameters.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanWrite && p.CanRead))
            {
                var editor = CreateEditor(property);
                // A property whose type gets no editor is skipped together with its label.
                if (editor == null)
                    continue;
                // The editor's DataContext is this group's parameter instance, so the binding path
                // resolves against it.
                editor.DataContext = group.Parameters;
                parameterPanel.Children.Add(new TextBlock { Text = property.Name, Margin = new Thickness(0, 4, 0, 0) });
                parameterPanel.Children.Add(editor);
            }
        }

        private static FrameworkElement CreateEditor(PropertyInfo property)
        {
            // The binding path is the property name: a property named LabelSize binds to
            // Parameters.LabelSize.
            var binding = new Binding(property.Name) { Mode = BindingMode.TwoWay };
            // Nullable types are unwrapped, so bool? gets a CheckBox and a nullable enum gets a
            // ComboBox.
            var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            if (type == typeof(bool))
            {
                var check = new CheckBox();
                check.SetBinding(CheckBox.IsCheckedProperty, binding);
                return check;
            }
            if (type.IsEnum)
            {
                var combo = new ComboBox { ItemsSource = Enum.GetValues(type) };
                combo.SetBinding(ComboBox.SelectedItemProperty, binding);
                return combo;
            }
            // Numbers are edited as text and converted by the binding. Text that fails to convert
            // leaves the property unchanged.
            if (type == typeof(string) || type.IsPrimitive || type == typeof(decimal))
            {
                var text = new TextBox();
                text.SetBinding(TextBox.TextProperty, binding);
                return text;
            }
            // Any other type, such as a class or a collection, gets no editor.
            return null;
        }

        private void Print_Click(object sender, RoutedEventArgs e)
        {
            var failed = new List<string>();
            // Every group is tried, even after a failure. A false result records the title, and an
            // exception records the title plus its message.
            foreach (var group in _groups)
            {
                try
                {
                    if (!group.Logistics.Print(group.Parameters, group.Conditions))
                        failed.Add(group.Title);
                }
                catch (Exception ex)
                {
                    failed.Add(group.Title + "：" + ex.Message);
                }
            }
            if (failed.Count > 0)
            {
                UserInterfaceFactory.Message.ShowMessage("以下账号的标签打印失败：" + Environment.NewLine + string.Join(Environment.NewLine, failed));
            }
            else
            {
                // Setting DialogResult closes the window. This is reached only when every group
                // printed.
                DialogResult = true;
            }
        }

        /// <summary>
        /// 一个物流账号的订单与它的物流商、打印参数
        /// </summary>
        public class Group
        {
            internal Group(LogisticsClientAccount account, List<LogisticsOrder> orders)
            {
                // The carrier object comes from the account's LogisticsCompany value and is given
                // the account before its print parameters are created.
                Logistics = LogisticsBLL.CreateInstance((LogisticsCompany)account.LogisticsCompany);
                Logistics.Account = account;
                Parameters = Logistics.CreatePrintParameters();
                // Each order contributes its Number, TrackingNumber and Other1, one condition per
                // order and in order.
                Conditions = orders.Select(o => new LogisitcsQueryCondition { Number = o.Number, TrackingNumber = o.TrackingNumber, Other1 = o.Other1 }).ToArray();
                // Uses the account name, or the carrier's enum name when the account name is
                // blank.
                Title = string.IsNullOrWhiteSpace(account.AccountName) ? ((LogisticsCompany)account.LogisticsCompany).ToString() : account.AccountName;
                Count = orders.Count;
            }

            public LogisticsBLL Logistics { get; private set; }

            public PrintParameterBase Parameters { get; private set; }

            public LogisitcsQueryCondition[] Conditions { get; private set; }

            public string Title { get; private set; }

            public int Count { get; private set; }
        }
    }
}
