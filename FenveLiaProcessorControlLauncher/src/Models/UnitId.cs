namespace FenveLia.ProcessorControl.Launcher.Models
{
    /// <summary>
    /// Unit type id as reported by a unit and by config.json; other numbers are kept as they are.
    /// </summary>
    public enum UnitId
    {
        Unknown = -1,
    }
}
