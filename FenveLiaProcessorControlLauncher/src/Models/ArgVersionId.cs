namespace FenveLia.ProcessorControl.Launcher.Models
{
    /// <summary>
    /// Which command line a control program takes.
    /// </summary>
    public enum ArgVersionId
    {
        Legacy,
        Ver1,
    }
}
