/*
 * A form that creates a new partner or edits an existing one, and keeps its state in a single
 * FavoriteRecord shape. An existing partner, an ARES lookup and a chosen favorite all reach the
 * text boxes through FillFields. Saving reads the trimmed boxes back with GetFields and copies
 * them into a PartnerResponse. The partner is then inserted or updated with the token the window
 * was given. After a successful save, the parent window reloads its partner list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Renmeno.InvoiceScanner.Data;

namespace Renmeno.InvoiceScanner.Windows
{
    public partial class InsertOrDupdatePartnerWindow : Window
    {
        /// <summary>
        /// Null puts the window in insert mode; otherwise BtnSave_OnClick writes the fields onto
        /// this same object and sends an update.
        /// </summary>
        private readonly PartnerResponse _partner;
        private readonly SelectPartnerwindow _parentWindow;
        private readonly AutentificateResponse.TokenData _token;

        public InsertOrDupdatePartnerWindow(PartnerResponse partner, SelectPartnerwindow parentWindow, AutentificateResponse.TokenData token)
        {
            this._partner = partner;
            this._parentWindow = parentWindow;
            this._token = token;
            this.InitializeComponent();

            if (partner != null)
            {
                this.Title = "Úprava partnera";
                // The partner is mapped into a FavoriteRecord so that FillFields serves editing,
                // ARES results and favorites alike.
                this.FillFields(new FavoriteRecord { Firma = partner.Name, Ic = partner.Ic, Dic = partner.Dic, Ulice = partner.Street, Mesto = partner.City, Psc = partner.Zip, CistoUctu = partner.BankNumber, KodBanky = partner.BankCode });
            }
        }

        /// <summary>
        /// Overwrites all eight boxes from the record. FavoritesWindow calls this to apply a chosen
        /// favorite before it closes.
        /// </summary>
        public void FillFields(FavoriteRecord record)
        {
            this.TboCompany.Text = record.Firma;
            this.TboIc.Text = record.Ic;
            this.TboDic.Text = record.Dic;
            this.TboStreet.Text = record.Ulice;
            this.TboCity.Text = record.Mesto;
            this.TboZip.Text = record.Psc;
            this.TboBankNumber.Text = record.CistoUctu;
            this.TboBankCode.Text = record.KodBanky;
        }

        private void BtnAres_OnClick(object sender, RoutedEventArgs e)
        {
            // Per its tests, IsIcValid accepts eight digits with surrounding spaces and rejects
            // "1234567" or "1234567a". A rejected IČ stops here before any server call.
            if (!ServerApiGaltetra.IsIcValid(this.TboIc.Text))
            {
                MessageBox.Show("IČ musí mít 8 číslic.");
                return;
            }

            // The result comes back through AresLoaded, which treats a null model as company not
            // found.
            this._parentWindow.Window.GetServerApi(false).GetCompanyInfoFromAres(this.TboIc.Text, this.AresLoaded, this._token);
        }

        private void AresLoaded(PartnerPrefillModel model)
        {
            if (model == null)
            {
                MessageBox.Show("Firma nebyla v ARES nalezena.");
                return;
            }

            var company = model.AresCompanyModel;
            // The company model supplies no bank values here, so the bank boxes keep what is
            // typed. They are replaced below only when reliability data lists an account.
            this.FillFields(new FavoriteRecord { Firma = company.Firma, Ic = company.Ic, Dic = company.Dic, Ulice = company.Ulice, Mesto = company.Mesto, Psc = company.Psc, CistoUctu = this.TboBankNumber.Text, KodBanky = this.TboBankCode.Text });

            var reliability = model.CompanyVatPayerReliability;
            // Without reliability data there is no warning and the bank boxes stay as they are.
            if (reliability == null)
            {
                return;
            }
            if (reliability.IsUnreliablePayer)
            {
                // A null publish date makes ?. yield null, and concatenating null adds nothing, so
                // the message then ends with empty parentheses.
                MessageBox.Show("Pozor, firma je nespolehlivý plátce DPH (zveřejněno " + reliability.UnreliablePayerPublishDate?.ToShortDateString() + ").");
            }
            // Only the first listed account is used; an empty list leaves the bank boxes
            // untouched.
            var account = reliability.CompanyAccounts.FirstOrDefault();
            if (account != null)
            {
                this.TboBankNumber.Text = account.AccountNumber;
                this.TboBankCode.Text = account.BankCode;
            }
        }

        /// <summary>
        /// Every value is trimmed, so partners and favorites are stored without leading or trailing
        /// spaces.
        /// </summary>
        private FavoriteRecord GetFields()
        {
            return new FavoriteRecord { Firma = this.TboCompany.Text.Trim(), Ic = this.TboIc.Text.Trim(), Dic = this.TboDic.Text.Trim(), Ulice = this.TboStreet.Text.Trim(), Mesto = this.TboCity.Text.Trim(), Psc = this.TboZip.Text.Trim(), CistoUctu = this.TboBankNumber.Text.Trim(), KodBanky = this.TboBankCode.Text.Trim() };
        }

        private void BtnSave_OnClick(object sender, RoutedEventArgs e)
        {
            var fields = this.GetFields();
            // In edit mode the fields are written onto the PartnerResponse the window was opened
            // with, not onto a copy.
            var partner = this._partner ?? new PartnerResponse();
            partner.Name = fields.Firma;
            partner.Ic = fields.Ic;
            partner.Dic = fields.Dic;
            partner.Street = fields.Ulice;
            partner.City = fields.Mesto;
            partner.Zip = fields.Psc;
            partner.BankNumber = fields.CistoUctu;
            partner.BankCode = fields.KodBanky;

            var serverApi = this._parentWindow.Window.GetServerApi(false);
            bool saved;
            if (this._partner == null)
            {
                // Only a new partner gets BankAccounts built. An empty account number gives an
                // empty list; otherwise it holds one account from the two bank boxes, e.g.
                // 19-123457 / 0100. An update leaves BankAccounts as they were and sends only
                // BankNumber and BankCode.
                partner.BankAccounts = fields.CistoUctu == "" ? new List<PartnerResponse.BankAccountSimple>() : new List<PartnerResponse.BankAccountSimple> { new PartnerResponse.BankAccountSimple { BankNumber = fields.CistoUctu, BankCode = fields.KodBanky } };
                saved = serverApi.InsertPartner(this._parentWindow.InnerSpaceId, partner, this._token);
            }
            else
            {
                saved = serverApi.UpdatePartner(partner, this._token);
            }

            // When saving fails the window stays open with the entered values. On success the
            // parent list is reloaded before this window closes.
            if (saved)
            {
                this._parentWindow.ReloadPartners();
                this.Close();
            }
        }

        private void BtnSaveFavorite_OnClick(object sender, RoutedEventArgs e)
        {
            // The record is appended without looking for an identical one, so saving the same
            // fields twice stores two favorites.
            var favoriteRecords = FavoriteRecords.GetInstance();
            favoriteRecords.Records.Add(this.GetFields());
            favoriteRecords.SaveInstance();
            MessageBox.Show("Uloženo do oblíbených.");
        }

        private void BtnFavorites_OnClick(object sender, RoutedEventArgs e)
        {
            // Opens modally with this window as owner. A chosen favorite comes back through
            // FillFields before the dialog closes.
            new FavoritesWindow(this) { Owner = this }.ShowDialog();
        }
    }
}
