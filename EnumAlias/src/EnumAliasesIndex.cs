/*
 * Holds an enum value with an alias index, the two inputs GetAlias takes.
 */
using System;

namespace EnumAlias
{
    public class EnumAliasesIndex
    {
        public Enum Value { get; set; }
        public int Index { get; set; }
    }

}
