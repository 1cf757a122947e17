/*
 * Stores the chosen certificate source together with its file path, password, store serial number
 * and store password, and keeps them as XML in the same local application data folder as the API
 * settings, in a separate file. SaveInstance overwrites that file with the current object.
 * GetInstance reads it back, or returns a new default instance if the file is absent or fails to
 * deserialize. The CertOption getter maps an unset value to NoCert, so a fresh object, or one read
 * from incomplete XML, reports no certificate.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Renmeno.InvoiceScanner.Data
{
    /// <summary>
    /// The members start at 10, so 0 is not a defined value, and the CertOption getter relies on
    /// that to detect a field that was never set.
    /// </summary>
    public enum CertOption
    {
        NoCert = 10,
        FileCert = 20,
        StoreCert = 30
    }

    [Serializable]
    public class CertSettings
    {
        private CertOption _certOption;

        public CertOption CertOption
        {
            get
            {
                // A new object, or XML without a CertOption element, leaves the field at 0; the
                // getter stores NoCert in its place and returns that.
                if (_certOption == 0)
                {
                    _certOption = CertOption.NoCert;
                }
                return _certOption;
            }
            set { _certOption = value; }
        }

        public string SelectedCertPath { get; set; }
        public string SelectedCertPassword { get; set; }
        public string StoreCertSerialNumber { get; set; }
        public string StoreCertPassword { get; set; }


        public void SaveInstance()
        {

            try
            {


                var directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "WelsalorScanner/apiData");
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                var file = Path.Combine(directory, "CertSettings.dat");
                // Create mode truncates the file, so each save replaces the previous settings
                // completely; any exception is caught below and ignored.
                using (var fs = new FileStream(file, FileMode.Create, FileAccess.Write))
                {
                    var serializer = new XmlSerializer(typeof(CertSettings));
                    serializer.Serialize(fs, this);
                }
            }
            catch (Exception e)
            {
            }
        }

        public static CertSettings GetInstance()
        {
            // The folder is created outside the try block, so a failure here propagates instead of
            // falling back to defaults.
            var directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "WelsalorScanner/apiData");
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            var file = Path.Combine(directory, "CertSettings.dat");
            CertSettings certSettings = null;
            try
            {

                using (var fs = new FileStream(file, FileMode.Open, FileAccess.Read))
                {
                    var serializer = new XmlSerializer(typeof(CertSettings));
                    certSettings = (CertSettings)serializer.Deserialize(XmlReader.Create(fs));
                }
            }
            catch (Exception)
            {
                // Fallback instance: CertOption reads as NoCert and every string property is null.
                certSettings = new CertSettings();
            }
            return certSettings;
        }

    }
}
