/*
 * Contract for attributes supplying alias names, which GetAlias looks up.
 */
namespace EnumAlias
{
    public interface IAliasAttribute
    {
        string[] Names { get; }
    }
}
