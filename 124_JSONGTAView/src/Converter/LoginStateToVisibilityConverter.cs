/*
 * Maps a LoginState to a Visibility so that an element shows only when login has failed, and it
 * converts in one direction only.
 */
using JSON.GTA.ViewModel;
using System;
using System.Windows;
using System.Windows.Data;

namespace JSON.GTA.View.Converter
{
    [ValueConversion(typeof(LoginState),typeof(Visibility))]
    public class LoginStateToVisibilityConverter : IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(
            object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture)
        {
            // This unboxing cast throws if the bound value is null or is not a LoginState.
            LoginState state = (LoginState)value;
            if (state == LoginState.Failed)
                return Visibility.Visible;
            // Every state other than Failed gives Collapsed, so the element takes no layout space
            // rather than just being hidden.
            return Visibility.Collapsed;
            
        }

        public object ConvertBack(
     object value,
     Type targetType,
     object parameter,
     System.Globalization.CultureInfo culture)
        {
            // The binding must be one-way, because any write-back lands here and throws.
            throw new NotSupportedException();
        }

        #endregion
    }
}
