/*
 * Reads alias strings from enum members and returns one of them by index, with the standard enum
 * name as fallback; also lists all values of an enum type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EnumAlias
{
    public static class EnumAliasHelper
    {
        public static string GetAlias(this Enum value, int index = 0)
        {
            var type = value.GetType();
            // Name is null when the value matches no single defined member, such as combined
            // flags; aliases are then read from the enum type itself.
            var name = Enum.GetName(type, value);
            var attributes = (name == null
                                ? type.GetCustomAttributes(typeof(IAliasAttribute), false)
                                : type.GetField(name).GetCustomAttributes(typeof(IAliasAttribute), false)) as
                             IAliasAttribute[];
            var firstAttribute = attributes?.FirstOrDefault();
            // A null attribute makes this comparison false, as does an out-of-range index, e.g.
            // two names with index 2.
            if (firstAttribute?.Names.Length > index)
            {
                var alias = attributes[0].Names[index];
                // A blank alias counts as missing.
                return string.IsNullOrWhiteSpace(alias) ? value.ToString("G") : alias;
            }
            return value.ToString("G");
        }

        public static IEnumerable<TSource> GetCollection<TSource>()
        {
            // TSource must be an enum type, or Enum.GetValues throws ArgumentException.
            return Enum.GetValues(typeof(TSource)).Cast<TSource>();
        }
    }
}
