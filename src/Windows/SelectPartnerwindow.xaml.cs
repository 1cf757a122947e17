/*
 * Lets the user search for a partner and pick one for the given inner space, using the token for
 * server calls. ReloadPartners asks the server, through the main window's API, for partners that
 * match the trimmed search text, and rebuilds the list with one PartnerControl per result. It runs
 * at construction, on the search button and on Enter. Each PartnerControl receives this window so
 * that a double-click can close it.
 */
using System.Windows;
using System.Windows.Input;
using Renmeno.InvoiceScanner.Windows.Controls;

namespace Renmeno.InvoiceScanner.Windows
{
    public partial class SelectPartnerwindow : Window
    {
        public int InnerSpaceId { get; set; }
        public MainWindow Window { get; set; }
        public AutentificateResponse.TokenData Token;

        public SelectPartnerwindow(MainWindow window, int selectedInnerSpaceId, AutentificateResponse.TokenData token)
        {
            this.InnerSpaceId = selectedInnerSpaceId;
            this.Window = window;
            this.Token = token;

            this.InitializeComponent();
            // InitializeComponent must run first, because ReloadPartners reads TboSearchedText and
            // fills LbPartners, both of which it creates.
            this.ReloadPartners();
        }

        public void ReloadPartners()
        {
            // Clearing first makes each reload replace the results instead of appending to them;
            // the server call runs on the calling UI thread.
            LbPartners.Items.Clear();
            foreach (var partner in Window.GetServerApi(false).GetPartners(this.InnerSpaceId, this.TboSearchedText.Text.Trim(), this.Token))
            {
                LbPartners.Items.Add(new PartnerControl(partner, this.Window, this, this.Token));
            }
        }

        private void BtnSearch_OnClick(object sender, RoutedEventArgs e)
        {
            ReloadPartners();
        }

        private void TboSearchedText_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ReloadPartners();
            }
        }

        private void BtnInsertPartner_OnClick(object sender, RoutedEventArgs e)
        {
            // Owner together with CenterOwner places the new form over this window, and Topmost
            // keeps it above other windows; Show returns at once, so this list is not reloaded
            // here.
            var insertOrDupdatePartnerWindow = new InsertOrDupdatePartnerWindow(null, this, this.Token)
            {
                Topmost = true,
                Owner = this,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            insertOrDupdatePartnerWindow.Show();
        }
    }
}
