/*
 * A list item control that shows one favorite record and forwards user actions to the owning
 * favorites window. Double-clicking passes the record to the window's UseRecord, and the delete
 * button passes it to DeleteRecord; the control changes no data itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Renmeno.InvoiceScanner.Data;

namespace Renmeno.InvoiceScanner.Windows.Controls
{
    public partial class FavouriteItemControl : UserControl
    {
        private FavoritesWindow _parentWindow;

        public FavoriteRecord Record;

        public FavouriteItemControl(FavoriteRecord record, FavoritesWindow parentWindow)
        {
            this.InitializeComponent();
            // Concatenation turns null fields into empty text, so the separators remain, e.g.
            // "Firma, , Ulice, Psc".
            this.LblDescription.Content = record.Firma + ", " + record.Mesto + ", " + record.Ulice + ", " + record.Psc;
            this._parentWindow = parentWindow;
            this.Record = record;
            this.MouseDoubleClick += this.FavouriteItemControl_MouseDoubleClick;
        }

        private void FavouriteItemControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this._parentWindow.UseRecord(this.Record);
        }

        private void BtnDeleteRecord_OnClick(object sender, RoutedEventArgs e)
        {
            this._parentWindow.DeleteRecord(this.Record);
        }
    }
}
