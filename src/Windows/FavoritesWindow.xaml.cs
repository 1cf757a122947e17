/*
 * Shows the stored favorite partner records as a list of item controls, each built from a record
 * and this window. UseRecord copies the chosen record into the partner form that opened the
 * window, then closes. DeleteRecord removes the record from the records loaded at construction,
 * saves them and rebuilds the list.
 */
using System.Windows;
using Renmeno.InvoiceScanner.Data;
using Renmeno.InvoiceScanner.Windows.Controls;

namespace Renmeno.InvoiceScanner.Windows
{
    public partial class FavoritesWindow : Window
    {
        private readonly InsertOrDupdatePartnerWindow _parentWindow;
        private readonly FavoriteRecords _favoriteRecords = FavoriteRecords.GetInstance();

        public FavoritesWindow(InsertOrDupdatePartnerWindow parentWindow)
        {
            this._parentWindow = parentWindow;
            this.InitializeComponent();
            this.ReloadRecords();
        }

        private void ReloadRecords()
        {
            // Clearing first stops a rebuild after a delete from listing the remaining records
            // twice.
            this.LbFavorites.Items.Clear();
            foreach (var record in this._favoriteRecords.Records)
            {
                this.LbFavorites.Items.Add(new FavouriteItemControl(record, this));
            }
        }

        public void UseRecord(FavoriteRecord record)
        {
            this._parentWindow.FillFields(record);
            this.Close();
        }

        public void DeleteRecord(FavoriteRecord record)
        {
            this._favoriteRecords.Records.Remove(record);
            this._favoriteRecords.SaveInstance();
            this.ReloadRecords();
        }
    }
}
