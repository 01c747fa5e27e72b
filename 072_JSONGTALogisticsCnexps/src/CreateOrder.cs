/*
 * Hosts a dialog for reviewing, bulk-editing and submitting a batch of logistics orders through
 * one carrier client. The static ShowDialog opens the window on the UI thread. The constructor
 * builds a view model from the orders, then reads shipping ways through ThreadProxy; when that
 * finishes, the callback maps the ways and can match customs codes. Toolbar handlers rewrite
 * fields on every product of every order in the view model's Datas. Submit handlers check the
 * client, ask for confirmation and submit; submitted orders are then removed, and the dialog
 * closes with true once no orders remain.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Logistics.Cnexps.Properties;
using JSON.GTA.Utilities;
using Application = System.Windows.Application;
using DataGrid = System.Windows.Controls.DataGrid;
using MessageBox = JSON.GTA.ControlLibrary.MessageBoxHelper;

namespace JSON.GTA.Logistics.Cnexps
{
    public partial class CreateOrder
    {
        /// <summary>
        /// Assigned only by the three-argument constructor, which also makes it the DataContext, so
        /// bindings and handlers share this one instance.
        /// </summary>
        private readonly CreteOrdersViewModel _viewModel;
        
        public CreateOrder()
        {
            this.InitializeComponent();
        }

        public CreateOrder(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type, CneLogistics client)
        {
            this.InitializeComponent();
            // The title is built from the display name of the client's company.
            this.Title = string.Format(Lang.CreateOrderTitleFormat, DisplayHelper.GetDisplayName(client.Company));
            // The view model must exist before the shipping-way read below, because that read and
            // its callback both go through it.
            this.DataContext = this._viewModel = new CreteOrdersViewModel(datas, type, client);
            // The checkbox starts from the saved customs-matching flag, not from its markup
            // default.
            this.isValidationWeight.IsChecked = this._viewModel.IsMatchingCustomsCode;
            // Reads shipping ways through ThreadProxy with no extra state;
            // ReadShippingWaysCallback then continues with the result.
            ThreadProxy.Execute(this._viewModel.ReadShippingWays, this.ReadShippingWaysCallback, null);
        }

        private void ReadShippingWaysCallback(ThreadProxyCallbackResult result)
        {
            // On a failed read, setting DialogResult to false closes the dialog, so ShowDialog
            // returns false, and the error message is then shown.
            if (result.HasError)
            {
                this.DialogResult = false;
                MessageBox.ShowDialogMessage(result.Error.Message);
                return;
            }
            // Ways are mapped to orders before customs matching runs, and matching runs only while
            // the flag is on.
            this._viewModel.MappingShippingWay();
            if (this._viewModel.IsMatchingCustomsCode)
            {
                this._viewModel.CustomsCodeMatching();
            }
        }

        public static bool ShowDialog(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type, CneLogistics client)
        {
            // When called on the UI thread, the window is built and shown directly, and only an
            // explicit true counts as success.
            if (Application.Current.IsUIThread())
                return new CreateOrder(datas, type, client).ShowDialog() == true;
            // From any other thread, the same method is run again on the application dispatcher,
            // and its boolean result is passed back.
            return (bool)Application.Current.Dispatcher.Invoke(new Func<ReadOnlyCollection<LogisticsOrder2>, ShopType, CneLogistics, bool>(ShowDialog), datas, type, client);
        }

        private bool Verify()
        {
            // Any non-empty Error text from the client blocks submission; the text is shown to the
            // user and false is returned.
            var error = this._viewModel.Client.Error;
            if (string.IsNullOrEmpty(error)) return true;
            MessageBox.ShowMessage(error);
            return false;
        }

        /// <summary>
        /// 提交单单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SubmitSingle_Click(object sender, RoutedEventArgs e)
        {
            // Each submit first checks the client and then asks for confirmation; the order to
            // submit is the DataContext of the clicked row button.
            if (!this.Verify() || !MessageBox.Confirm(Confirms.SubmitCurrentItem)) return;
            ThreadProxy.Execute<CneOrder, bool>(this._viewModel.Submit, (CneOrder)((Button)sender).DataContext, this.DefaultCallback);
        }

        private void SubmitAll_Click(object sender, RoutedEventArgs e)
        {
            if (!this.Verify() || !MessageBox.Confirm(Confirms.SubmitAllItems)) return;
            // Submits every order at once; like the single submit, it ends in DefaultCallback.
            ThreadProxy.Execute(this._viewModel.SubmitAll, this.DefaultCallback);
        }

        private void DefaultCallback(ThreadProxyCallbackResult obj)
        {
            // The submit methods return a bool, so Result is unboxed here; only true leads on to
            // removing the submitted orders.
            if ((bool)obj.Result)
            {
                this.RemoveSubmit();
            }
        }

        private void RemoveSubmit()
        {
            // The user can decline, and then submitted orders stay in the list.
            if (!MessageBox.Confirm(Confirms.RemoveSubmitted)) return;
            // ToArray takes a snapshot first, because removing items from Datas while the Where
            // query is still reading it would break the enumeration.
            var submittedList = this._viewModel.Datas.Where(o => o.IsSubmitted).ToArray();
            foreach (var item in submittedList)
            {
                this._viewModel.Datas.Remove(item);
            }
            // When the list becomes empty, setting DialogResult to true closes the window and
            // makes ShowDialog return true.
            if (this._viewModel.Datas.Count == 0)
            {
                this.DialogResult = true;
            }
        }

        private void RemoveSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Confirm(Confirms.RemoveCurrentItem))
            {
                // The order to remove is the DataContext of the clicked row button, as with single
                // submit and reset.
                this._viewModel.Remove((CneOrder)((Button)sender).DataContext);
            }
        }

        private void ResetSingle_Click(object sender, RoutedEventArgs e)
        {
            if (!MessageBox.Confirm(Confirms.ResetCurrentItem)) return;
            // Reset is handed to the view model for only the order behind the clicked button.
            this._viewModel.Reset((CneOrder)((Button)sender).DataContext);
        }

        private void MappingWays_Click(object sender, RoutedEventArgs e)
        {
            // Maps shipping ways again on request, with no confirmation, the same call the load
            // callback makes.
            this._viewModel.MappingShippingWay();
        }

        private void ResetAll_Click(object sender, RoutedEventArgs e)
        {
            if (!MessageBox.Confirm(Confirms.ResetAllItems)) return;
            this._viewModel.ResetAll();
        }

        private void Eixt_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            // Closes caused by setting DialogResult have a value set and skip the prompt; the Exit
            // button or the title-bar close has none and must be confirmed, or the close is
            // cancelled.
            if (!this.DialogResult.HasValue && !MessageBox.Confirm(Confirms.CloseWindow))
            {
                e.Cancel = true;
            }
        }

        #region 工具栏事件
        
        /// <summary>
        /// 设置用户名
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SetAccount_Click(object sender, RoutedEventArgs e)
        {
            // Passes true to the client's account check and input.
            this._viewModel.Client.CheckAndInputClientAccount(true);
        }

        /// <summary>
        /// 重量以上复制
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WeightSetAs_Click(object sender, RoutedEventArgs e)
        {
            double _weight = 0;
            // If the user confirms, the entered weight replaces DeclareWeight on every product in
            // every order.
            if (InputDialog.ShowInputDialog(Properties.Resources.WeightSetAsTitle, ref _weight))
            {
                foreach (var sub in this._viewModel.Datas)
                {
                    foreach (var p in sub.ContainProducts)
                    {
                        p.DeclareWeight = _weight;
                    }
                }
            }
        }

        /// <summary>
        /// 报关中文品名
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeclareNameSetAsCN_Click(object sender, RoutedEventArgs e)
        {
            // The Tag of the clicked menu item picks the mode: "Replace" sets one typed name on
            // all products, and any other tag opens the find-and-replace dialog.
            if (((MenuItem) e.OriginalSource).Tag.ToString() == "Replace")
            {
                var input = string.Empty;
                if (InputDialog.ShowInputDialog(Properties.Resources.DeclareCnNameSetAsTitle, ref input))
                {
                    foreach (var sub in this._viewModel.Datas)
                    {
                        foreach (var p in sub.ContainProducts)
                        {
                            p.DeclareNameCn = input;
                        }
                    }
                }
            }
            else
            {
                // The find-and-replace dialog is owned by this window, and its Executed method
                // rewrites each existing Chinese name in turn.
                var item = new FindAndReplace()
                {
                    Owner = this
                };
                if (item.ShowDialog() == true)
                {
                    foreach (var sub in this._viewModel.Datas)
                    {
                        foreach (var p in sub.ContainProducts)
                        {
                            p.DeclareNameCn = item.Executed(p.DeclareNameCn);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 报关英文品名
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeclareNameSetAs_Click(object sender, RoutedEventArgs e)
        {
            // Same two modes as the Chinese name handler, applied to the English declaration name.
            if (((MenuItem) e.OriginalSource).Tag.ToString() == "Replace")
            {
                var input = string.Empty;
                if (InputDialog.ShowInputDialog(Properties.Resources.DeclareEnNameSetAsTitle, ref input))
                {
                    foreach (var sub in this._viewModel.Datas)
                    {
                        foreach (var p in sub.ContainProducts)
                        {
                            p.DeclareNameEn = input;
                        }
                    }
                }
            }
            else
            {
                var item = new FindAndReplace()
                {
                    Owner = this
                };
                if (item.ShowDialog() == true)
                {
                    foreach (var sub in this._viewModel.Datas)
                    {
                        foreach (var p in sub.ContainProducts)
                        {
                            p.DeclareNameEn = item.Executed(p.DeclareNameEn);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 报关数量
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeclarePiecesSetAs_Click(object sender, RoutedEventArgs e)
        {
            // The menu Tag names the operation (Add, Subtract, Multiply, Divide or Replace); it
            // feeds the dialog title through Converter and each product's new value through Calc.
            var type = (e.OriginalSource as MenuItem).Tag as string;
            int _quantity = 0;
            if (InputDialog.ShowInputDialog(string.Format(Properties.Resources.DeclarePiecesTitleFormat, Converter(type)), ref _quantity))
            {
                foreach (var sub in this._viewModel.Datas)
                {
                    foreach (var p in sub.ContainProducts)
                    {
                        // Results below 1 are held at 1; for example, a quantity of 2 with
                        // Subtract 5 gives -3, which is stored as 1.
                        var i = Calc(p.DeclareQuantity, _quantity, type);
                        if (i < 1)
                        {
                            p.DeclareQuantity = 1;
                        }
                        else
                        {
                            p.DeclareQuantity = i;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 报关价格
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeclarePriceSetAs_Click(object sender, RoutedEventArgs e)
        {
            var type = (e.OriginalSource as MenuItem).Tag as string;
            double _price = 0;
            if (InputDialog.ShowInputDialog(string.Format(Properties.Resources.DeclarePriceTitleFormat, Converter(type)), ref _price))
            {
                foreach (var sub in this._viewModel.Datas)
                {
                    foreach (var p in sub.ContainProducts)
                    {
                        // Prices go through the double overload and are rounded to 2 places;
                        // unlike quantity, no lower limit is applied.
                        p.DeclarePrice = Calc(p.DeclarePrice, _price, type, 2);
                    }
                }
            }
        }

        /// <summary>
        /// Integer arithmetic on a declared quantity; Divide truncates, so 7 divided by 2 gives 3,
        /// and unknown operation names return the source unchanged.
        /// </summary>
        private int Calc(int source, int value, string type)
        {
            switch (type)
            {
                case "Add":
                    return source + value;
                case "Subtract":
                    return source - value;
                case "Multiply":
                    return source * value;
                case "Divide":
                    int result;
                    try
                    {
                        // Integer division by zero throws DivideByZeroException; the catch keeps
                        // the source, so 7 divided by 0 stays 7.
                        result = source / value;
                    }
                    catch
                    {
                        result = source;
                    }
                    return result;
                case "Replace":
                    return value;
                default:
                    return source;
            }
        }
        /// <summary>
        /// Add, Subtract, Multiply and Divide results are rounded to the given number of digits;
        /// for example, 19.99 Multiply 1.1 is 21.989, which gives 21.99. Replace returns the value
        /// as entered, without rounding.
        /// </summary>
        private double Calc(double source, double value, string type, int disits = 2)
        {
            switch (type)
            {
                case "Add":
                    return Math.Round(source + value, disits);
                case "Subtract":
                    return Math.Round(source - value, disits);
                case "Multiply":
                    return Math.Round(source * value, disits);
                case "Divide":
                    double result;
                    try
                    {
                        result = Math.Round(source / value, disits);
                    }
                    catch
                    {
                        result = source;
                    }
                    return result;
                case "Replace":
                    return value;
                default:
                    return source;
            }
        }
        /// <summary>
        /// Turns an operation name into its localized title for the input dialog; unknown names
        /// give null, which string.Format then inserts as empty text.
        /// </summary>
        private string Converter(string type)
        {
            switch (type)
            {
                case "Add":
                    return Properties.Resources.AddTitle;
                case "Subtract":
                    return Properties.Resources.SubtractTitle;
                case "Multiply":
                    return Properties.Resources.MultiplyTitle;
                case "Divide":
                    return Properties.Resources.DivideTitle;
                case "Replace":
                    return Properties.Resources.ReplaceTitle;
                default:
                    return null;
            }
        }

        /// <summary>
        /// 手机号码到固话
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PhoneToTel_Click(object sender, RoutedEventArgs e)
        {
            foreach (var sub in this._viewModel.Datas)
            {
                // Overwrites Tel with Mobile on every order, even when Tel already holds a value.
                sub.Tel = sub.Mobile;
            }
        }
        
        /// <summary>
        /// 查找并匹配海关备案
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void IsMatchingCustomsCode_Click(object sender, RoutedEventArgs e)
        {
            (sender as MenuItem).IsChecked = !(sender as MenuItem).IsChecked;
            // The menu item's check state is toggled by hand just above; the new state goes into
            // the view model and is then saved with WriteConfig.
            this._viewModel.IsMatchingCustomsCode = (sender as MenuItem).IsChecked;
            this._viewModel.WriteConfig(this._viewModel.IsMatchingCustomsCode);
        } 
        #endregion
    }
}
