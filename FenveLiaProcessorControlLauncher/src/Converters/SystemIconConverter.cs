/*
 * Turns a MessageBoxImage value into a WPF bitmap of the matching Windows system icon.
 */
using ConverterBase;
using System;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace FenveLia.ProcessorControl.Launcher.Converters
{
    [ValueConversion(typeof(System.Windows.MessageBoxImage), typeof(BitmapSource))]
    public class SystemIconConverter : ConverterBase<SystemIconConverter>
    {
        public override object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value is null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            // The enum value's name, such as Question, is looked up as a public static property of
            // System.Drawing.SystemIcons. A name with no such property, such as None, leaves prop
            // null and ends in the exception below.
            var prop = typeof(SystemIcons).GetProperty(value.ToString()!,  BindingFlags.Static | BindingFlags.Public);
            if (prop?.GetValue(null, null) is not Icon icon)
            {
                throw new ArgumentNullException(nameof(icon));
            }
            
            // The icon handle is wrapped as a BitmapSource at full size, because an empty
            // rectangle and empty size options apply no cropping or scaling.
            return Imaging.CreateBitmapSourceFromHIcon(
                icon.Handle,
                System.Windows.Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());
        }
    }
}
