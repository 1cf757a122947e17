/*
 * Drives the scanning workflow. Login authenticates against a fresh server API object, loads
 * companies and receipt groups, and only then enables the work grid. Choosing a company loads its
 * inner spaces. A separate window is opened to pick a partner, and PartnerSelected receives the
 * choice. Choosing a PDF stores it as base64 with an estimated page count. Project and order
 * searches store their ids in fields. The send buttons pass all of this, together with the login
 * token, to the server API and show each returned message in a message box.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace Renmeno.InvoiceScanner.Windows
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Shared server API instance, reused by every handler; GetServerApi creates it when
        /// missing or on reload and refreshes its CompanyId on every call.
        /// </summary>
        private ServerApiGaltetra _serverApi;
        /// <summary>
        /// Token from the last successful login, passed to each server call; handlers behind
        /// GridWork can only run after login has set it.
        /// </summary>
        private AutentificateResponse.TokenData _token;
        private PartnerResponse _partner;
        /// <summary>
        /// Kept index-aligned with the items of CboBankAccount, so a combo index maps straight back
        /// into this list.
        /// </summary>
        private List<PartnerResponse.BankAccountSimple> _bankAccounts = new List<PartnerResponse.BankAccountSimple>();
        private string _pdfBase64Encoded;
        /// <summary>
        /// Both are set together by BtnSelectPdf_OnClick and sent unchanged with invoices and
        /// receipts.
        /// </summary>
        private int _pagesCount;
        private int _projectId;
        /// <summary>
        /// Filled by the project and order searches through out parameters; an order search
        /// overwrites _projectId as well.
        /// </summary>
        private int _orderId;

        public MainWindow()
        {
            this.InitializeComponent();
            // All five date pickers start at today.
            this.DpiCreatedDate.SelectedDate = this.DpiTaxSupplyDate.SelectedDate = this.DpiDueDate.SelectedDate = this.DpiArrivalDate.SelectedDate = this.DpiReceiptCreatedDate.SelectedDate = DateTime.Today;
            // Runs before any company is listed, so the initial CompanyId is 0.
            this.GetServerApi(false);
        }

        /// <summary>
        /// Falls back to today when no date is picked; used by both searches and by invoice
        /// sending.
        /// </summary>
        private DateTime TaxSupplyDate => this.DpiTaxSupplyDate.SelectedDate ?? DateTime.Today;

        public ServerApiGaltetra GetServerApi(bool reload)
        {
            // reload=true discards the old instance, so each login starts from a new object.
            if (this._serverApi == null || reload)
            {
                this._serverApi = new ServerApiGaltetra();
            }
            this._serverApi.CompanyId = (this.CboCompany.SelectedItem as CompanyInfo)?.Id ?? 0;
            return this._serverApi;
        }

        private void BtnLogin_OnClick(object sender, RoutedEventArgs e)
        {
            string errorMessage;
            AutentificateResponse.TokenData token;
            // On failure the error replaces the user label and no state changes; the token and
            // grid stay as they were.
            if (!this.GetServerApi(true).Autentificate(this.TboUserName.Text.Trim(), this.PboPassword.Password, out errorMessage, out token))
            {
                this.LblUser.Content = errorMessage;
                return;
            }

            this._token = token;
            this.LblUser.Content = token.Name;
            this.CboCompany.ItemsSource = this.GetServerApi(false).GetCompanies(token);
            this.CboReceiptGroup.ItemsSource = this.GetServerApi(false).GetReceiptGroupsAvailable(token);
            // GridWork becomes enabled only here, after a successful login.
            this.GridWork.IsEnabled = true;
        }

        private void CboCompany_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var company = this.CboCompany.SelectedItem as CompanyInfo;
            if (company != null)
            {
                // A cleared selection leaves the previous inner space list in place.
                this.CboInnerSpace.ItemsSource = this.GetServerApi(false).GetInnerSpaces(company.Id, this._token);
            }
        }

        private void CboInnerSpace_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Enabled only when the selected inner space has the flag set to true; no selection
            // disables it. Invoice sending later reads IsEnabled to decide whether to send an
            // arrival date at all.
            this.DpiArrivalDate.IsEnabled = (this.CboInnerSpace.SelectedItem as InnerSpaceItem)?.IncomingInvoiceUseArrivalDate == true;
        }

        /// <summary>
        /// 0 when no inner space is selected.
        /// </summary>
        private int InvoiceInnerSpaceId => (this.CboInnerSpace.SelectedItem as InnerSpaceItem)?.Id ?? 0;

        private void BtnSelectPartner_OnClick(object sender, RoutedEventArgs e)
        {
            var innerSpaceId = this.InvoiceInnerSpaceId;
            // On the receipt tab the inner space comes from the server by receipt group guid; with
            // no group selected it is 0.
            if (this.TabDocument.SelectedItem == this.TabReceipt)
            {
                var receiptGroupGuid = this.CboReceiptGroup.SelectedValue as string;
                innerSpaceId = receiptGroupGuid == null ? 0 : this.GetServerApi(false).GetInnerSpaceByReceiptGroupGuid(receiptGroupGuid, this._token);
            }
            // Opened modeless, owned by this window, with this window, the chosen inner space and
            // the token as arguments.
            new SelectPartnerwindow(this, innerSpaceId, this._token) { Owner = this }.Show();
        }

        public void PartnerSelected(PartnerResponse partner)
        {
            this._partner = partner;
            this._bankAccounts = partner.BankAccounts;
            this.LblPartner.Content = partner.Name;
            // Labels are built from _bankAccounts in the same order, which keeps combo indexes
            // valid for SelectedBankAccount. The first account is preselected; an empty list
            // leaves no selection (-1).
            this.CboBankAccount.ItemsSource = this._bankAccounts.Select(a => a.BankNumber + " / " + a.BankCode).ToList();
            this.CboBankAccount.SelectedIndex = this._bankAccounts.Count > 0 ? 0 : -1;
        }

        /// <summary>
        /// With no selection, an empty new BankAccountSimple is returned, so its default number and
        /// code are sent.
        /// </summary>
        private PartnerResponse.BankAccountSimple SelectedBankAccount => this.CboBankAccount.SelectedIndex < 0 ? new PartnerResponse.BankAccountSimple() : this._bankAccounts[this.CboBankAccount.SelectedIndex];

        private void BtnSelectPdf_OnClick(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog { Filter = "PDF (*.pdf)|*.pdf" };
            if (dialog.ShowDialog(this) != true)
            {
                return;
            }

            var bytes = File.ReadAllBytes(dialog.FileName);
            this._pdfBase64Encoded = Convert.ToBase64String(bytes);
            // Counts "/Type /Page" markers not followed by "s" in the raw bytes, which skips
            // "/Type /Pages" tree nodes; one /Pages node plus three /Page objects gives 3.
            this._pagesCount = Regex.Matches(Encoding.ASCII.GetString(bytes), @"/Type\s*/Page(?!s)").Count;
            this.LblPdfFile.Content = Path.GetFileName(dialog.FileName) + " (stran: " + this._pagesCount + ")";
        }

        /// <summary>
        /// Shared guard for both send buttons; shows a message and returns false unless a partner
        /// and a PDF are both set.
        /// </summary>
        private bool PartnerAndPdfChosen()
        {
            if (this._partner == null || this._pdfBase64Encoded == null)
            {
                MessageBox.Show("Vyberte dodavatele a PDF dokument.");
                return false;
            }
            return true;
        }

        private void BtnSearchProject_OnClick(object sender, RoutedEventArgs e)
        {
            string projectInfo;
            this.GetServerApi(false).SearchProject(this.TaxSupplyDate, this.TboProjectNumber.Text.Trim(), this._token, out this._projectId, out projectInfo);
            this.LblProject.Content = projectInfo;
        }

        private void BtnSearchOrder_OnClick(object sender, RoutedEventArgs e)
        {
            string orderInfo, projectInfo;
            // The order's project replaces any earlier project search result, both the id and the
            // label.
            this.GetServerApi(false).SearchOrder(this.TaxSupplyDate, this.TboOrderNumber.Text.Trim(), this._token, out this._orderId, out orderInfo, out this._projectId, out projectInfo);
            this.LblOrder.Content = orderInfo;
            this.LblProject.Content = projectInfo;
            // Preview is allowed only for a nonzero order id.
            this.BtnOrderPreview.IsEnabled = this._orderId != 0;
        }

        private void BtnOrderPreview_OnClick(object sender, RoutedEventArgs e)
        {
            // The preview URL is the handler base URL with "OrderPreview?orderId=" and the id
            // appended.
            new OrderPreviewWindow(this.GetServerApi(false).HandlerApiUrl + "OrderPreview?orderId=" + this._orderId) { Owner = this }.Show();
        }

        private void BtnSendInvoice_OnClick(object sender, RoutedEventArgs e)
        {
            decimal invoiceTotal;
            int invoiceTypeId;
            if (!this.PartnerAndPdfChosen())
            {
                return;
            }
            // decimal.TryParse and int.TryParse use the current culture; if either fails, nothing
            // is sent.
            if (!decimal.TryParse(this.TboInvoiceTotal.Text, out invoiceTotal) || !int.TryParse(this.TboInvoiceTypeId.Text, out invoiceTypeId))
            {
                MessageBox.Show("Vyplňte částku celkem a typ faktury číslem.");
                return;
            }

            var serverApi = this.GetServerApi(false);
            // Only a result of true triggers the prompt; false or null proceeds. Any answer other
            // than Yes cancels sending.
            if (serverApi.InvoiceDuplicityExists(this.TboEvidenceNumber.Text, this._partner.Id, this.InvoiceInnerSpaceId, this._token) == true
                && MessageBox.Show("Faktura s tímto číslem od tohoto dodavatele už existuje. Odeslat přesto?", "Duplicita", MessageBoxButton.YesNo) != MessageBoxResult.Yes)
            {
                return;
            }

            var bankAccount = this.SelectedBankAccount;
            // Unpicked created and due dates become today. The arrival date is sent only while its
            // picker is enabled, otherwise null. The callback shows the server message whether or
            // not the call succeeded.
            serverApi.InsertInvoice(this._pdfBase64Encoded, invoiceTypeId, this._pagesCount, invoiceTotal, this._partner.Id, this.TboEvidenceNumber.Text, this.TboVariableSymbol.Text, this.TboSpecificSymbol.Text, this.TboConstantSymbol.Text,
                this.DpiCreatedDate.SelectedDate ?? DateTime.Today, this.TaxSupplyDate, this.DpiDueDate.SelectedDate ?? DateTime.Today, this.TboInvoiceText.Text, this.TboInvoiceValues.Text, this._projectId, this._orderId,
                this.ChbInvoiceHasProblem.IsChecked == true, this.TboProblemDescription.Text, (success, message) => MessageBox.Show(message), this.TboCurrency.Text.Trim(), bankAccount.BankNumber, bankAccount.BankCode,
                this.InvoiceInnerSpaceId, this.DpiArrivalDate.IsEnabled ? this.DpiArrivalDate.SelectedDate : null, this._token);
        }

        private void BtnSendReceipt_OnClick(object sender, RoutedEventArgs e)
        {
            decimal priceTotal, priceTotalInclVat;
            if (!this.PartnerAndPdfChosen())
            {
                return;
            }
            if (!decimal.TryParse(this.TboReceiptPriceTotal.Text, out priceTotal) || !decimal.TryParse(this.TboReceiptPriceTotalInclVat.Text, out priceTotalInclVat))
            {
                MessageBox.Show("Vyplňte ceny číslem.");
                return;
            }

            var bankAccount = this.SelectedBankAccount;
            // The receipt group guid may be null when no group is selected, and the bank account
            // falls back as in SelectedBankAccount.
            this.GetServerApi(false).InsertReceipt(this._pdfBase64Encoded, this._pagesCount, this.DpiReceiptCreatedDate.SelectedDate ?? DateTime.Today, this.TboReceiptNumber.Text, this.TboReceiptText.Text,
                this.CboReceiptGroup.SelectedValue as string, this.ChbReceiptHasProblem.IsChecked == true, this.TboReceiptProblemNote.Text, this.TboReceiptPriceSummary.Text, priceTotal, priceTotalInclVat,
                this._partner.Id, bankAccount.BankNumber, bankAccount.BankCode, (success, message) => MessageBox.Show(message), this._token);
        }
    }
}
