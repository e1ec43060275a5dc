using System;
using System.Collections.Generic;
using FenveLia.ProcessorControl.Launcher.ViewModels;
using Prism.Services.Dialogs;

namespace Tests
{
    /// <summary>
    /// Stands in for the dialog window (WPF does not run here): opens the view model that App
    /// registers under the name, lets the test act as the user, then hands the result back.
    /// </summary>
    internal class DialogHost : IDialogService
    {
        public Action<IDialogAware> User { get; set; } = _ => { };

        public List<string> Names { get; } = new List<string>();

        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            Names.Add(name);
            var viewModel = name == "About" ? (IDialogAware)new AboutViewModel() : new UnitEditorViewModel(this);
            IDialogResult result = new DialogResult();
            viewModel.RequestClose += r => result = r;
            viewModel.OnDialogOpened(parameters);
            User(viewModel);
            viewModel.OnDialogClosed();
            callback(result);
        }
    }
}
