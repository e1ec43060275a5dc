/*
 * Code-behind for the unit editor view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace FenveLia.ProcessorControl.Launcher.Views
{
    public partial class UnitEditor : UserControl
    {
        public UnitEditor()
        {
            InitializeComponent();
        }
    }
}
