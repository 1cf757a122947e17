using System.Windows;
using System.Windows.Input;
using Renmeno.InvoiceScanner.Windows.Controls;

namespace Renmeno.InvoiceScanner.Windows
{
    public partial class SelectPartnerwindow : Window
    {
        public int IsId { get; set; }
        public MainWindow Window { get; set; }
        public AutentificateResponse.TokenData Token;

        public SelectPartnerwindow(MainWindow window, int selectedIsId, AutentificateResponse.TokenData token)
        {
            this.IsId = selectedIsId;
            this.Window = window;
            this.Token = token;

            this.InitializeComponent();
            this.ReloadPartners();
        }

        public void ReloadPartners()
        {
            LbPartners.Items.Clear();
            foreach (var dt in Window.GetServerApi(false).GetPartners(this.IsId, this.TboSearchedText.Text.Trim(), this.Token))
            {
                LbPartners.Items.Add(new PartnerControl(dt, this.Window, this, this.Token));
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
