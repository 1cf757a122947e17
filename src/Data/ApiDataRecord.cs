/*
 * Holds the Sign and ApiUrl values and keeps them as XML in a file under the user's local
 * application data folder, so they survive restarts. SaveInstance writes the current object and
 * replaces any earlier file; GetApiDataRecord reads it back, or returns a fresh record with null
 * properties when the file is missing or unreadable.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Renmeno.InvoiceScanner.Data
{
    [Serializable]
    public class ApiDataRecord
    {
        public string Sign { get; set; }
        public string ApiUrl { get; set; }


        public void SaveInstance()
        {

            try
            {


                // Exceptions from creating the folder, opening the file or serializing are caught
                // below and ignored, and the method returns normally either way.
                var directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "WelsalorScanner/apiData");
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                var file = Path.Combine(directory, "ApiData.dat");
                // FileMode.Create truncates an existing file, so each save replaces the whole
                // previous record.
                using (var fs = new FileStream(file, FileMode.Create, FileAccess.Write))
                {
                    var serializer = new XmlSerializer(typeof(ApiDataRecord));
                    serializer.Serialize(fs, this);
                }
            }
            catch (Exception e)
            {
            }
        }

        public static ApiDataRecord GetApiDataRecord()
        {
            // The folder is created here, outside the try block, so an exception from creating it
            // reaches the caller instead of producing a default record.
            var directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "WelsalorScanner/apiData");
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            var file = Path.Combine(directory, "ApiData.dat");
            ApiDataRecord apiDataRecord = null;
            try
            {
                using (var fs = new FileStream(file, FileMode.Open, FileAccess.Read))
                {
                    var serializer = new XmlSerializer(typeof(ApiDataRecord));
                    apiDataRecord = (ApiDataRecord)serializer.Deserialize(XmlReader.Create(fs));
                }
            }
            catch (Exception)
            {
                // Reached when the file does not exist yet or its XML cannot be deserialized; the
                // caller then gets a record whose Sign and ApiUrl are null.
                apiDataRecord = new ApiDataRecord();
            }
            return apiDataRecord;
        }

    }
}
