/*
 * Text box that answers a shared routed command by opening a SellingPriceEstimate dialog and, when
 * it is confirmed, writing Price into its own Text.
 */
using JSON.GTA.BLL;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JSON.GTA.ControlLibrary
{
    public class EstimateTextBox : TextBox
    {
        public static readonly ICommand OpenEstimate = new RoutedCommand();

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // Bound per instance after base initialization, so each box handles the command routed
            // to it.
            CommandBindings.Add(new CommandBinding(OpenEstimate, OpenEstimate_Executed));


        }

        private void OpenEstimate_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var sp = new SellingPriceEstimate();
            if(sp.ShowDialog() == true)
            {
                this.Text = sp.Price.ToString();
            }
        }
    }
}
