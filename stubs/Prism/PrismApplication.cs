// Stand-in for Prism's PrismApplication (Prism is not served here): creates the container,
// registers the dialog service, then builds and shows the shell.
using System.Windows;
using System.Windows.Markup;
using Prism.Ioc;
using Prism.Services.Dialogs;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.DryIoc")]

namespace Prism.DryIoc
{
    public abstract class PrismApplication : Application
    {
        public IContainerProvider Container { get; private set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            var container = new Prism.Ioc.Container();
            container.RegisterInstance(typeof(IContainerExtension), container);
            container.Register(typeof(IDialogService), typeof(DialogService));
            Container = container;

            RegisterTypes(container);
            var shell = CreateShell();
            if (shell != null) InitializeShell(shell);
        }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract Window CreateShell();

        protected virtual void InitializeShell(Window shell) => MainWindow = shell;
    }
}
