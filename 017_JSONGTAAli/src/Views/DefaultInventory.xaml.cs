/*
 * Small dialog that edits the stored default inventory: it loads the DefaultInventory setting into
 * the Stock property and the stock text box, and on OK saves Stock back only when it is a positive
 * whole number.
 */
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// DefaultInventory.xaml 的交互逻辑
    /// </summary>
    public partial class DefaultInventory : BaseWindow
    {
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        private string _stock;
           public DefaultInventory()
        {
            InitializeComponent();
            // Reads into a local variable; the field is filled through the Stock setter below,
            // which also raises change notification.
            string _stock = SettingBLL.CreateInstance().GetSetting(SettingKeys.DefaultInventory);
            if (!string.IsNullOrWhiteSpace(_stock))
            {
                this.Stock = _stock;
                stock.Text = Stock;
            }
        }

        private void GetStock()
        {
            string _stock = SettingBLL.CreateInstance().GetSetting(SettingKeys.DefaultInventory);
            if (!string.IsNullOrWhiteSpace(_stock))
            {
                this.Stock = _stock;
            }
        }
        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // The pattern accepts an optional leading plus, then a non-zero digit and any further
            // digits: "5" and "+12" pass, while "0", "012", "-3" and "1.5" fail. Stock is saved
            // exactly as held, plus sign included.
            try
            {
                //判断是否为正整数
                if (!string.IsNullOrWhiteSpace(Stock) && Regex.IsMatch(Stock, @"^\+?[1-9][0-9]*$"))
                {
                    SettingBLL.CreateInstance().SaveSetting(SettingKeys.DefaultInventory, Stock.ToString());
                    MessageBoxHelper.ShowMessage("保存成功");
                    this.DialogResult = true;
                }
                else
                {
                    MessageBoxHelper.ShowMessage("请输入正整数");
                }
            }
            catch (Exception ex)
            {

                // Any failure is rethrown as a plain Exception holding only the message, so the
                // original exception type is not passed on.
                throw new Exception(ex.Message);
            }
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
              // DialogResult false closes the dialog as cancelled.
              this.DialogResult = false;
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
                this._propertyChanged((object)this, new PropertyChangedEventArgs(propertyName));
        }


        public string Stock
        {
            get
            {
                return this._stock;
            }
            set
            {
                // Notification is raised only when the value actually changes.
                if (this._stock != value)
                {
                    this._stock = value;
                    this.OnPropertyChanged("Stock");
                }
            }
        }
    }
}
