/*
 * Code-behind of the launcher's main window: it takes its view model through the constructor,
 * keeps it as DataContext, and passes window and list events on to that view model's commands.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using FenveLia.ProcessorControl.Launcher.ViewModels;

namespace FenveLia.ProcessorControl.Launcher.Views
{
    public partial class MainWindow : Window
    {
        public MainWindow(MainWindowViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        /// <summary>
        /// Casts DataContext back on each call, so a DataContext of another type makes every
        /// handler throw.
        /// </summary>
        private MainWindowViewModel ViewModel => (MainWindowViewModel)DataContext;

        /// <summary>
        /// The CancelEventArgs goes to the command so that setting e.Cancel there keeps the window
        /// open.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs e) => ViewModel.ClosingCommand.Execute(e);

        // The row under the pointer is selected by the right button's press, before this runs.
        private void OnRightClick(object sender, MouseButtonEventArgs e) => ViewModel.RightClickCommand.Execute();

        private void OnDoubleClick(object sender, MouseButtonEventArgs e) => ViewModel.DoubleClickCommand.Execute();
    }
}
