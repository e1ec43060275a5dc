/*
 * Data passed to the unit editor dialog: the existing units used for duplicate checks, the unit
 * being edited, and whether the dialog adds or edits.
 */
using FenveLia.ProcessorControl.Launcher.Models;
using FenveLia.ProcessorControl.Launcher.ViewModels;
using Reactive.Bindings;

namespace FenveLia.ProcessorControl.Launcher.Notifications;

public class UnitConfiguration
{
    public ReactiveCollection<GuiStartupConfiguration> AddressList { get; set; } = null!;
    public GuiStartupConfiguration Current { get; set; } = null!;
    public EditMode Mode { get; set; }
}
