using System.Windows;

namespace Renmeno.InvoiceScanner
{
    public partial class App : Application
    {
    }
}
