/*
 * Value converters map a NotificationKind to a glyph string and to a brush for the dialog's icon,
 * and the file also declares the kind enum itself. Both converters return their Error output for
 * Error and for any value that is not a NotificationKind. Both are one-way, since ConvertBack
 * returns Binding.DoNothing.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace SOLLATRA.LibCore.Messages
{
    public class KindToGlyphConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
           value is NotificationKind k ? k switch
           {
               NotificationKind.Success => "\uE951",
               NotificationKind.Warning => "\uE7BA",
               NotificationKind.Info => "\uE946",
               _ => "\uEA39"
           } : "\uEA39";
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
    }

    public class KindToBrushConverter : IValueConverter
    {
        /// <summary>
        /// Settable so each brush can be replaced where the converter is declared; the defaults are
        /// created once per converter instance.
        /// </summary>
        public Brush Error { get; set; } = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#D32F2F"));
        public Brush Warn { get; set; } = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#F57C00"));
        public Brush Ok { get; set; } = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#388E3C"));
        public Brush Info { get; set; } = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#1976D2"));

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is NotificationKind k ? k switch
            {
                NotificationKind.Success => Ok,
                NotificationKind.Warning => Warn,
                NotificationKind.Info => Info,
                _ => Error
            } : Error;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
    }

    /// <summary>
    /// Error is the first member and so the default value; a view model whose Kind is never set
    /// renders with the error glyph and brush.
    /// </summary>
    public enum NotificationKind
    {
        Error,
        Warning,
        Info,
        Success
    }
}
