using EnumAlias;

namespace FenveLia.ProcessorControl.Launcher.Models
{
    /// <summary>
    /// State of one unit; the alias is what the list shows.
    /// </summary>
    public enum UnitState
    {
        [Alias("Disconnected")] DisConnect,
        [Alias("Searching")] Searching,
        [Alias("Active")] Active,
        [Alias("Config Not Found")] ConfigNotFound,
        [Alias("No Response")] NoResponse,
        [Alias("GUI Open")] GuiOpen,
    }
}
