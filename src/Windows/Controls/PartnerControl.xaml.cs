/*
 * A list item control that shows one partner returned by the server as a name line, a contact line
 * and a bank account line. It also links the partner to the main window and to the selection
 * window. Double-clicking reports the partner to MainWindow.PartnerSelected and then closes the
 * selection window. The edit button opens an edit window for this partner and passes it the
 * selection window and the token.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Renmeno.InvoiceScanner.Windows.Controls
{
    public partial class PartnerControl : UserControl
    {
        public PartnerResponse Partner;
        public MainWindow Window;
        private SelectPartnerwindow ParentWindow;
        public AutentificateResponse.TokenData Token { get; set; }

        public PartnerControl(PartnerResponse partner, MainWindow window, SelectPartnerwindow parentWindow, AutentificateResponse.TokenData token)
        {
            this.Partner = partner;
            this.Token = token;
            this.ParentWindow = parentWindow;
            this.Window = window;
            InitializeComponent();

            // The suffix is added only when PayerOfVat equals true; any other value adds nothing.
            this.LblPartnerName.Content = partner.Name + (partner.PayerOfVat == true ? " (Plátce DPH)" : "");

            this.LblPartnerContact.Content = "IČ:" + partner.Ic + ", DIČ: " + partner.Dic + ", " + partner.Street + ", " + partner.Zip + " " + partner.City + ", " + partner.Country;

            var bankAccountsText = "";
            var sep = "";
            // The separator is empty for the first account and "; " afterwards, so two accounts
            // give "123 / 0100; 456". An account without a bank code drops the " / " part, and a
            // partner with no accounts leaves the label empty.
            foreach (var bankAccount in partner.BankAccounts)
            {
                if (!string.IsNullOrWhiteSpace(bankAccount.BankCode))
                {
                    bankAccountsText += sep + bankAccount.BankNumber + " / " + bankAccount.BankCode;
                }
                else
                {
                    bankAccountsText += sep + bankAccount.BankNumber;
                }
                sep = "; ";
            }
            this.LblPartnerBankContact.Content = bankAccountsText;
            this.MouseDoubleClick += PartnerControl_MouseDoubleClick;

        }

        private void PartnerControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.Window.PartnerSelected(this.Partner);
            this.ParentWindow.Close();
        }

        private void BtnEditPartner_OnClick(object sender, RoutedEventArgs e)
        {
            var editWindow = new InsertOrDupdatePartnerWindow(this.Partner, this.ParentWindow, this.Token);
            editWindow.Show();
        }
    }
}
