/*
 * Allows only one running instance by way of a named system semaphore, then lets Prism's DryIoc
 * bootstrapping build and show the main window. OnStartup opens the semaphore before anything
 * else. Only the instance that created it goes on into Prism startup; a later instance reports an
 * error and shuts down. RegisterTypes makes the three dialogs available to Prism's dialog service,
 * CreateShell resolves MainWindow from the container, and OnExit releases the semaphore handle.
 */
using Prism.DryIoc;
using Prism.Ioc;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using FenveLia.ProcessorControl.Launcher.ViewModels;
using FenveLia.ProcessorControl.Launcher.Views;

namespace FenveLia.ProcessorControl.Launcher;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : PrismApplication
{
    private static readonly string SemaphoreName = Assembly.GetExecutingAssembly().GetName().Name ?? "";
    
    private bool _createNew;
    private Semaphore? _semaphore;
    
    #region Static Prepare
    [DllImport("Kernel32.dll")]
    private static extern bool AttachConsole(int processId);
    #endregion
    
    protected override void OnStartup(StartupEventArgs e)
    {
        // The initial and maximum counts are both 1. _createNew comes back true only when this
        // call created the named semaphore, which is how a second copy is detected while the first
        // still holds its handle in _semaphore.
        _semaphore = new Semaphore(1, 1, SemaphoreName, out _createNew);
        
        if (_createNew)
        {
            base.OnStartup(e);
            // -1 asks Windows to attach to the console of the parent process, so that console
            // output can reach the terminal that started the program.
            AttachConsole(-1);
        }
        else
        {
            MessageBox.Show(
                "This program has already started.",
                "Error",
                MessageBoxButton.OK,
                MessageBoxImage.Error);
            // base.OnStartup is skipped on this path, so the duplicate instance creates no
            // container, shell or dialogs.
            Shutdown();
        }
    }

    protected override void InitializeShell(Window shell)
    {
        // The shell resolved in CreateShell is the first window constructed, and WPF makes that
        // window Application.MainWindow, so showing Current.MainWindow shows the shell.
        Current.MainWindow?.Show();
    }

    protected override void RegisterTypes(IContainerRegistry containerRegistry)
    {
        // Prism names each dialog after its view type, so these dialogs are opened as "About",
        // "NotifyMessageBox" and "UnitEditor".
        containerRegistry.RegisterDialog<About, AboutViewModel>();
        containerRegistry.RegisterDialog<NotifyMessageBox, NotifyMessageBoxViewModel>();
        containerRegistry.RegisterDialog<UnitEditor, UnitEditorViewModel>();
    }

    protected override Window CreateShell() => Container.Resolve<MainWindow>();

    protected override void OnExit(ExitEventArgs e)
    {
        _semaphore.Dispose();
        base.OnExit(e);
    }
}
