using EnumAlias;

namespace FenveLia.ProcessorControl.Launcher.ViewModels
{
    /// <summary>
    /// Mode of the unit editor; the alias is its title.
    /// </summary>
    public enum EditMode
    {
        [Alias("Add Unit")] Add,
        [Alias("Edit Unit")] Edit,
    }
}
