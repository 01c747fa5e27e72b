/*
 * Shows the Ali shops from SelectShopsViewModel, with the shops passed in preselected when the
 * window loads, and on OK replaces Shops with the current selection. A checkbox switches a
 * CollectionViewSource filter between showing every shop and showing only the selected ones.
 * Cancel closes without touching Shops, so Shops still holds the list passed in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Entity;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// SelectShops.xaml 的交互逻辑
    /// </summary>
    public partial class SelectShops : BaseWindow
    {
        public SelectShops(IList<OnlineShop> lis)
        {
            // Copies the input into an array, which serves as the initial selection and is
            // replaced only by OK.
            this.Shops = lis.ToArray();
            this.DataContext = new SelectShopsViewModel();
            InitializeComponent();
        }

        public OnlineShop[] Shops { get; private set; }
        //确定按钮事件处理
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            this.Shops = listBox.SelectedItems.Cast<OnlineShop>().ToArray();
            this.DialogResult = true;

        }
        //刷新CollectionViewSource
        public void RefreshCountryCollection()
        {
            CollectionViewSource countryCollection = (CollectionViewSource)
FindResource("CountryCollection");
            // Refreshing the view runs its filter again over every item, so a change to
            // isCheackBox takes effect at once.
            if (countryCollection != null) countryCollection.View.Refresh();
        }


        private void Window_Load(object sender, RoutedEventArgs e)
        {
            listBox.SelectedItems.Clear();
            foreach (OnlineShop shop in Shops)
            {
                listBox.SelectedItems.Add(shop);
            }
            listBox.IsEnabled = true;
        }



        private void SelectALL_Click(object sender, RoutedEventArgs e)
        {
            listBox.SelectAll();
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void InvertSelect_Click(object sender, RoutedEventArgs e)
        {
            // Each listed item is flipped in turn: selected items are removed from the selection
            // and the rest are added.
            foreach (var item in listBox.Items)
            {
                if (listBox.SelectedItems.Contains(item))
                    listBox.SelectedItems.Remove(item);
                else
                    listBox.SelectedItems.Add(item);
            }
        }

        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            var shop = e.Item as OnlineShop;

            if (this.isCheackBox)
            {
                e.Accepted = listBox.SelectedItems.Contains(shop);
            }
            else
                e.Accepted = true;
        }
        /// <summary>
        /// Mirrors the checkbox state and is read by the filter on each refresh.
        /// </summary>
        private bool isCheackBox { get; set; }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            this.isCheackBox = true;
            RefreshCountryCollection();
        }
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            this.isCheackBox = false;
            RefreshCountryCollection();
            
        } 
}
}
