/*
 * Defines a single saved entry and a container that keeps the whole list as one XML file in a
 * favorites subfolder of local application data. GetInstance loads the list, or returns an empty
 * one when the file is missing or unreadable, or when reading yields null. Callers change Records
 * and then call SaveInstance, which rewrites the whole file. The constructor starts Records as an
 * empty list, so a fresh container can be iterated at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Renmeno.InvoiceScanner.Data
{
    /// <summary>
    /// A flat set of string fields. XmlSerializer writes each public property as an element, so a
    /// renamed property will not pick up its value from files saved earlier.
    /// </summary>
    [Serializable]
    public class FavoriteRecord
    {
        public string Ic { get; set; }
        public string Dic { get; set; }
        public string Firma { get; set; }
        public string Ulice { get; set; }
        public string Mesto { get; set; }
        public string Psc { get; set; }
        public string CistoUctu { get; set; }
        public string KodBanky { get; set; }
    }

    [Serializable]
    public class FavoriteRecords
    {

        public List<FavoriteRecord> Records { get; set; }

        /// <summary>
        /// XmlSerializer uses this parameterless constructor before it fills properties, so Records
        /// is an empty list when the saved XML holds no entries.
        /// </summary>
        public FavoriteRecords()
        {
            Records = new List<FavoriteRecord>();
        }

        public void SaveInstance()
        {

            try
            {


                var directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "WelsalorScanner/favorites");
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                var file = Path.Combine(directory, "favoriteRecords.dat");
                // Create mode truncates the file, so the saved list is exactly the current Records
                // with nothing left from earlier saves; errors are caught below and ignored.
                using (var fs = new FileStream(file, FileMode.Create, FileAccess.Write))
                {
                    var serializer = new XmlSerializer(typeof(FavoriteRecords));
                    serializer.Serialize(fs, this);
                }
            }
            catch (Exception e)
            {

            }
        }

        public static FavoriteRecords GetInstance()
        {
            
            // The folder is created outside the try block, so an exception from creating it
            // reaches the caller.
            var directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "WelsalorScanner/favorites");
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            var file = Path.Combine(directory, "favoriteRecords.dat");
            FavoriteRecords favoriteRecords = null;
            try
            {
                using (var fs = new FileStream(file, FileMode.Open, FileAccess.Read))
                {
                    var serializer = new XmlSerializer(typeof(FavoriteRecords));
                    favoriteRecords = (FavoriteRecords)serializer.Deserialize(XmlReader.Create(fs));
                }
            }
            catch (Exception)
            {

            }
            // The catch above is empty, so this check provides the fallback both for a caught
            // exception and for a null result from reading.
            if (favoriteRecords == null)
            {
                favoriteRecords = new FavoriteRecords();
            }
            return favoriteRecords;
        }
    }
}
