using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace ConverterBase
{
    /// <summary>
    /// A value converter usable straight from XAML as a markup extension, e.g.
    /// {Binding State, Converter={local:MyConverter}}; every use shares one T.
    /// </summary>
    public abstract class ConverterBase<T> : MarkupExtension, IValueConverter where T : class, new()
    {
        private static T _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _converter ?? (_converter = new T());
        }

        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
