using System.Windows;
using System.Windows.Controls;

namespace Brasatra.HartDevice.Dtm.Gui.SilTest.SilReport
{
    /// <summary>
    /// Interaction logic for SilReportPreview.xaml: the SIL proof test report and the button that
    /// saves it.
    /// </summary>
    public partial class SilReportPreview : UserControl
    {
        public SilReportPreview()
        {
            InitializeComponent();
            SaveBtn.Click += SaveBtn_Click;
        }

        /// <summary>
        /// Saves the report through the print dialog: choosing the PDF printer of the system
        /// writes it as a PDF file.
        /// </summary>
        private void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            var printDialog = new PrintDialog();
            if (printDialog.ShowDialog() == true)
            {
                printDialog.PrintVisual(Report, (DataContext as SilReportPreviewViewModel)?.Title);
            }
        }
    }
}
