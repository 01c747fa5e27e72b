/*
 * Dialog that creates or edits one DeclareSetterInfo, a customs declaration rule tied to one or
 * more shops. The constructor builds the shop list from the signed-in account and hides shops
 * already claimed by the other rules in _values. It then either starts a new object, optionally
 * copying values from copyDeclareSetter, or binds the existing one and preselects its shops. That
 * object becomes the DataContext, so the XAML bindings edit it directly. OK_Click checks its Error
 * text and the shop selection before writing the shops back and closing with DialogResult true.
 */
#region Using Directives
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
#endregion

namespace JSON.GTA.ControlLibrary
{
    public partial class CustomDeclareSetter : BaseWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing delegate for PropertyChanged. It is marked NonSerialized so subscribers are left
        /// out if the window is serialized.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public CustomDeclareSetter(DeclareSetter.Option[] options,DeclareSetterInfo[] _values, DeclareSetterInfo.DecalreTexedType texedType, DeclareSetterInfo declareSetter = null, DeclareSetterInfo copyDeclareSetter = null)
        {
            InitializeComponent();
            // For the SBSNoEU tax type, the value percentage picker and the maximum value box are
            // disabled so they can't be edited.
            if (texedType == DeclareSetterInfo.DecalreTexedType.SBSNoEU)
            {
                declareValuePer.IsEnabled = false;
                txtMaxValue.IsEnabled = false;
            }
            var shopInfos = new List<API.Contract.ShopInfo>();
            var shopTypes = new List<ShopType>() { ShopType.Shopify, ShopType.Shopee, ShopType.Jumia, ShopType.Wish };
            if (_values.IsEmptyAndGreaterThanZero())
            {
                // Collects the shops used by the other rules. The rule being edited is skipped by
                // reference, so its own shops stay selectable.
                foreach (var d in _values)
                {
                    if (d.ShopInfos.IsEmptyAndGreaterThanZero() && declareSetter != d)
                    {
                        shopInfos.AddRange(d.ShopInfos);
                    }
                }
            }
            // Offers only the account's Shopify, Shopee, Jumia and Wish shops, minus any shop
            // whose Id matches one collected above.
            downloadShop.ItemsSource = AppContext.OnlineAccount.Shops.Where(o => !shopInfos.Contains(p => p.Id == o.Id) && shopTypes.Contains(o.ShopType));

            (declareWeightPer.ItemsSource, declareValuePer.ItemsSource) = (options, options);
            if (declareSetter == null)
            {
                Title = "新增自定义报关设置";
                DeclareSetter = new DeclareSetterInfo();
                // Copy mode copies only the percentages, limits and trade names. ShopInfos is not
                // copied, so the new rule starts with no shops.
                if (copyDeclareSetter != null)
                {
                    DeclareSetter.DeclareValuePer = copyDeclareSetter.DeclareValuePer;
                    DeclareSetter.DeclareWeightPer = copyDeclareSetter.DeclareWeightPer;
                    DeclareSetter.MaxDeclareValue = copyDeclareSetter.MaxDeclareValue;
                    DeclareSetter.MaxDeclareWeight = copyDeclareSetter.MaxDeclareWeight;
                    DeclareSetter.MaxProductNumber = copyDeclareSetter.MaxProductNumber;
                    DeclareSetter.TradeName = copyDeclareSetter.TradeName;
                    DeclareSetter.TradeNameCN = copyDeclareSetter.TradeNameCN;
                }
            }
            else
            {
                Title = "编辑自定义报关设置";
                DeclareSetter = declareSetter;
                // In edit mode the rule's own shops were never filtered out, so they are in
                // ItemsSource and can be preselected.
                this.downloadShop.SelectedItems = this.DeclareSetter.ShopInfos;
            }
            // Set last, after DeclareSetter has been chosen, so the bindings attach to the final
            // object.
            this.DataContext = DeclareSetter;
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _propertyChanged += value;
            }
            remove
            {
                _propertyChanged -= value;
            }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises PropertyChanged only when a different reference is assigned.
        /// </summary>
        public DeclareSetterInfo DeclareSetter { get { return _declareSetter; } set { if (_declareSetter != value) { _declareSetter = value; OnPropertyChanged("DeclareSetter"); } } }

        private DeclareSetterInfo _declareSetter;

        private void InsertArgument_Click(object sender, RoutedEventArgs e)
        {
            // Replaces the selection in the toll text box with the placeholder token chosen by the
            // menu item's Tag. With no selection, the token goes in at the caret. Unknown tags
            // change nothing.
            switch ((e.OriginalSource as MenuItem).Tag as string)
            {
                case "Cn":
                    toll.SelectedText = "[中文品名]";
                    break;
                case "En":
                    toll.SelectedText = "[英文品名]";
                    break;
                case "Sku":
                    toll.SelectedText = "[商家编码]";
                    break;
                case "Quantity":
                    toll.SelectedText = "[数量]";
                    break;

            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Error holds the bound object's validation message. Any non-blank text blocks saving
            // and is shown to the user.
            if (string.IsNullOrWhiteSpace(DeclareSetter.Error))
            {
                var shopinfos = downloadShop.SelectedItems?.Cast<API.Contract.ShopInfo>().ToArray();
                // Shops are assigned and the dialog closes only if the selection passes this
                // check. Otherwise ShopInfos stays as it was.
                if (shopinfos.IsEmptyAndGreaterThanZero())
                {
                    DeclareSetter.ShopInfos = shopinfos;
                    DialogResult = true;
                }
                else
                {
                    MessageBoxHelper.ShowMessage("需选择保存配置的店铺!!");
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage(DeclareSetter.Error);
            }
        }

        private void InsertArguments_Click(object sender, RoutedEventArgs e)
        {
            // Same placeholder insertion as InsertArgument_Click, but it targets the tolls text
            // box.
            switch ((e.OriginalSource as MenuItem).Tag as string)
            {
                case "Cn":
                    tolls.SelectedText = "[中文品名]";
                    break;
                case "En":
                    tolls.SelectedText = "[英文品名]";
                    break;
                case "Sku":
                    tolls.SelectedText = "[商家编码]";
                    break;
                case "Quantity":
                    tolls.SelectedText = "[数量]";
                    break;

            }
        }
    }
}
