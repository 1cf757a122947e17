/*
 * A window that loads the given preview address into its embedded browser when it is constructed.
 */
using System.Windows;

namespace Renmeno.InvoiceScanner.Windows
{
    public partial class OrderPreviewWindow : Window
    {
        public OrderPreviewWindow(string previewUrl)
        {
            InitializeComponent();
            
            this.BrowserPreview.Navigate(previewUrl);
        }
    }
}
