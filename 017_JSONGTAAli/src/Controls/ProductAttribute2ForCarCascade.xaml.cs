/*
 * Lets the user pick the vehicles a product attribute applies to. The picked list is kept in the
 * CarCascadeDatas dependency property, and the control shows a filtered list of saved templates
 * that can be applied, managed or edited. A change to CarCascadeDatas or Attribute, typing in the
 * search box, a call to GetIndex and the end of template management all lead to TemplatesConvert.
 * It rebuilds the visible template list from CarCascadeBLL.Templates, the disabled-ID setting,
 * NumberLevels and the search text. GetIndex sets NumberLevels to 5 or 6 from the category, which
 * picks motorbike or non-motorbike templates. Vehicles from the confirm dialog or from a template
 * are copied field by field into CarCascadeData before they are stored.
 */
using JSON.GTA.Ali.Views.CarCascade;
using JSON.GTA.Ali.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.BLL;
using JSON.GTA.Ali.BLL;
using AliProductAttribute2ForCarCascade = JSON.GTA.Ali.Entity.AliProductAttribute2Button;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// 车辆层叠控件
    /// </summary>
    public partial class ProductAttribute2ForCarCascade : UserControl
    {
        #region 产品属性车辆层叠

        #region 依赖属性注册

        /// <summary>
        /// CarCascadeDatas and Attribute share OnPropertyMetadata, so any change to either reruns
        /// TemplatesConvert, including the SetCurrentValue calls in this class.
        /// </summary>
        public static readonly DependencyProperty CarCascadeDatasProperty =
            DependencyProperty.Register("CarCascadeDatas",
                typeof(ReadOnlyCollection<CarCascadeData>),
                typeof(ProductAttribute2ForCarCascade), new PropertyMetadata(OnPropertyMetadata));
        //车型层叠数据属性值

        public static readonly DependencyProperty AttributeProperty =
            DependencyProperty.Register("Attribute",
                typeof(AliProductAttribute2ForCarCascade),
                typeof(ProductAttribute2ForCarCascade), new PropertyMetadata(OnPropertyMetadata));
        //包含车型层叠控件对象       

        public static readonly DependencyProperty NumberLevelsProperty =
            DependencyProperty.Register("NumberLevels",
                typeof(int),
                typeof(ProductAttribute2ForCarCascade), new PropertyMetadata(6));
        //层叠控件层数属性值
        #endregion

        /// <summary>
        /// 初始化一个新的 <see cref="ProductAttribute2ForCarCascade"/> 的实例。
        /// </summary>
        public ProductAttribute2ForCarCascade()
        {
            InitializeComponent();
        }

        #region 属性定义
        /// <summary>
        /// 层叠数据值
        /// </summary>
        public ReadOnlyCollection<CarCascadeData> CarCascadeDatas
        {
            get { return (ReadOnlyCollection<CarCascadeData>)GetValue(CarCascadeDatasProperty); }
            set { SetValue(CarCascadeDatasProperty, value); }
        }
        /// <summary>
        /// 产品属性
        /// </summary>
        public AliProductAttribute2ForCarCascade Attribute
        {
            get { return (AliProductAttribute2ForCarCascade)GetValue(AttributeProperty); }
            set { SetValue(AttributeProperty, value); }
        }

        /// <summary>
        /// Defaults to 6 from its metadata and has no change callback, so any code that changes it
        /// must call TemplatesConvert itself. With 5, motorbike templates are kept; with any other
        /// value, non-motorbike ones are kept. New templates show in both cases.
        /// </summary>
        public int NumberLevels
        {
            get { return (int)GetValue(NumberLevelsProperty); }
            set { SetValue(NumberLevelsProperty, value); }
        }
        #endregion

        #region 事件


        /// <summary>
        /// 属性值变更时发生。
        /// </summary>
        private static void OnPropertyMetadata(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ProductAttribute2ForCarCascade).TemplatesConvert();
        }

        /// <summary>
        /// 点击修改车型信息
        /// </summary>
        private void Modify_Click(object sender, RoutedEventArgs e)
        {
            // The current selection goes to the dialog as an array, or as null when
            // CarCascadeDatas is unset, so the dialog starts from what is already chosen.
            var carCascadeConfrim = new CarCascadeConfirm(CarCascadeDatas?.ToArray(), AppContext.CurrentShop);
            if (carCascadeConfrim.ShowDialog() == true)
            {
                // Only items marked IsSelected are taken. If the IsEmptyAndGreaterThanZero check
                // on them fails, the selection is replaced with an empty collection.
                if (carCascadeConfrim.CarmodelFindbytecids.Where(i => i.IsSelected).IsEmptyAndGreaterThanZero())
                {
                    List<CarCascadeData> carCascadeDataTemp = new List<CarCascadeData>();
                    foreach (var model in carCascadeConfrim.CarmodelFindbytecids.Where(i => i.IsSelected))
                    {
                        carCascadeDataTemp.Add(new CarCascadeData()
                        {
                            Afid = model.Afid,
                            CarType = model.CarType,
                            Country = model.Country,
                            Engine = model.Engine,
                            Make = model.Make,
                            Model = model.Model,
                            Trim = model.Trim,
                            Year = model.Year,
                        });
                    }
                    // SetCurrentValue changes the value without removing a binding on
                    // CarCascadeDatas, so a bound source still gets the new list. The change also
                    // fires OnPropertyMetadata.
                    SetCurrentValue(CarCascadeDatasProperty, new ReadOnlyCollection<CarCascadeData>(carCascadeDataTemp.ToArray()));
                }
                else
                {
                    SetCurrentValue(CarCascadeDatasProperty, new ReadOnlyCollection<CarCascadeData>(new CarCascadeData[] { }));
                }
            }
            // Runs even when the dialog is cancelled, so the template list is refreshed against
            // the current search text either way.
            TemplatesConvert();
        }


        /// <summary>
        /// 修改当前车辆信息层数
        /// </summary>
        /// <param name="categoryId"></param>
        public void GetIndex(long categoryId)
        {
            // ProductCategory2BLL first maps the category to its initial category ID for the
            // current shop, and only that root ID decides the level count.
            long id = ProductCategory2BLL.CreateInstance(AppContext.CurrentShop).GetInitialCategoryID(categoryId);
            // Only this root ID gives 5 levels, which means motorbike templates; every other ID
            // gives 6.
            if (id == 201355758)
            {
                NumberLevels = 5;
            }
            else
            {
                NumberLevels = 6;
            }
            // Needed because NumberLevels has no change callback; without this call the list would
            // keep the old motorbike or non-motorbike filter.
            TemplatesConvert();
        }
        /// <summary>
        /// 清空车辆信息数据
        /// </summary>
        private void empty_click(object sender, RoutedEventArgs e)
        {
            // Stores an empty collection rather than null, so Modify_Click later passes an empty
            // array to the dialog. The property callback also refreshes the template list.
            SetCurrentValue(CarCascadeDatasProperty, new ReadOnlyCollection<CarCascadeData>(new CarCascadeData[] { }));
        }


        /// <summary>
        /// 车辆模板转化
        /// </summary>
        public void TemplatesConvert()
        {
            // The setting holds a JSON array of disabled template IDs, and a null setting disables
            // none. It is read on every call, so changes saved by TemplateManage_click show up.
            string settingData = SettingBLL.CreateInstance().GetSetting(SettingKeys.SET_Commodity_AliProduct_CarCascadeTemplate);
            if (NumberLevels == 5)
            {
                if (!string.IsNullOrWhiteSpace(_search.Text))
                {
                    // Disabled IDs are dropped first. Then motorbike or new templates whose Title
                    // contains the search text are kept, using an ordinal, case-sensitive match.
                    // Example: with no setting, NumberLevels 5 and search "AB", a template with
                    // IsMotorbike false, IsNew true and Title "ABC" is shown. One with IsMotorbike
                    // true and Title "XY" is not.
                    _itemsControl.ItemsSource = new ObservableCollection<CarCascadeTemp>(CarCascadeBLL.Templates.Where(i => settingData == null || !settingData.ToJsonData<long[]>().Contains(i.ID)).Where(o => (o.IsMotorbike || o.IsNew) && o.Title.Contains(_search.Text)));
                }
                else
                {
                    _itemsControl.ItemsSource = new ObservableCollection<CarCascadeTemp>(CarCascadeBLL.Templates.Where(i => settingData == null || !settingData.ToJsonData<long[]>().Contains(i.ID)).Where(o => o.IsMotorbike || o.IsNew));
                }
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(_search.Text))
                {
                    // Same as the 5-level branch, but keeps non-motorbike templates plus every new
                    // template, whatever its IsMotorbike value.
                    _itemsControl.ItemsSource = new ObservableCollection<CarCascadeTemp>(CarCascadeBLL.Templates.Where(i => settingData == null || !settingData.ToJsonData<long[]>().Contains(i.ID)).Where(o => (!o.IsMotorbike || o.IsNew) && o.Title.Contains(_search.Text)));
                }
                else
                {
                    _itemsControl.ItemsSource = new ObservableCollection<CarCascadeTemp>(CarCascadeBLL.Templates.Where(i => settingData == null || !settingData.ToJsonData<long[]>().Contains(i.ID)).Where(o => !o.IsMotorbike || o.IsNew));

                }
            }

        }
        /// <summary>
        /// Each edit in the search box rebuilds the list, so the filter follows the text as it is
        /// typed.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

            TemplatesConvert();
        }
        /// <summary>
        /// 模板管理
        /// </summary>
        private void TemplateManage_click(object sender, RoutedEventArgs e)
        {
            // For the current level, both collections start as the same instance. The enabled
            // collection is replaced below only when a disabled-ID setting exists, so with no
            // setting every template is shown as enabled.
            ObservableCollection<CarCascadeTemp> carCascadeTempData = new ObservableCollection<CarCascadeTemp>();
            ObservableCollection<CarCascadeTemp> carCascadeTempEnabledData = new ObservableCollection<CarCascadeTemp>();
            if (NumberLevels == 5)
            {
                //取出摩托车模板
                carCascadeTempEnabledData = carCascadeTempData = new ObservableCollection<CarCascadeTemp>(CarCascadeBLL.Templates.Where(o => o.IsMotorbike||o.IsNew));
            }
            else
            {
                carCascadeTempEnabledData = carCascadeTempData = new ObservableCollection<CarCascadeTemp>(CarCascadeBLL.Templates.Where(o => !o.IsMotorbike || o.IsNew));
            }
            string settingData = SettingBLL.CreateInstance().GetSetting(SettingKeys.SET_Commodity_AliProduct_CarCascadeTemplate);
            if (!string.IsNullOrEmpty(settingData) && carCascadeTempData.IsEmptyAndGreaterThanZero())
            {
                carCascadeTempEnabledData = new ObservableCollection<CarCascadeTemp>(carCascadeTempData.Where(i => !settingData.ToJsonData<long[]>().Contains(i.ID)));
            }
            // The dialog gets all templates, the enabled subset and UpdateTemp as the callback for
            // editing one template. A null result means the user cancelled and nothing is saved.
            ObservableCollection<SelectDatas<CarCascadeTemp>> selectDatas = TemplateManage.ShowDialog(
                "模版管理",
                carCascadeTempData,
                carCascadeTempEnabledData,
                null,
                UpdateTemp);
            if (selectDatas != null)
            {
                // The new disabled list holds every template left unenabled and not marked for
                // deletion, saved as a JSON array of IDs. Templates marked for deletion are left
                // out because they are removed just below.
                SettingBLL.CreateInstance().SaveSetting(SettingKeys.SET_Commodity_AliProduct_CarCascadeTemplate, selectDatas.Where(u => !u.IsEnabled && !u.IsDelete).Select(i => i.Data.ID).ToJsonData());
                foreach (var item in selectDatas.Where(i => i.IsDelete))
                {
                    CarCascadeBLL.DelTemplate(item.Data);
                }
                // Only edited new templates are written back here. Their Update object is cast to
                // List<CarmodelFindbytecidsDataSourceList>, the type UpdateTemp returns for new
                // templates, and the template is rebuilt with its old ID.
                foreach (var item in selectDatas.Where(i => i.IsUpdate && i.Data.IsNew))
                {
                    CarCascadeBLL.InsertOrUpdateTemp(new CarCascadeTemp(item.Data.Title, (item.Update as List<CarmodelFindbytecidsDataSourceList>).ToArray()) { ID = item.Data.ID });
                }
                // Refreshes the visible list so disabled or deleted templates disappear at once.
                TemplatesConvert();
            }
        }
        /// <summary>
        /// Edit callback handed to TemplateManage. For a new template, it loads the template's
        /// vehicles into the confirm dialog and returns the selected items as a List. For any other
        /// template, it opens CarCascadeWindow with the current NumberLevels and returns its
        /// UpdateCollection. Returns null when either dialog is cancelled.
        /// </summary>
        public object UpdateTemp(object data)
        {
            if ((data as CarCascadeTemp).IsNew)
                {
                List<CarCascadeData> carCascadeDataTemp = new List<CarCascadeData>();
                // Content may already be a CarmodelFindbytecidsDataSourceList array, or an object
                // whose ToString gives JSON text. The else branch deserialises that text, so both
                // shapes end up as the same CarCascadeData list.
                if ((data as CarCascadeTemp).Content is CarmodelFindbytecidsDataSourceList[])
                {
                    foreach (var model in (data as CarCascadeTemp).Content as CarmodelFindbytecidsDataSourceList[])
                    {
                        carCascadeDataTemp.Add(new CarCascadeData()
                        {
                            Afid = model.Afid,
                            CarType = model.CarType,
                            Country = model.Country,
                            Engine = model.Engine,
                            Make = model.Make,
                            Model = model.Model,
                            Trim = model.Trim,
                            Year = model.Year,
                        });
                    }
                }
                else
                {
                    foreach (var model in ((data as CarCascadeTemp).Content).ToString().ToJsonData<List<CarmodelFindbytecidsDataSourceList>>())
                    {
                        carCascadeDataTemp.Add(new CarCascadeData()
                        {
                            Afid = model.Afid,
                            CarType = model.CarType,
                            Country = model.Country,
                            Engine = model.Engine,
                            Make = model.Make,
                            Model = model.Model,
                            Trim = model.Trim,
                            Year = model.Year,
                        });
                    }
                }
                var carCascadeConfrim = new CarCascadeConfirm(carCascadeDataTemp?.ToArray(), AppContext.CurrentShop);
                if (carCascadeConfrim.ShowDialog() == true)
                {
                    return carCascadeConfrim.CarmodelFindbytecids.Where(i => i.IsSelected).ToList();
                }
            }
            else
            {
                // Setting Owner ties the dialog to the window that hosts this control.
                var carCascadeWindow = new CarCascadeWindow(data as CarCascadeTemp, NumberLevels)
                {
                    Owner = Window.GetWindow(this),
                };
                if (carCascadeWindow.ShowDialog() == true)
                {
                    return carCascadeWindow.UpdateCollection;
                }
            }
            return null;
        }
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Each template link carries its CarCascadeTemp in Tag. The user must confirm before
            // the current selection is replaced.
            CarCascadeTemp carCascadeTemp = ((sender as System.Windows.Documents.Hyperlink).Tag) as CarCascadeTemp;
            if (MessageBoxHelper.Confirm("确定使用“" + carCascadeTemp.Title + "”模版吗？"))
            {
                //设置 转换类型确保数据正确
                List<CarCascadeData> carCascadeDataTemp = new List<CarCascadeData>();
                // Uses the same array-or-JSON handling as UpdateTemp, but here the text is
                // deserialised to an array.
                if (carCascadeTemp.Content is CarmodelFindbytecidsDataSourceList[])
                {
                    foreach (var model in carCascadeTemp.Content as CarmodelFindbytecidsDataSourceList[])
                    {
                        carCascadeDataTemp.Add(new CarCascadeData()
                        {
                            Afid = model.Afid,
                            CarType = model.CarType,
                            Country = model.Country,
                            Engine = model.Engine,
                            Make = model.Make,
                            Model = model.Model,
                            Trim = model.Trim,
                            Year = model.Year,
                        });
                    }
                }
                else
                {
                    foreach (var model in (carCascadeTemp.Content).ToString().ToJsonData<CarmodelFindbytecidsDataSourceList[]>())
                    {
                        carCascadeDataTemp.Add(new CarCascadeData()
                        {
                            Afid = model.Afid,
                            CarType = model.CarType,
                            Country = model.Country,
                            Engine = model.Engine,
                            Make = model.Make,
                            Model = model.Model,
                            Trim = model.Trim,
                            Year = model.Year,
                        });
                    }
                }

                // Replaces the whole selection with the template's vehicles instead of merging
                // them. The property callback then refreshes the template list.
                SetCurrentValue(CarCascadeDatasProperty, new ReadOnlyCollection<CarCascadeData>(carCascadeDataTemp.ToArray()));
            }
        }
        #endregion

        /// <summary>
        /// 获取控制器
        /// </summary>
        /// <returns></returns>
        public ProductAttributeControl GetControl()
        {
            // Walks three visual parents up and expects an ItemsPresenter whose Tag holds the
            // ProductAttributeControl. If the third ancestor is not an ItemsPresenter, the as-cast
            // gives null and reading Tag throws NullReferenceException.
            return (VisualTreeHelper.GetParent(VisualTreeHelper.GetParent(VisualTreeHelper.GetParent(this))) as ItemsPresenter).Tag as ProductAttributeControl;
        }
        #endregion
    }
}
