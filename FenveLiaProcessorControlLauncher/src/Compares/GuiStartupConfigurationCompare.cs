/*
 * Orders unit configurations by ListNumber, smallest first; equal numbers compare as 0, so the
 * sort decides their order.
 */
using System.Collections.Generic;
using FenveLia.ProcessorControl.Launcher.Models;

namespace FenveLia.ProcessorControl.Launcher.Compares
{
    public class GuiStartupConfigurationCompare : IComparer<GuiStartupConfiguration>
    {
        public int Compare(GuiStartupConfiguration x, GuiStartupConfiguration y)
        {
            return x.ListNumber.CompareTo(y.ListNumber);
        }
    }
}
