using Prism.Mvvm;
using Prism.Services.Dialogs;
using Reactive.Bindings;
using System;
using System.Reflection;
using System.Reactive;

namespace FenveLia.ProcessorControl.Launcher.ViewModels
{
    public class AboutViewModel : BindableBase, IDialogAware
    {
        public string Title { get; }
        public string Version { get; }
        public string Copyright { get; }

        public ReactiveCommand CloseCommand { get; } = new ReactiveCommand();

        public bool CanCloseDialog() => true;

        public void OnDialogClosed()
        {
            
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            
        }

        public event Action<IDialogResult>? RequestClose;

        public AboutViewModel()
        {
            CloseCommand.WithSubscribe(() => Close());

            var asm = Assembly.GetExecutingAssembly();
            Title = ((AssemblyTitleAttribute)Attribute.GetCustomAttribute(asm, typeof(AssemblyTitleAttribute)))
                .Title ?? "";
            Version = "Version: " +
                      ((AssemblyFileVersionAttribute)Attribute.GetCustomAttribute(
                          asm, typeof(AssemblyFileVersionAttribute))).Version;
            Copyright = ((AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(asm,
                typeof(AssemblyCopyrightAttribute))).Copyright ?? "";
        }

        private void Close()
        {
            // Prism closes the dialog when this event is raised. The caller receives only the OK
            // result, with no parameters.
            RequestClose?.Invoke(new DialogResult(ButtonResult.OK));
        }
    }
}
