// Stand-in for Prism's dialog service (Prism is not served here): only the members the launcher
// calls, showing a registered view modally in a window of its own.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Prism.Ioc;

namespace Prism.Services.Dialogs
{
    /// <summary>
    /// Prism's ButtonResult also has Abort, Retry, Ignore, Yes and No; this stub keeps only None,
    /// OK and Cancel.
    /// </summary>
    public enum ButtonResult
    {
        None,
        OK,
        Cancel,
    }

    public interface IDialogParameters
    {
        bool TryGetValue<T>(string key, out T value);
    }

    public class DialogParameters : IDialogParameters, IEnumerable<KeyValuePair<string, object>>
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public void Add(string key, object value) => _values.Add(key, value);

        /// <summary>
        /// False when the key is absent or holds another type.
        /// </summary>
        public bool TryGetValue<T>(string key, out T value)
        {
            if (_values.TryGetValue(key, out var found) && found is T typed)
            {
                value = typed;
                return true;
            }

            value = default;
            return false;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _values.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public interface IDialogResult
    {
        ButtonResult Result { get; }
        IDialogParameters Parameters { get; }
    }

    public class DialogResult : IDialogResult
    {
        public DialogResult() : this(ButtonResult.None) { }

        public DialogResult(ButtonResult result) : this(result, new DialogParameters()) { }

        public DialogResult(ButtonResult result, IDialogParameters parameters)
        {
            Result = result;
            Parameters = parameters;
        }

        public ButtonResult Result { get; }
        public IDialogParameters Parameters { get; }
    }

    public interface IDialogAware
    {
        bool CanCloseDialog();
        void OnDialogClosed();
        void OnDialogOpened(IDialogParameters parameters);
        event Action<IDialogResult> RequestClose;
    }

    public interface IDialogService
    {
        void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback);
    }

    public class DialogService : IDialogService
    {
        private readonly IContainerExtension _containerExtension;

        public DialogService(IContainerExtension containerExtension)
        {
            _containerExtension = containerExtension;
        }

        /// <summary>
        /// Shows the view registered under the name modally; once it is closed, OnDialogClosed
        /// runs, then the callback gets the result.
        /// </summary>
        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            var view = (FrameworkElement)_containerExtension.Resolve(typeof(FrameworkElement), name);
            var viewModel = (IDialogAware)_containerExtension.Resolve(typeof(IDialogAware), name);
            view.DataContext = viewModel;
            viewModel.OnDialogOpened(parameters);

            var window = new Window
            {
                Content = view,
                DataContext = viewModel,
                Owner = Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive),
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
            };
            window.SetBinding(Window.TitleProperty, new Binding("Title"));

            IDialogResult result = new DialogResult();
            // In this stub, closing the window by its title-bar button skips CanCloseDialog and
            // leaves the result as None. Prism also asks CanCloseDialog while the window is
            // closing and cancels the close when it returns false.
            Action<IDialogResult> requestClose = r =>
            {
                if (!viewModel.CanCloseDialog()) return;
                result = r;
                window.Close();
            };
            viewModel.RequestClose += requestClose;
            window.ShowDialog();
            viewModel.RequestClose -= requestClose;

            viewModel.OnDialogClosed();
            callback?.Invoke(result);
        }
    }
}
