/*
 * Lets the user edit the stored API URL and Sign values. The constructor fills the text boxes from
 * the shared record, and Save trims both inputs, writes them back, persists the record and closes
 * the window.
 */
using System.Windows;
using Renmeno.InvoiceScanner.Data;

namespace Renmeno.InvoiceScanner.Windows
{
    public partial class CredentialsWindow : Window
    {
        private readonly ApiDataRecord _apiDataRecord = ApiDataRecord.GetApiDataRecord();

        public CredentialsWindow()
        {
            this.InitializeComponent();
            this.TboApiUrl.Text = this._apiDataRecord.ApiUrl;
            this.TboSign.Text = this._apiDataRecord.Sign;
        }

        private void BtnSave_OnClick(object sender, RoutedEventArgs e)
        {
            this._apiDataRecord.ApiUrl = this.TboApiUrl.Text.Trim();
            this._apiDataRecord.Sign = this.TboSign.Text.Trim();
            this._apiDataRecord.SaveInstance();
            this.Close();
        }
    }
}
