using System.Collections.Generic;
using FenveLia.ProcessorControl.Launcher.Models;

namespace FenveLia.ProcessorControl.Launcher.Compares
{
    /// <summary>
    /// Oldest version first, so the very high version of an unreadable config.json sorts last.
    /// </summary>
    public class GuiVersionCompare : IComparer<GuiConfiguration>
    {
        public int Compare(GuiConfiguration x, GuiConfiguration y)
        {
            return x.GuiVersion.CompareTo(y.GuiVersion);
        }
    }
}
