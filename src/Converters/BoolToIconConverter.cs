using System;
using System.Drawing;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace Audit.Converters
{
    /// <summary>
    /// Turns a location's IsViewed flag into its icon: the visible toggle when viewed, the
    /// invisible one otherwise. Both icons are made once and frozen, so any thread may use them.
    /// </summary>
    public class BoolToIconConverter : IValueConverter
    {
        private static readonly BitmapSource ViewedIcon = ToBitmapSource(Properties.Resources.Toggle_Visible);
        private static readonly BitmapSource NotViewedIcon = ToBitmapSource(Properties.Resources.Toggle_Invisible);

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool viewed && viewed ? ViewedIcon : NotViewedIcon;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private static BitmapSource ToBitmapSource(Bitmap bitmap)
        {
            var source = Imaging.CreateBitmapSourceFromHBitmap(bitmap.GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            source.Freeze();
            return source;
        }
    }
}
