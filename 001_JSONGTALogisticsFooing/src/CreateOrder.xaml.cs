/*
 * Runs a modal window where a batch of LogisticsOrder2 records, wrapped by ViewModels into an
 * Orders collection of FooingOrder, is edited and submitted. The static ShowDialog builds the
 * window on the UI thread. Per-row buttons submit, reset or remove one order, and menu items apply
 * one arithmetic or replace operation to a field of every order or every product. Submission goes
 * through ThreadProxy.Execute with DefaultCallback, which offers to drop submitted orders.
 * Whenever Orders becomes empty the window sets DialogResult to true, and that is what makes
 * ShowDialog return true.
 */
namespace JSON.GTA.Logistics.Fooing {
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.API.Contract;
    using JSON.GTA.Entity;
    using JSON.GTA.Logistics.Fooing.Properties;
    using JSON.GTA.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// CreateOrder.xaml 的交互逻辑
    /// </summary>
    public partial class CreateOrder : BaseWindow {
        /// <summary>
        /// Also serves as the DataContext; every handler reads and edits its Orders collection.
        /// </summary>
        private ViewModels _viewModels;

        public CreateOrder(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type) {
            InitializeComponent();
            this.DataContext = this._viewModels = new ViewModels(this, datas, type);
        }

        /// <summary>
        /// Returns true only when the window ends with DialogResult true, so closing through
        /// Eixt_Click or the title bar gives false. Off the UI thread it calls itself through
        /// Dispatcher.Invoke, which blocks until the dialog closes, and then unboxes the bool.
        /// </summary>
        public static bool ShowDialog(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type) {
            if(ApplicationExt.IsUIThread(Application.Current)) {
                var sf = new CreateOrder(datas, type);
                return sf.ShowDialog() == true;
            }

            return (bool)Application.Current.Dispatcher.Invoke(new Func<ReadOnlyCollection<LogisticsOrder2>, ShopType, bool>(ShowDialog), datas, type);
        }

        #region --Commands--
        private void SubmitSingle_Click(object sender, RoutedEventArgs e) {
            // Login is checked before the confirmation, so a cancelled login stops here without
            // asking anything.
            if(!Helper.ValidationLogin()) return;
            if(!MessageBoxHelper.Confirm(Confirms.SubmitCurrentItem)) return;

            // The clicked button's Tag carries the row's FooingOrder.
            FooingOrder order = (sender as Button).Tag as FooingOrder;
            ThreadProxy.Execute<FooingOrder, bool>(this._viewModels.Submit, order, DefaultCallback);
        }

        private void DefaultCallback(ThreadProxyCallbackResult obj) {
            // Result is unboxed as a bool, so a null or non-bool result throws here.
            if((bool)obj.Result) {
                this.RemoveSubmit();
            }
        }

        private void RemoveSubmit() {
            if(!MessageBoxHelper.Confirm(Confirms.RemoveSubmitted)) return;
            // ToArray takes a snapshot of the matches first, because removing from Orders while
            // enumerating the live Where query would throw InvalidOperationException.
            var orders = this._viewModels.Orders.Where((o) => o.IsSubmitted).ToArray();
            foreach(var o in orders) {
                this._viewModels.Orders.Remove(o);
            }

            // An emptied list ends the dialog with success, so ShowDialog returns true.
            if(this._viewModels.Orders.Count == 0) {
                this.DialogResult = true;
            }
        }

        private void ResetSingle_Click(object sender, RoutedEventArgs e) {
            if(!MessageBoxHelper.Confirm(Confirms.ResetCurrentItem)) return;
            FooingOrder order = (sender as Button).Tag as FooingOrder;
            // Reset restores the fields from the order's Source and rebuilds its products, which
            // discards edits.
            order.Reset();
        }

        private void RemoveSingle_Click(object sender, RoutedEventArgs e) {
            if(!MessageBoxHelper.Confirm(Confirms.RemoveCurrentItem)) return;
            FooingOrder order = (sender as Button).Tag as FooingOrder;
            this._viewModels.Orders.Remove(order);
            if(this._viewModels.Orders.Count == 0) {
                this.DialogResult = true;
            }
        }

        private void SetAccount_Click(object sender, RoutedEventArgs e) {
            // The login result is ignored; Helper.ValidationLogin reads the stored credentials
            // again at the next submit.
            LoginWindow.ShowWindow();
        }

