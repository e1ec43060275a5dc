/*
 * Code-behind for the About view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace FenveLia.ProcessorControl.Launcher.Views
{
    public partial class About : UserControl
    {
        public About()
        {
            InitializeComponent();
        }
    }
}
