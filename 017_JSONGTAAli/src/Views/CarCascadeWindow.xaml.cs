/*
 * Runs a modal WPF window where the user picks a cascade of car attribute values, level by level,
 * and can apply, save, update or delete stored templates of such picks. The nested view model
 * rebuilds the selection tree inside ThreadProxy.Execute and marks chosen nodes through a
 * CarCascadeBLL. It then mirrors every node's selection state into one observable collection per
 * level, indexed by node Level. The window reads those collections back into a
 * CarCascadeValCollection for OK or for saving a template. A static load flag gates OK until a
 * bind has finished.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace JSON.GTA.Ali.Views
{
    public partial class CarCascadeWindow : BaseWindow
    {
        /// <summary>
        /// View model bound as the window's DataContext; it owns the CarCascadeBLL for the current
        /// bind and the per-level selected collections that the window and the select dialog share.
        /// </summary>
        private class ViewModel : INotifyPropertyChanged
        {
            /// <summary>
            /// Set only by the first constructor and not read again after BindLevels has received
            /// the same collection.
            /// </summary>
            private readonly CarCascadeValCollection _attrLevels;
            private bool _isUpdateTem;
            /// <summary>
            /// Number of attribute levels; 5 switches the BLL, the template filter and the
            /// leaf-level checks to the motorbike variant, and other values use the car variant.
            /// </summary>
            public int NumberLevels { get; set; }

            /// <summary>
            /// 更新模版
            /// </summary>
            public bool IsUpdateTem
            {
                get => _isUpdateTem;
                set
                {
                    if (_isUpdateTem == value)
                        return;
                    _isUpdateTem = value;
                    OnPropertyChanged(nameof(IsUpdateTem));
                }
            }

            /// <summary>
            /// 构造器
            /// </summary>
            /// <param name="owner">窗体</param>
            /// <param name="attrLevels">属性</param>
            /// <param name="numberLevels">属性级数</param>
            public ViewModel(CarCascadeWindow owner, CarCascadeValCollection attrLevels, int numberLevels)
            {
                NumberLevels = numberLevels;
                Owner = owner ?? throw new ArgumentNullException(nameof(owner));
                _attrLevels = attrLevels;
                BindLevels(attrLevels);
                GetTemplates();
            }

            /// <summary>
            /// 修改模版构造
            /// </summary>
            public ViewModel(CarCascadeWindow owner, CarCascadeTemp carCascadeTemp, int numberLevels)
            {
                // Set before binding so that SaveTemplate_Click hands the edited selection back
                // through UpdateCollection instead of writing the template itself.
                IsUpdateTem = true;
                NumberLevels = numberLevels;
                Owner = owner ?? throw new ArgumentNullException(nameof(owner));
                BindLevels(carCascadeTemp.Content as CarCascadeValCollection);
                GetTemplates();
            }

            /// <summary>
            /// Starts a fresh bind: replaces CascadeBLL with a new instance, shows the wait message
            /// and runs OnBindLevels through ThreadProxy, with OnBindLevelsCallback receiving the
            /// outcome. Applying a template calls this again, so every bind starts from a new tree.
            /// </summary>
            public void BindLevels(CarCascadeValCollection attrLevels)
            {
                IsWaiting = true;
                CascadeBLL = new CarCascadeBLL(2, NumberLevels == 5);
                WaitMessage = "正在加载数据……";
                ThreadProxy.Execute(OnBindLevels, attrLevels, OnBindLevelsCallback);
            }

            /// <summary>
            /// Walks the tree one level at a time, starting from TopAttr. It marks as selected each
            /// child whose AttrId/AttrValueId pair appears in the matching level of attrLevels, and
            /// keeps only those marked children as the frontier for the next level. With null
            /// attrLevels nothing is marked, and the BLL's current selection is returned as is.
            /// </summary>
            private List<CarCascadeAttr>[] OnBindLevels(CarCascadeValCollection attrLevels)
            {
                var attrs = new List<CarCascadeAttr>();
                var children = new List<CarCascadeAttr>();

                attrs.Add(CascadeBLL.TopAttr);

                if (attrLevels != null)
                {
                    // Level i of attrLevels is matched against the children of the nodes selected
                    // at level i-1, so a value whose parent was not selected is never reached.
                    for (byte i = 0; i < attrLevels.Count; i++)
                    {
                        // Waits for the BLL's pending work before reading Children at each level.
                        CascadeBLL.WaitAll();

                        // Groups this level's wanted values by attribute id, so a frontier node
                        // can find all wanted values for its children's attribute in one lookup.
                        var currents = attrLevels[i].GroupBy(a => a.AttrId).ToDictionary(a => a.Key);
                        foreach (var attr in attrs)
                        {
                            IGrouping<long, CarCascadeVal> values;

                            // The first child's AttrId stands for all children of a node; a node
                            // without children, or whose child attribute is absent from this
                            // level, ends that branch.
                            if ((attr.Children?.Count > 0) && currents.TryGetValue(((CarCascadeVal)attr.Children.First()).AttrId, out values))
                            {
                                // ToDictionary throws if one attribute lists the same AttrValueId
                                // twice, so duplicate values in a level make the whole bind fail.
                                var selecteds = values.ToDictionary(p => p.AttrValueId);
                                foreach (var a in attr.Children)
                                {
                                    CarCascadeVal current;
                                    if (selecteds.TryGetValue(a.AttrValueId, out current))
                                    {
                                        a.IsSelected = true;
                                        children.Add(a);
                                    }
                                }
                            }
                        }

                        // Swaps in the selected children as the next frontier; if none matched,
                        // later levels find nothing to mark.
                        attrs = children;
                        children = new List<CarCascadeAttr>();
                    }
                }

                // The returned array is indexed by level; the callback reads entries up to
                // NumberLevels, and GetSelectedProperties reads entry 6.
                return CascadeBLL.GetSelectedLevels(true);
            }

            /// <summary>
            /// Turns the bind outcome into bound state: an error is shown and the window closes;
            /// otherwise the per-level collections, the leaf-level pair and the change subscription
            /// are set up.
            /// </summary>
            private void OnBindLevelsCallback(ThreadProxyCallbackResult obj)
            {
                IsWaiting = false;

                if (obj.HasError)
                {
                    MessageBoxHelper.ShowDialogMessage(obj.Error.ToString());
                    Owner.Close();
                }
                else
                {
                    var levels = obj.Result as List<CarCascadeAttr>[];
                    // Each level's list is wrapped in its own ObservableCollection so that
                    // UpdateLevels can add and remove nodes and the bound views follow.
                    SelectedAttrs = new ReadOnlyCollection<ObservableCollection<CarCascadeAttr>>(levels.Select(attrs => new ObservableCollection<CarCascadeAttr>(attrs)).ToArray());
                    // Pairs the last level with the one below it, e.g. NumberLevels 6 gives level
                    // byte 5 with SelectedAttrs[5] and SelectedAttrs[6].
                    LeafLevelAttrs = new CarCascadeLevelAttr((byte)(NumberLevels - 1), SelectedAttrs[NumberLevels - 1], SelectedAttrs[NumberLevels]);

                    // Subscribing on the new TopAttr makes later checks and unchecks anywhere in
                    // this tree update SelectedAttrs.
                    CascadeBLL.TopAttr.SelectStatusChanged += Attr_SelectStatusChanged;
                    // Nothing selected at level 1 means the bind started empty, so the selection
                    // dialog opens at once from level 0.
                    if (SelectedAttrs[1].Count == 0)
                    {
                        Owner.ShowSelectWindow(0);
                    }
                }
                // Set on the error path as well; OK_Click only tests this flag.
                CarCascadeWindow._isLoadComplete = true;
            }

            /// <summary>
            /// IsSelected is also changed inside ThreadProxy.Execute (OnBindLevels, LoadTirmLevel),
            /// so this may be raised off the dispatcher thread; CheckAccess chooses between a
            /// direct call and a queued BeginInvoke that runs UpdateLevels on the UI thread.
            /// </summary>
            private void Attr_SelectStatusChanged(object sender, OriginEventArgs<CarCascadeAttr> e)
            {
                if (Owner.CheckAccess())
                {
                    UpdateLevels(e.Origin);
                }
                else
                {
                    Owner.Dispatcher.BeginInvoke(new Action<CarCascadeAttr>(UpdateLevels), e.Origin);
                }
            }

            /// <summary>
            /// Mirrors one node's new state into the collection for its Level, then recurses into
            /// those children for which OnlySelfSelected() returns true, so they follow their
            /// parent. For example, unchecking a level-3 node removes it from SelectedAttrs[3] and
            /// removes those children from SelectedAttrs[4].
            /// </summary>
            private void UpdateLevels(CarCascadeAttr attr)
            {
                if (attr.IsSelected)
                {
                    SelectedAttrs[attr.Level].Add(attr);
                }
                else
                {
                    SelectedAttrs[attr.Level].Remove(attr);
                }

                if (attr.Children != null)
                {
                    foreach (var child in attr.Children)
                    {
                        if (child.OnlySelfSelected())
                            UpdateLevels(child);
                    }
                }
            }

            public CarCascadeWindow Owner { get; }

            private CarCascadeBLL _cascadeBLL;

            public CarCascadeBLL CascadeBLL
            {
                get => _cascadeBLL;
                private set
                {
                    if (_cascadeBLL != value)
                    {
                        _cascadeBLL = value;
                        OnPropertyChanged(nameof(CascadeBLL));
                    }
                }
            }

            /// <summary>
            /// One collection per level, indexed by node Level; the code reads indexes up to 6, so
            /// it relies on the BLL returning at least seven levels.
            /// </summary>
            private ReadOnlyCollection<ObservableCollection<CarCascadeAttr>> _selectedAttrs;

            public ReadOnlyCollection<ObservableCollection<CarCascadeAttr>> SelectedAttrs
            {
                get => _selectedAttrs;
                set
                {
                    if (_selectedAttrs != value)
                    {
                        _selectedAttrs = value;
                        OnPropertyChanged(nameof(SelectedAttrs));
                    }
                }
            }

            private CarCascadeLevelAttr _leafLevelAttrs;

            /// <summary>
            /// 最末级分类属性
            /// </summary>
            public CarCascadeLevelAttr LeafLevelAttrs
            {
                get => _leafLevelAttrs;
                private set
                {
                    if (_leafLevelAttrs != value)
                    {
                        _leafLevelAttrs = value;
                        OnPropertyChanged(nameof(LeafLevelAttrs));
                    }
                }
            }

            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;

            public event PropertyChangedEventHandler PropertyChanged
            {
                add { this._propertyChanged += value; }
                remove { this._propertyChanged -= value; }
            }

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (this._propertyChanged != null)
                {
                    this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            private bool _isWaiting;

            /// <summary>
            /// 是否等待
            /// </summary>
            public bool IsWaiting
            {
                get => _isWaiting;
                set
                {
                    if (_isWaiting == value)
                        return;
                    _isWaiting = value;
                    OnPropertyChanged(nameof(IsWaiting));
                }
            }

            private string _waitMessage;

            /// <summary>
            /// 等待信息
            /// </summary>
            public string WaitMessage
            {
                get => _waitMessage;
                set
                {
                    if (_waitMessage == value)
                        return;
                    _waitMessage = value;
                    OnPropertyChanged(nameof(WaitMessage));
                }
            }

            private ObservableCollection<CarCascadeTemp> _templates;

            /// <summary>
            /// 模版
            /// </summary>
            public ObservableCollection<CarCascadeTemp> Templates
            {
                get => _templates;
                set
                {
                    if (_templates == value)
                        return;
                    _templates = value;
                    OnPropertyChanged(nameof(Templates));
                }
            }

            /// <summary>
            /// Reloads Templates from the shared CarCascadeBLL.Templates list, keeping only
            /// motorbike templates for 5 levels and only non-motorbike ones otherwise.
            /// </summary>
            public void GetTemplates()
            {
                if (NumberLevels == 5)
                {
                    Templates = new ObservableCollection<CarCascadeTemp>(CarCascadeBLL.Templates.Where(o => o.IsMotorbike));
                }
                else
                {
                    Templates = new ObservableCollection<CarCascadeTemp>(CarCascadeBLL.Templates.Where(o => (!o.IsMotorbike)));
                }
            }

            /// <summary>
            /// 加载末级过滤属性
            /// </summary>
            public void LoadTirmLevel()
            {
                CascadeBLL.WaitAll();
                foreach (var item in SelectedAttrs[4])
                {
                    if (item.Children != null)
                    {
                        foreach (var child in item.Children)
                        {
                            child.IsSelected = true;
                        }
                    }
                }
                CascadeBLL.WaitAll();
            }

            /// <summary>
            /// 删除模版
            /// </summary>
            /// <param name="temp"></param>
            public void DelTemplate(CarCascadeTemp temp)
            {
                if (temp == null)
                {
                    throw new ArgumentNullException(nameof(temp));
                }
                IsWaiting = true;
                WaitMessage = "正在删除模版(" + temp.Title + ")…";
                // Deletion runs through ThreadProxy; the callback shows the result but does not
                // reload Templates.
                ThreadProxy.Execute(CarCascadeBLL.DelTemplate, temp, DelTemplateCallback);
            }

            private void DelTemplateCallback(ThreadProxyCallbackResult obj)
            {
                IsWaiting = false;

                if (obj.HasError)
                {
                    MessageBoxHelper.ShowDialogMessage(obj.Error.Message);
                    return;
                }
                MessageBoxHelper.ShowMessage("模版删除成功。");
            }
        }

        /// <summary>
        /// Created once by a constructor and shared with the select dialog and every handler.
        /// </summary>
        private readonly ViewModel _veiwModel;

        /// <summary>
        /// Static, so it is shared by all instances of this window; it becomes true when a bind
        /// callback finishes, and OK and Cancel reset it to false.
        /// </summary>
        private static bool _isLoadComplete = false;

        /// <summary>
        /// Template picked for editing through Save_Executed; SaveTemplate_Click reuses its title
        /// and ID when it updates that template outside template-edit mode.
        /// </summary>
        private CarCascadeTemp Car;

        public CarCascadeWindow(CarCascadeValCollection attrLevels, int numberLevels)
        {
            InitializeComponent();
            DataContext = _veiwModel = new ViewModel(this, attrLevels, numberLevels);
        }

        /// <summary>
        /// Template-edit mode: the save button is relabelled "更新模版", which SaveTemplate_Click
        /// tests, and the second save button and the menu are hidden.
        /// </summary>
        public CarCascadeWindow(CarCascadeTemp carCascadeTemp, int numberLevels)
        {
            InitializeComponent();
            DataContext = _veiwModel = new ViewModel(this, carCascadeTemp, numberLevels);
            _save.Content = "更新模版";
            _save1.Visibility = Visibility.Collapsed;
           _menu.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Maps each level of AliProductProperty values to CarCascadeVal pairs; reading
        /// AttrValueId.Value throws InvalidOperationException when a property has no value id.
        /// </summary>
        private static ReadOnlyCollection<ReadOnlyCollection<CarCascadeVal>> ConverTo(ReadOnlyCollection<ReadOnlyCollection<AliProductProperty>> attrLevels)
        {
            return new ReadOnlyCollection<ReadOnlyCollection<CarCascadeVal>>(attrLevels.Select(attrs =>
                new ReadOnlyCollection<CarCascadeVal>(attrs.Select(attr => new CarCascadeVal(attr.AttrId, attr.AttrValueId.Value)).ToArray())
                ).ToArray());
        }

        /// <summary>
        /// 获取勾选的属性
        /// </summary>
        /// <returns></returns>
        public CarCascadeValCollection GetSelectedProperties()
        {
            try
            {
                // Six slots, one per level, filled from the deepest level upward; if SelectedAttrs
                // is null or empty they all stay null.
                ReadOnlyCollection<CarCascadeVal>[] levels = new ReadOnlyCollection<CarCascadeVal>[6];

                CarCascadeAttr[] attrs;
                if (_veiwModel.SelectedAttrs != null && _veiwModel.SelectedAttrs.Any())
                {
                    attrs = _veiwModel.SelectedAttrs[6].ToArray();

                    // At index == NumberLevels the level's own selection is taken; at every other
                    // index the distinct parents of the previous set are used. For NumberLevels 5,
                    // slot 5 holds the parents of SelectedAttrs[6], slot 4 is rebuilt from
                    // SelectedAttrs[5], and slots 3 to 0 walk parents upward. For NumberLevels 6,
                    // slot 5 is SelectedAttrs[6] and the rest are ancestors.
                    for (int index = 6; index > 0; index--)
                    {
                        if (index == _veiwModel.NumberLevels)
                        {
                            attrs = _veiwModel.SelectedAttrs[index].ToArray();
                        }
                        else
                        {
                            attrs = attrs.Select(attr => attr.Parent).Distinct().ToArray();
                        }

                        // Only the AttrId/AttrValueId pair of each node is kept, with the level
                        // given by the slot position.
                        levels[index - 1] = new ReadOnlyCollection<CarCascadeVal>(attrs.Select(a => new CarCascadeVal(a.AttrId, a.AttrValueId)).ToArray());
                    }
                }

                IList<CarCascadeVal>[] cascadeLevels = levels;
                return new CarCascadeValCollection(cascadeLevels);
            }
            catch (Exception ex)
            {
                // Any failure is shown as a message and the method returns null, which callers
                // receive instead of a collection.
                MessageBoxHelper.ShowMessage(ex.Message);
            }
            return null;
        }

        private void Display_Add(object sender, RoutedEventArgs e)
        {
            var displayer = sender as CarCascadeViewControl;
            if (displayer != null)
                ShowSelectWindow(displayer.Level);
        }

        /// <summary>
        /// Opens the modal select dialog on the shared BLL and level collections, sized to 90% of
        /// the owning window. After it closes, the leaf level is filled through ThreadProxy and the
        /// cascade control is refreshed.
        /// </summary>
        private void ShowSelectWindow(byte level)
        {
            var select = new CarCarcadeArrsSelectWindow(_veiwModel.CascadeBLL, _veiwModel.SelectedAttrs, level)
            {
                Owner = Window.GetWindow(this),
            };
            select.Width = select.Owner.Width * 0.9;
            select.Height = select.Owner.Height * 0.9;
            select.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            select.ShowDialog();
            _veiwModel.IsWaiting = true;
            _veiwModel.WaitMessage = "正在加载数据…";
            ThreadProxy.Execute(_veiwModel.LoadTirmLevel, result =>
            {
                _veiwModel.IsWaiting = false;
                carCascadeControl.Refresh();
            });
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (Keyboard.Modifiers == ModifierKeys.Control
                 || Keyboard.Modifiers == ModifierKeys.Alt)
            {
                switch (e.Key)
                {
                    case Key.A:
                        this.carCascadeControl.SelectAll();
                        break;

                    case Key.I:
                        this.carCascadeControl.Inverse();
                        break;
                }
            }

            base.OnPreviewKeyDown(e);
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            var cascadeLevels = GetSelectedProperties();
            // The leaf level is slot 4 for 5 levels and slot 5 for 6 levels; more than 5000 leaf
            // values blocks OK, and 5000 itself passes.
            if (_veiwModel.NumberLevels == 5 && cascadeLevels[4].Count > 5000)
            {
                MessageBoxHelper.ShowMessage("车型库属性不允许超过5000项");
                return;
            }
            if (_veiwModel.NumberLevels == 6 && cascadeLevels[5].Count > 5000)
            {
                MessageBoxHelper.ShowMessage("车型库属性不允许超过5000项");
                return;
            }
            // OK is refused while a bind is still running; on success the shared flag is cleared
            // so the next window must finish its own load.
            if (_isLoadComplete)
            {
                this.DialogResult = true;
                _isLoadComplete = false;
            }
            else
            {
                MessageBoxHelper.ShowMessage("数据加载中,请加载完成后在操作!");
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            _isLoadComplete = false;
            this.Close();
        }

        /// <summary>
        /// Set only in template-edit mode, when the save button returns the edited levels to the
        /// caller together with DialogResult true.
        /// </summary>
        public CarCascadeValCollection UpdateCollection { get; set; }

        /// <summary>
        /// 保存为模版 click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaveTemplate_Click(object sender, RoutedEventArgs e)
        {
            // The selection must pass CarCascadeTemp.VerifyContent before any save or update; the
            // second argument marks the motorbike variant.
            var cascadeLevels = GetSelectedProperties();
            if (CarCascadeTemp.VerifyContent(cascadeLevels, _veiwModel.NumberLevels == 5))
            {
                // The button text tells update from save-as: it reads "更新模版" in template-edit mode
                // or after Save_Executed, and "保存为模版" otherwise.
                if (_save.Content.ToString() == "更新模版")
                {
                    if (_veiwModel.IsUpdateTem)
                    {
                        UpdateCollection = cascadeLevels;
                        this.DialogResult = true;
                        return;
                    }
                    // Update after Save_Executed: writes a new template object that keeps Car's
                    // title and ID, then reloads the list and resets the button to save-as.
                    if (MessageBoxHelper.Confirm($"确定更新“{Car.Title}”模版吗？"))
                    {
                        try
                        {
                            if (CarCascadeBLL.InsertOrUpdateTemp(new CarCascadeTemp(Car.Title, cascadeLevels, _veiwModel.NumberLevels == 5) { ID = Car.ID }))
                            {
                                _veiwModel.GetTemplates();
                                _save.Content = "保存为模版";
                                MessageBoxHelper.ShowMessage("模版更新成功。");
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBoxHelper.ShowMessage(ex.Message);
                        }
                    }
                }
                else
                {
                    string strInputInfo = "请您输入另存为的车型库模版名称：";
                    string title = "";
                    // Save-as: asks for a name and rejects an empty or whitespace-only one before
                    // inserting a new template with no ID set.
                    if (InputDialog.ShowInputDialog(strInputInfo, ref title))
                    {
                        if (string.IsNullOrWhiteSpace(title))
                        {
                            MessageBoxHelper.ShowMessage("车型库模版名称不能为空。");
                            return;
                        }
                        try
                        {
                            if (CarCascadeBLL.InsertOrUpdateTemp(new CarCascadeTemp(title, cascadeLevels, _veiwModel.NumberLevels == 5)))
                            {
                                _veiwModel.GetTemplates();
                                MessageBoxHelper.ShowMessage("模版保存成功。");
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBoxHelper.ShowMessage(ex.Message);
                        }
                    }
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("请先选择好完整的车型库属性。");
            }
        }

        /// <summary>
        /// 应用模版 click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Select_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var temp = e.Parameter as CarCascadeTemp;
            if (MessageBoxHelper.Confirm($"确定使用“{temp.Title}”模版吗？"))
            {
                // Applying a template replaces the whole selection, because BindLevels builds a
                // fresh BLL and marks only the template's values.
                _veiwModel.BindLevels(temp.Content as CarCascadeValCollection);
            }
        }

        /// <summary>
        /// 删除模版 click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Delete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var temp = e.Parameter as CarCascadeTemp;
            if (MessageBoxHelper.Confirm($"确定删除“{temp.Title}”模版吗？"))
            {
                _veiwModel.DelTemplate(temp);
            }
        }

        /// <summary>
        /// 修改模版 click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Save_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var temp = e.Parameter as CarCascadeTemp;
            if (MessageBoxHelper.Confirm($"确定编辑“{temp.Title}”模版吗？"))
            {
                // Remembering the template and relabelling the button routes the next
                // SaveTemplate_Click into the update branch for this template.
                Car = temp;
                _veiwModel.BindLevels(temp.Content as CarCascadeValCollection);
                _save.Content = "更新模版";
            }
        }

        private void CarCascadeAdd_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
