/*
 * Checks that the three saved-data classes read back what they saved, give defaults when nothing
 * is stored and give empty instances for unreadable files. Each test gets a fresh temporary folder
 * that XDG_DATA_HOME points to, and the folder is deleted afterwards. The opening assertion of
 * each test relies on that folder starting empty.
 */
using System;
using System.IO;
using Renmeno.InvoiceScanner.Data;
using Xunit;

namespace Renmeno.InvoiceScanner.Tests
{
    public class SavedDataTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own GUID-named
        /// folder.
        /// </summary>
        private readonly string _dataHome = Path.Combine(Path.GetTempPath(), "InvoiceScannerTests-" + Guid.NewGuid().ToString("N"));

        public SavedDataTests()
        {
            Directory.CreateDirectory(this._dataHome);
            // This must be set before any data class is read. On Unix, .NET derives
            // LocalApplicationData from this variable, and the paths in
            // UnreadableFilesGiveEmptyInstances build on that folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", this._dataHome);
        }

        public void Dispose()
        {
            // The recursive delete also removes every file a test saved.
            Directory.Delete(this._dataHome, true);
        }

        [Fact]
        public void ApiDataRecordKeepsServerAddressAndSignKey()
        {
            // Null before any save shows that a missing file yields a default instance.
            Assert.Null(ApiDataRecord.GetApiDataRecord().ApiUrl);

            new ApiDataRecord { ApiUrl = "http://localhost:5080", Sign = "klic" }.SaveInstance();

            var read = ApiDataRecord.GetApiDataRecord();
            Assert.Equal("http://localhost:5080", read.ApiUrl);
            Assert.Equal("klic", read.Sign);
        }

        [Fact]
        public void CertSettingsKeepTheirOptionAndDefaultToNoCert()
        {
            // With no saved settings, NoCert is the default.
            Assert.Equal(CertOption.NoCert, CertSettings.GetInstance().CertOption);

            new CertSettings { CertOption = CertOption.FileCert, SelectedCertPath = "cert.pfx" }.SaveInstance();

            var read = CertSettings.GetInstance();
            Assert.Equal(CertOption.FileCert, read.CertOption);
            Assert.Equal("cert.pfx", read.SelectedCertPath);
        }

        [Fact]
        public void FavoriteRecordsKeepTheirRecords()
        {
            Assert.Empty(FavoriteRecords.GetInstance().Records);

            var favorites = new FavoriteRecords();
            favorites.Records.Add(new FavoriteRecord { Firma = "Žluťoučký kůň s.r.o.", Ic = "12345678", CistoUctu = "19-123457", KodBanky = "0100" });
            favorites.SaveInstance();

            var record = Assert.Single(FavoriteRecords.GetInstance().Records);
            Assert.Equal("Žluťoučký kůň s.r.o.", record.Firma);
            Assert.Equal("0100", record.KodBanky);
        }

        [Fact]
        public void UnreadableFilesGiveEmptyInstances()
        {
            var root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // The test relies on these being the files the three classes read. "<neni xml" is not
            // well-formed XML, so the assertions require each reader to return an empty instance
            // instead of throwing.
            foreach (var file in new[] { "WelsalorScanner/apiData/ApiData.dat", "WelsalorScanner/apiData/CertSettings.dat", "WelsalorScanner/favorites/favoriteRecords.dat" })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(root, file)));
                File.WriteAllText(Path.Combine(root, file), "<neni xml");
            }

            Assert.Null(ApiDataRecord.GetApiDataRecord().Sign);
            Assert.Equal(CertOption.NoCert, CertSettings.GetInstance().CertOption);
            Assert.Empty(FavoriteRecords.GetInstance().Records);
        }
    }
}
