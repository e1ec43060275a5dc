/*
 * Backs a general notification dialog. Its title, message text, icon and button label are all
 * supplied through dialog parameters when it opens. OnDialogOpened copies the "title", "content",
 * "icon" and "button" parameters into properties. The button label is derived reactively from the
 * stored button result, and the close command raises RequestClose so that Prism closes the dialog.
 */
using Prism.Mvvm;
using Prism.Services.Dialogs;
using Reactive.Bindings;
using System;
using System.Reactive.Linq;
using System.Windows;

namespace FenveLia.ProcessorControl.Launcher.ViewModels
{
    public class NotifyMessageBoxViewModel : BindableBase, IDialogAware
    {
        public string? Title { get; private set; }
        /// <summary>
        /// These initial values are used when a parameter is absent: empty content, the Exclamation
        /// icon and the OK button.
        /// </summary>
        public IReactiveProperty<string> Content { get; } = new ReactivePropertySlim<string>("");
        public IReactiveProperty<MessageBoxImage> Icon { get; } = new ReactivePropertySlim<MessageBoxImage>(MessageBoxImage.Exclamation);
        private IReactiveProperty<ButtonResult> Result { get; } = new ReactivePropertySlim<ButtonResult>(ButtonResult.OK);

        public event Action<IDialogResult>? RequestClose;
        public ReactiveCommand CloseCommand { get; } = new ReactiveCommand();
        public IReadOnlyReactiveProperty<string> ButtonName { get; }

        public NotifyMessageBoxViewModel()
        {
            CloseCommand.Subscribe(Close);

            // ButtonName follows Result by its enum name, so a "button" parameter of
            // ButtonResult.OK gives the label "OK" and ButtonResult.Cancel gives "Cancel".
            ButtonName = Result.Select(val => val.ToString()).ToReadOnlyReactivePropertySlim()!;
        }

        private void Close()
        {
            // The dialog result carries no button result and no parameters back to the caller.
            RequestClose?.Invoke(new DialogResult());
        }
        
        public bool CanCloseDialog() => true;

        public void OnDialogClosed()
        {
            
        }

        public void OnDialogOpened(IDialogParameters parameters)
        {
            // Each key is optional, and a missing key leaves the earlier or default value in
            // place.
            if (parameters.TryGetValue("title", out string? title))
            {
                Title = title;
            }
            if (parameters.TryGetValue("content", out string content))
            {
                Content.Value = content;
            }
            if (parameters.TryGetValue("icon", out MessageBoxImage icon))
            {
                Icon.Value = icon;
            }
            if (parameters.TryGetValue("button", out ButtonResult button))
            {
                Result.Value = button;
            }
        }
    }
}