        private void MappingWays_Click(object sender, RoutedEventArgs e) {
            this._viewModels.MappingWays();
        }

        private void ResetAll_Click(object sender, RoutedEventArgs e) {
            if(!MessageBoxHelper.Confirm(Confirms.ResetAllItems)) return;
            foreach(var o in this._viewModels.Orders)
                o.Reset();
        }

        private void Eixt_Click(object sender, RoutedEventArgs e) {
            this.Close();
        }

        private void SubmitAll_Click(object sender, RoutedEventArgs e) {
            if(!Helper.ValidationLogin()) return;
            if(!MessageBoxHelper.Confirm(Confirms.SubmitAllItems)) return;
            // ToArray hands over a snapshot, so later removals from Orders do not change the batch
            // being submitted.
            ThreadProxy.Execute<FooingOrder[], bool>(this._viewModels.Submit, this._viewModels.Orders.ToArray(), DefaultCallback);
        }

        private void Declare_valueSetAs_Click(object sender, RoutedEventArgs e) {
            // The menu item's Tag names the operation (Add, Subtract, Multiply, Divide or
            // Replace); Converter turns it into the dialog title and Calc applies it.
            string type = (e.OriginalSource as MenuItem).Tag as string;
            double value = 0;
            // Nothing changes unless the input dialog returns true. The entered value is then
            // applied to every order, e.g. Divide by 3 turns 10 into 3.33.
            if(InputDialog.ShowInputDialog(string.Format(Properties.Resources.Declare_valueTitleFormat, this.Converter(type)), ref value)) {
                foreach(var o in this._viewModels.Orders) {
                    o.Declare_value = this.Calc(o.Declare_value, value, type, 2);
                }
            }
        }

        private void DeclareSumCount_Click(object sender, RoutedEventArgs e) {
            string type = (e.OriginalSource as MenuItem).Tag as string;
            int value = 0;
            if(InputDialog.ShowInputDialog(string.Format(Properties.Resources.SumCountTitleFormat, this.Converter(type)), ref value)) {
                foreach(var o in this._viewModels.Orders) {
                    // This uses the integer overload of Calc, so Divide truncates and the quantity
                    // is not clamped.
                    o.GoodsQuantity = this.Calc(o.GoodsQuantity, value, type);
                }
            }
        }

        private void DeclareSumWeightSetAs_Click(object sender, RoutedEventArgs e) {
            string type = (e.OriginalSource as MenuItem).Tag as string;
            double value = 0;
            if(InputDialog.ShowInputDialog(string.Format(Properties.Resources.SumWeightTitleFormat, this.Converter(type)), ref value)) {
                foreach(var o in this._viewModels.Orders) {
                    o.WeightCustome = this.Calc(o.WeightCustome, value, type, 2);
                }
            }
        }

        private void DeclareNameSetAs_Click(object sender, RoutedEventArgs e) {
            MenuItem sender_item = e.OriginalSource as MenuItem;
            // Tag "Replace" overwrites every product name with the typed text. Any other tag opens
            // FindAndReplace and rewrites each name through its Executed.
            if(sender_item.Tag.ToString() == "Replace") {
                string value = string.Empty;
                if(InputDialog.ShowInputDialog(Properties.Resources.DeclareEnNameSetAsTitle, ref value)) {
                    foreach(var o in this._viewModels.Orders) {
                        foreach(var p in o.ContainProduct) {
                            p.Name = value;
                        }
                    }
                }
            } else {
                FindAndReplace window = new FindAndReplace();
                // Owner ties the find-and-replace dialog to this window.
                window.Owner = this;
                if(window.ShowDialog() == true) {
                    foreach(var o in this._viewModels.Orders) {
                        foreach(var p in o.ContainProduct) {
                            p.Name = window.Executed(p.Name);
                        }
                    }
                }
            }
        }

