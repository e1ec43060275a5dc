/*
 * Turns an enum value into display text for WPF bindings by reading alias names from an
 * IAliasAttribute on the matching enum field, or on the enum type when the value has no single
 * member name. The binding parameter picks the mode: a bare enum selects the first alias and
 * doubles as the fallback value, while an EnumAliasesIndex selects the alias at its Index and
 * supplies its Value as fallback. When no usable alias exists, the enum's "G" format text is
 * returned.
 */
using ConverterBase;
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using EnumAlias;

namespace EnumAliasToStringConverter
{
    [ValueConversion(typeof(System.Enum), typeof(string))]
    public class EnumAliasToStringConverter : ConverterBase<EnumAliasToStringConverter>
    {
        #region IValueConverter Members
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-enum value becomes null through the as cast, so the parameter's fallback enum
            // is shown instead; any other kind of parameter yields UnsetValue.
            if (parameter is EnumAliasesIndex val)
                return Convert(value as System.Enum, val);
            if (parameter is System.Enum defVal)
                return Convert(value as System.Enum, defVal);
            return DependencyProperty.UnsetValue;
        }

        static object Convert(System.Enum value, System.Enum parameter)
        {
            if (value == null)
            {
                if (parameter == null)
                    return DependencyProperty.UnsetValue;
                value = parameter;
            }

            Type enumType = value.GetType();
            string sName = System.Enum.GetName(enumType, value);

            IAliasAttribute[] alias;
            // GetName returns null for a value matching no single member, such as a combined flags
            // value, so aliases are then read from the enum type itself.
            if (sName == null)
                alias = enumType.GetCustomAttributes(typeof(IAliasAttribute), false) as IAliasAttribute[];
            else
                alias = (enumType.GetField(sName).GetCustomAttributes(typeof(IAliasAttribute), false) as IAliasAttribute[]);

            // Only the first attribute found and its first name count; a blank name falls back to
            // the "G" text.
            if (alias != null && alias.Length > 0 && alias[0].Names.Length > 0)
            {
                string result = alias[0].Names[0];
                if (string.IsNullOrWhiteSpace(result))
                    return value.ToString("G");
                return result;
            }

            return value.ToString("G");
        }

        static object Convert(System.Enum value, EnumAliasesIndex parameter)
        {
            if (value == null)
            {
                if (parameter.Value == null)
                    return DependencyProperty.UnsetValue;
                value = parameter.Value;
            }

            Type enumType = value.GetType();
            string sName = System.Enum.GetName(enumType, value);

            IAliasAttribute[] alias;
            if (sName == null)
                alias = enumType.GetCustomAttributes(typeof(IAliasAttribute), false) as IAliasAttribute[];
            else
                alias = (enumType.GetField(sName).GetCustomAttributes(typeof(IAliasAttribute), false) as IAliasAttribute[]);

            // For example, Index 1 with Names {"A"} fails 1 > 1 and returns the "G" text.
            if (alias != null && alias.Length > 0 && alias[0].Names.Length > parameter.Index)
            {
                string result = alias[0].Names[parameter.Index];
                if (string.IsNullOrWhiteSpace(result))
                    return value.ToString("G");
                return result;
            }

            return value.ToString("G");
        }
        #endregion
    }
}
