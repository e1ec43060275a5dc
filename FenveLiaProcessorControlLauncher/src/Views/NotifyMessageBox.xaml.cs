/*
 * Code-behind for the message box view; it only loads its XAML markup.
 */
using System.Windows.Controls;

namespace FenveLia.ProcessorControl.Launcher.Views
{
    public partial class NotifyMessageBox : UserControl
    {
        public NotifyMessageBox()
        {
            InitializeComponent();
        }
    }
}