        private void DeclareCnNameSetAs_Click(object sender, RoutedEventArgs e) {
            MenuItem sender_item = e.OriginalSource as MenuItem;
            // Same flow as DeclareNameSetAs_Click, applied to CnName.
            if(sender_item.Tag.ToString() == "Replace") {
                string value = string.Empty;
                if(InputDialog.ShowInputDialog(Properties.Resources.DeclareCnNameSetAsTitle, ref value)) {
                    foreach(var o in this._viewModels.Orders) {
                        foreach(var p in o.ContainProduct) {
                            p.CnName = value;
                        }
                    }
                }
            } else {
                FindAndReplace window = new FindAndReplace();
                window.Owner = this;
                if(window.ShowDialog() == true) {
                    foreach(var o in this._viewModels.Orders) {
                        foreach(var p in o.ContainProduct) {
                            p.CnName = window.Executed(p.CnName);
                        }
                    }
                }
            }
        }

        private void DeclareWeightSetAs_Click(object sender, RoutedEventArgs e) {
            string type = (e.OriginalSource as MenuItem).Tag as string;
            double value = 0;
            if(InputDialog.ShowInputDialog(string.Format(Properties.Resources.DeclareWeightTitleFormat, this.Converter(type)), ref value)) {
                foreach(var o in this._viewModels.Orders) {
                    foreach(var p in o.ContainProduct) {
                        // Applies to every product of every order, not to the order-level
                        // WeightCustome.
                        p.Weight = this.Calc(p.Weight, value, type, 2);
                    }
                }
            }
        }

        private void DeclarePiecesSetAs_Click(object sender, RoutedEventArgs e) {
            string type = (e.OriginalSource as MenuItem).Tag as string;
            int value = 0;
            if(InputDialog.ShowInputDialog(string.Format(Properties.Resources.DeclarePiecesTitleFormat, this.Converter(type)), ref value)) {
                int s;
                foreach(var o in this._viewModels.Orders) {
                    foreach(var p in o.ContainProduct) {
                        s = this.Calc(p.Count, value, type);
                        // Counts are held at a minimum of 1: a count of 2 with Subtract 5 gives
                        // -3, which is stored as 1.
                        if(s < 1) {
                            p.Count = 1;
                        } else {
                            p.Count = s;
                        }
                    }
                }
            }
        }

        private void DeclarePriceSetAs_Click(object sender, RoutedEventArgs e) {
            string type = (e.OriginalSource as MenuItem).Tag as string;
            double value = 0;
            if(InputDialog.ShowInputDialog(string.Format(Properties.Resources.DeclarePriceTitleFormat, this.Converter(type)), ref value)) {
                foreach(var o in this._viewModels.Orders) {
                    foreach(var p in o.ContainProduct) {
                        p.Amount = this.Calc(p.Amount, value, type, 2);
                    }
                }
            }
        }
        #endregion

        #region --Tools--
        /// <summary>
        /// Returns the new value for the named operation; an unknown or null type returns source
        /// unchanged. Divide uses integer division, so 7 / 2 gives 3, and the DivideByZeroException
        /// from a zero divisor is caught so source is kept.
        /// </summary>
        private int Calc(int source, int value, string type) {
            int qty;
            switch(type) {
                case "Add":
                    return source + value;
                case "Subtract":
                    return source - value;
                case "Multiply":
                    return source * value;
                case "Divide":
                    try { qty = source / value; } catch { qty = source; };
                    break;
                case "Replace":
                    return value;
                default:
                    return source;
            }

            return qty;
        }

        /// <summary>
        /// Add, Subtract, Multiply and Divide round to disits decimals, so 10 / 3 gives 3.33.
        /// Replace returns value unrounded, and an unknown type returns source.
        /// </summary>
        private double Calc(double source, double value, string type, int disits = 2) {
            double count;
            switch(type) {
                case "Add":
                    return Math.Round(source + value, disits);
                case "Subtract":
                    return Math.Round(source - value, disits);
                case "Multiply":
                    return Math.Round(source * value, disits);
                case "Divide":
                    // Double division by zero yields infinity or NaN rather than throwing, so this
                    // explicit check is what keeps source for a zero divisor.
                    if(value == 0) { count = source; break; }
                    try { count = Math.Round(source / value, disits); } catch { count = source; };
                    break;
                case "Replace":
                    return value;
                default:
                    return source;
            }
            return count;
        }

        /// <summary>
        /// Maps an operation name to its localized title. An unknown name gives null, which
        /// string.Format renders as empty text.
        /// </summary>
        private string Converter(string type) {
            switch(type) {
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
        #endregion
    }
}
