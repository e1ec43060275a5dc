/*
 * Attribute storing alias strings on enum fields, which GetAlias reads back by index.
 */
using System;

namespace EnumAlias
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class AliasAttribute : Attribute, IAliasAttribute
    {
        public AliasAttribute(params string[] names)
        {
            // A null array becomes one empty name, so GetAlias falls back to the member's standard
            // name.
            this.Names = names ?? new string[] { string.Empty };
        }

        public string[] Names { get; } 
    }
}
