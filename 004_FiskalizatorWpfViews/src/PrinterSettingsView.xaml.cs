using System.Windows;

namespace FiskalizatorWpf.Views
{
    /// <summary>
    /// Interaction logic for PrinterSettingsView.xaml
    /// </summary>
    public partial class PrinterSettingsView : Window
    {
        public PrinterSettingsView()
        {
            // Loads the XAML tree; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
