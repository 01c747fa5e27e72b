/*
 * Maps each TranslateEnum value to a fixed Chinese display label for WPF bindings; conversion back
 * always yields null.
 */
using GTA.AliTranslate.Models.Enums;
using JSON.GTA.BLL;
using JSON.GTA.Caching;
using JSON.GTA.Controls;
using JSON.Trackers;
using JSON.GTA.Utilities;
using System;
using System.Globalization;
using System.Linq.Expressions;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace JSON.GTA.Converter
{
    [ValueConversion(typeof(TranslateEnum), typeof(string))]
    public class ConvertEnumByTranslate : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            // The unboxing cast needs a boxed TranslateEnum; any other value type makes it throw.
            switch ((TranslateEnum)value)
            {
                case TranslateEnum.Image:
                    return "图片翻译";
                case TranslateEnum.Text:
                    return "文本翻译";
                case TranslateEnum.DiagnosisTitle:
                    return "标题诊断";
                case TranslateEnum.OptimizationTitle:
                    return "标题优化";
                case TranslateEnum.MattingImage:
                    return "图片白底";
                // Enum members not listed above, including any added later, all get this one
                // label.
                default:
                    return "拉伸";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Returns null instead of throwing, so a two-way binding receives null rather than an
            // exception.
            return null;
        }
    }
}
