using System.Windows;

namespace FiskalizatorWpf.Views
{
    /// <summary>
    /// Interaction logic for PrintingTestDocumentView.xaml
    /// </summary>
    public partial class PrintingTestDocumentView : Window
    {
        public PrintingTestDocumentView()
        {
            // Attaches the XAML Loaded trigger, which fires only after this call.
            InitializeComponent();
        }
    }
}
