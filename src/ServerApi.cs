/*
 * Wraps one HTTP handler endpoint for a document-scanning client. Each public method sends a
 * form-encoded POST to HandlerApiUrl with WebClient, using an "action" field to choose the server
 * operation, then decodes the UTF-8 body as JSON with Json.NET. The constructor fills the URL and
 * password from the stored ApiDataRecord, and every request depends on those values. The insert
 * methods report results through a callback. The other methods show errors in a MessageBox and
 * return 0, empty, null or false. All calls block the calling thread. InsertInvoice alone signs
 * its payload with a SHA-512 hash that includes ApiPassword.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using Newtonsoft.Json;
using Renmeno.InvoiceScanner.Data;
using Renmeno.InvoiceScanner.Windows;

namespace Renmeno.InvoiceScanner
{
    /// <summary>
    /// Holds the connection settings shared by all requests. Nothing is cached between calls: each
    /// method opens and disposes its own WebClient.
    /// </summary>
    public class ServerApi
    {
        /// <summary>
        /// The full handler address that every method posts to. The constructor sets it only when
        /// stored credentials exist; otherwise it stays null.
        /// </summary>
        public string HandlerApiUrl { get; set; }

        public string BaseUrl { get; set; }

        /// <summary>
        /// Never assigned in this class, so it is 0 unless the caller sets it. It is sent by
        /// InsertInvoice, SearchProject and SearchOrder, and it is part of the invoice signature.
        /// </summary>
        public int CompanyId { get; set; }

        /// <summary>
        /// A shared secret that is appended last to the invoice signature string. It is never sent
        /// as its own field.
        /// </summary>
        public string ApiPassword { get; set; }

        public ServerApi()
        {
            // The stored record is read only once, here. Credentials saved later are not seen by
            // an instance that already exists.
            var apiData = ApiDataRecord.GetApiDataRecord();
            if (string.IsNullOrWhiteSpace(apiData.ApiUrl) || string.IsNullOrWhiteSpace(apiData.Sign))
            {
                // Show() is non-modal, so the constructor returns at once with BaseUrl,
                // ApiPassword and HandlerApiUrl left null. Later uploads then fail inside the try
                // blocks and report the exception message.
                new CredentialsWindow() { Topmost = true }.Show();
            }
            else
            {
                BaseUrl = apiData.ApiUrl;
                ApiPassword = apiData.Sign;
                // The base is joined as is, so a trailing slash in the stored URL gives a doubled
                // slash before "services".
                HandlerApiUrl = BaseUrl + "/services/scannerhandler.ashx";
            }
        }

        /// <summary>
        /// Reports its outcome only through callback(success, message), called on the same thread
        /// before the method returns. token must not be null, because token.Token is read with no
        /// check. The success callback runs inside a try, so if it throws, the catch calls the
        /// callback again with false.
        /// </summary>
        public void InsertInvoice(string pdfBase64Encoded, int invoiceTypeId, int pagesCount, decimal invoiceTotal,
            int supplierPartnerId, string evindenceNumber, string variableNumber, string specificNumber,
            string constantNumber, DateTime createdDate, DateTime taxSupplyDate, DateTime dueDate, string invoiceText,
            string invoiceValues, int projectId, int orderId, bool invoiceHasProblem, string problemDescription, Action<bool, string> callback, string currencyCode
            , string accountBankNumber, string accountNumberBankCode, int innerSpaceId, DateTime? arrivalDate, AutentificateResponse.TokenData token)
        {
            using (var wc = new WebClient())
            {
                var vals = new NameValueCollection();

                vals["action"] = "insertInvoice4";
                vals["pdf"] = pdfBase64Encoded;
                // The limit counts base64 characters. Base64 uses 4 characters per 3 bytes, so
                // 4,000,000 characters is about 3,000,000 bytes of PDF. The check runs before any
                // network call. A null pdfBase64Encoded throws here, outside any try.
                if(vals["pdf"].Length > 4000000)
                {
                    callback(false, "Nascanovaná data jsou příliš veliká. Server je není schopen zpracovat.");
                    return;
                }
                vals["typeId"] = invoiceTypeId.ToString();
                vals["supplierId"] = supplierPartnerId.ToString();
                vals["evindenceNumber"] = evindenceNumber;
                vals["variableNumber"] = variableNumber;
                vals["specificNumber"] = specificNumber;
                vals["constantNumber"] = constantNumber;
                // With the invariant culture the "/" and ":" stay literal, giving a two-digit day,
                // then month, four-digit year and 24-hour time on any machine. The signature below
                // must use exactly the same format string.
                vals["createdDate"] = createdDate.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                vals["taxSupplyDate"] = taxSupplyDate.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                vals["dueDate"] = dueDate.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                vals["invoiceText"] = invoiceText;
                vals["invoiceValues"] = invoiceValues;
                vals["orderId"] = orderId.ToString();
                vals["projectId"] = projectId.ToString();
                vals["pages"] = pagesCount.ToString();
                // The invariant culture forces a dot as the decimal separator, so 1234.5m becomes
                // "1234.5" even on a machine whose culture uses a comma.
                vals["invoiceTotal"] = invoiceTotal.ToString(CultureInfo.InvariantCulture);
                // bool.ToString() yields "True" or "False" with a capital letter. The signature
                // uses the same text.
                vals["hasProblem"] = invoiceHasProblem.ToString();
                vals["problemDescription"] = problemDescription;
                vals["currencyCode"] = currencyCode; 
                vals["companyId"] = CompanyId.ToString();
                vals["accountBankNumber"] = accountBankNumber;
                vals["accountNumberBankCode"] = accountNumberBankCode;
                // Comes from the application config file and is null when the key is missing. It
                // is not covered by the signature.
                vals["UserId"] = ConfigurationManager.AppSettings["UserId"];
                vals["InnerSpaceId"] = innerSpaceId.ToString();
                // Preset to empty so the key is always present in the form. It is replaced only
                // when a date is supplied.
                vals["arrivalDate"] = "";
                vals["token"] = token.Token;

                if (arrivalDate != null)
                {
                    vals["arrivalDate"] = arrivalDate.Value.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                }



                // The server can only check this if it concatenates the same values in the same
                // order, which differs from the order of the form fields. There are no separators,
                // and null strings add nothing. Bank account fields, UserId, arrivalDate and token
                // are left out. Any change to how a signed value is formatted must be made both
                // here and in vals.
                var signPassword = pdfBase64Encoded + evindenceNumber + variableNumber + specificNumber +
                                   constantNumber +
                                   createdDate.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture) +
                                   taxSupplyDate.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture) +
                                   dueDate.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture) +
                                   invoiceText + invoiceValues + orderId.ToString() + projectId.ToString() +
                                   pagesCount.ToString()
                                   + invoiceTypeId.ToString() + invoiceTotal.ToString(CultureInfo.InvariantCulture) +
                                   supplierPartnerId.ToString() + innerSpaceId.ToString() + invoiceHasProblem.ToString() + problemDescription + currencyCode +
                                   CompanyId.ToString() + ApiPassword;
                // Replaces the field with a 128-character lowercase hex digest of the
                // concatenation above.
                vals["sign"] = ComputeSha512Hash(signPassword);


                byte[] result = new byte[] { };
                try
                {
                    // Blocks until the server answers. An error HTTP status raises a WebException,
                    // which ends up in the catch as ex.Message.
                    result = wc.UploadValues(HandlerApiUrl, "POST", vals);
                }
                catch (Exception ex)
                {
                    callback(false, ex.Message);
                    return;
                }

                // An empty body is treated as failure with a fixed message, so the JSON parser
                // never sees zero bytes.
                if (result == null || result.Length == 0)
                {
                    callback(false, "Server nevrátil odpověď.");
                    return;
                }
                try
                {
                    
                    // A body of JSON "null" deserializes to null. The Success access then throws
                    // and is reported through the catch below.
                    var insertInvoiceResponse =
                        JsonConvert.DeserializeObject<JsonResponse>(Encoding.UTF8.GetString(result));
                    if (!insertInvoiceResponse.Success)
                    {
                        callback(false, insertInvoiceResponse.Message);
                        return;
                    }

                    // On success the server's own message is passed through unchanged.
                    callback(true, insertInvoiceResponse.Message);
                    return;




                }
                    catch (Exception ex)
                {
                    callback(false, ex.Message);
                    return;
                }
            }
        }

        /// <summary>
        /// The out values start at 0 and "", and they stay that way on every failure path and when
        /// the server finds nothing. Callers can therefore treat projectId 0 as no result.
        /// </summary>
        public void SearchProject(DateTime taxSupplyDate, string projectNumber, out int projectId, out string projectInfo)
        {
            projectId = 0;
            projectInfo = "";
            using (var wc = new WebClient())
            {
                var vals = new NameValueCollection();

                vals["action"] = "searchProject";
                // The project number is sent as typed, under the key "projectId". It is not parsed
                // here.
                vals["projectId"] = projectNumber;
                vals["companyId"] = CompanyId.ToString();
                // The key is spelled "TasxSupplyDate" and must match the server exactly. The date
                // here is year-month-day without time, unlike the format used in InsertInvoice.
                vals["TasxSupplyDate"] = taxSupplyDate.ToString("yyyy-MM-dd");


                byte[] result = new byte[] { };
                try
                {
                    result = wc.UploadValues(HandlerApiUrl, "POST", vals);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return;
                }
                if (result == null || result.Length == 0)
                {
                    MessageBox.Show("Server nevrátil odpověď.");
                    return;
                }
                try
                {
                    var searchProjectResponse =
                        JsonConvert.DeserializeObject<SearchProjectResponse>(Encoding.UTF8.GetString(result));
                    if (!searchProjectResponse.Success)
                    {
                        MessageBox.Show(searchProjectResponse.Message);
                        return;
                    }
                    // Success with no Data means no match. The outputs keep their defaults and no
                    // message is shown.
                    if (searchProjectResponse.Data != null)
                    {
                        projectInfo = searchProjectResponse.Data.Name;
                        projectId = searchProjectResponse.Data.Id;
                    }

                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Looks up an order by its number. One answer fills both the order and the project it
        /// belongs to. All four outputs default to 0 or "" on any failure.
        /// </summary>
        public void SearchOrder(DateTime taxSupplyDate, string strOrderId, out int orderId, out string orderInfo, out int projectId, out string projectInfo)
        {
            orderId = 0;
            orderInfo = "";
            projectId = 0;
            projectInfo = "";

            using (var wc = new WebClient())
            {
                var vals = new NameValueCollection();


                vals["action"] = "searchorder";
                vals["orderId"] = strOrderId;
                vals["companyId"] = CompanyId.ToString();
                vals["TasxSupplyDate"] = taxSupplyDate.ToString("yyyy-MM-dd");

                byte[] result = new byte[] { };
                try
                {
                    result = wc.UploadValues(HandlerApiUrl, "POST", vals);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return;
                }
                if (result == null || result.Length == 0)
                {
                    MessageBox.Show("Server nevrátil odpověď.");
                    return;
                }
                try
                {
                    var searchOrderResponse =
                        JsonConvert.DeserializeObject<SearchOrderResponse>(Encoding.UTF8.GetString(result));
                    if (!searchOrderResponse.Success)
                    {
                        MessageBox.Show(searchOrderResponse.Message);
                        return;
                    }
                    // The project fields come from the same Data object, so the caller gets the
                    // order's project without a separate SearchProject call.
                    if (searchOrderResponse.Data != null)
                    {
                        orderId = searchOrderResponse.Data.Id;
                        orderInfo = searchOrderResponse.Data.Name;
                        projectInfo = searchOrderResponse.Data.ProjectName;
                        projectId = searchOrderResponse.Data.ProjectId;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Starts from an empty list, so transport errors, an empty body and parse errors all
        /// return an empty list rather than null.
        /// </summary>
        public List<CompanyInfo> GetCompanies()
        {
            var info = new List<CompanyInfo>();
            using (var wc = new WebClient())
            {
                var vals = new NameValueCollection();

                vals["action"] = "GetCompanies";

                var result = new byte[] { };
                try
                {
                    result = wc.UploadValues(HandlerApiUrl, "POST", vals);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return info;
                }

                if (result == null || result.Length == 0)
                {
                    MessageBox.Show("Server nevrátil odpověď.");
                    return info;
                }
                try
                {
                    // If the JSON has no data field, Data is null and null is returned. If the
                    // whole object is null, the exception leaves info as the empty list.
                    info = JsonConvert.DeserializeObject<SearchCompanyResponse>(Encoding.UTF8.GetString(result)).Data;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return info;
                }
            }
            return info;
        }

        /// <summary>
        /// Returns 0 for every failure, which a caller cannot tell apart from a server answer of 0.
        /// </summary>
        public int GetInnerSpaceByReceiptGroupGuid(string guid)
        {
            using (var wc = new WebClient())
            {
                var vals = new NameValueCollection();

                vals["action"] = "SearchInnerSpaceId";
                vals["ReceiptGroupGuid"] = guid;

                byte[] result = new byte[] { };
                try
                {
                    result = wc.UploadValues(HandlerApiUrl, "POST", vals);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return 0;
                }
                if (result == null || result.Length == 0)
                {
                    MessageBox.Show("Server nevrátil odpověď.");
                    return 0;
                }
                try
                {
                    return JsonConvert.DeserializeObject<IntResponse>(Encoding.UTF8.GetString(result)).Data;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return 0;
                }
            }
        }

        /// <summary>
        /// Unlike the other methods, a parse error here is swallowed without a message, and an
        /// empty list is returned.
        /// </summary>
        public List<InnerSpaceItem> GetInnerSpaces(int companyId)
        {
            using (var wc = new WebClient())
            {
                var vals = new NameValueCollection();

                vals["action"] = "GetInnerspacesForCompany2";
                vals["CompanyId"] = companyId.ToString();

                byte[] result = new byte[] { };
                try
                {
                    result = wc.UploadValues(HandlerApiUrl, "POST", vals);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return new List<InnerSpaceItem>();
                }
                if (result == null || result.Length == 0)
                {
                    MessageBox.Show("Server nevrátil odpověď.");
                    return new List<InnerSpaceItem>();
                }
                try
                {
                    // This returns null, not an empty list, when the response carries no data.
                    return JsonConvert.DeserializeObject<ListInnerSpacesResponse>(Encoding.UTF8.GetString(result)).Data;
                }
                catch (Exception)
                {
                    return new List<InnerSpaceItem>();
                }
            }
        }

        /// <summary>
        /// Failures return null, not an empty list, so callers must check for null.
        /// </summary>
        public List<PartnerResponse> GetPartners(int innerSpaceId,string searchedText)
        {
            using (var wc = new WebClient())
            {
                var vals = new NameValueCollection();

                vals["action"] = "SearchPartners";
                vals["InnerSpaceId"] = innerSpaceId.ToString();
                vals["Q"] = searchedText;

                byte[] result = new byte[] { };
                try
                {
                    result = wc.UploadValues(HandlerApiUrl, "POST", vals);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return null;
                }
                if (result == null || result.Length == 0)
                {
                    MessageBox.Show("Server nevrátil odpověď.");
                    return null;
                }
                try
                {
                    // Only partners flagged IsSupplier are kept, and this filtering happens on the
                    // client. If Data is null, Where throws, which shows a message and returns
                    // null.
                    return JsonConvert.DeserializeObject<SearchPartnerResponse>(Encoding.UTF8.GetString(result)).Data
                        .Where(p => p.IsSupplier).ToList();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns the server's list of receipt group options, or null on any failure.
        /// </summary>
        public List<ListOption> GetReceiptGroupsAvailable()
        {
            using (var wc = new WebClient())
            {
                var vals = new NameValueCollection();

                vals["action"] = "GetReceiptGroupsAvailable";

                byte[] result = new byte[] { };
                try
                {
                    result = wc.UploadValues(HandlerApiUrl, "POST", vals);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return null;
                }
                if (result == null || result.Length == 0)
                {
                    MessageBox.Show("Server nevrátil odpověď.");
                    return null;
                }
                try
                {
                    return
                        JsonConvert.DeserializeObject<ListOptionResponse>(Encoding.UTF8.GetString(result))
                            .Data;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return null;
                }
            }
        }

        /// <summary>
        /// Follows the same callback pattern as InsertInvoice, with the same size limit. It needs
        /// no token or CompanyId.
        /// </summary>
        public void InsertReceipt(string pdfBase64Encoded, int pagesCount,  DateTime createdDate, string number,
            string text, string receiptGroupGuid, bool hasProblem, string problemNote, string priceSummary,
            decimal priceTotal, decimal priceTotalInclVat, int supplierPartnerId, string accountBankNumber, string accountNumberBankCode, Action<bool, string> callback)
        {
            using (var wc = new WebClient())
            {
                var vals = new NameValueCollection();

                vals["action"] = "InsertReceipt";
                vals["pdf"] = pdfBase64Encoded;
                if (vals["pdf"].Length > 4000000)
                {
                    callback(false, "Nascanovaná data jsou příliš veliká. Server je není schopen zpracovat.");
                    return;
                }
                // The sign value is a random 32-hex-digit GUID. It is not derived from the payload
                // or ApiPassword, so it proves nothing about the content.
                vals["sign"] = Guid.NewGuid().ToString("N");
                vals["ReceiptGroupGuid"] = receiptGroupGuid;
                vals["PriceTotal"] = priceTotal.ToString(CultureInfo.InvariantCulture);
                vals["PriceTotalInclTaxVat"] = priceTotalInclVat.ToString(CultureInfo.InvariantCulture);
                vals["Text"] = text;
                vals["HasProblem"] = hasProblem.ToString();
                vals["Number"] = number;
                vals["PdfTotalPages"] = pagesCount.ToString();
                vals["PriceSummary"] = priceSummary;
                vals["ProblemNote"] = problemNote;
                // The date has no leading zeros and uses dots, with no time part. This differs
                // from both formats used for invoices and searches.
                vals["CreatedDate"] = createdDate.ToString("d.M.yyyy", CultureInfo.InvariantCulture);
                vals["SupplierPartnerId"] = supplierPartnerId.ToString();
                vals["accountBankNumber"] = accountBankNumber;
                vals["accountNumberBankCode"] = accountNumberBankCode;

                byte[] result = new byte[] { };
                try
                {
                    result = wc.UploadValues(HandlerApiUrl, "POST", vals);
                }
                catch (Exception ex)
                {
                    callback(false, ex.Message);
                    return;
                }
                if (result == null || result.Length == 0)
                {
                    callback(false, "Server nevrátil odpověď.");
                    return;
                }
                try
                {
                    var insertReceiptResponse =
                        JsonConvert.DeserializeObject<JsonResponse>(Encoding.UTF8.GetString(result));
                    if (!insertReceiptResponse.Success)
                    {
                        callback(false, insertReceiptResponse.Message);
                        return;
                    }

                    // The success callback sits inside the try. If it throws, the catch reports
                    // the same call a second time as a failure.
                    callback(true, insertReceiptResponse.Message);
                    return;
                }
                catch (Exception ex)
                {
                    callback(false, ex.Message);
                    return;
                }
            }
        }

        /// <summary>
        /// Always shows the server's message, on success as well as on failure, and returns its
        /// Success flag. Exceptions and empty bodies give false.
        /// </summary>
        public bool UpdatePartner(PartnerResponse partnerResponse)
        {
            using (var wc = new WebClient())
            {
                var vals = new NameValueCollection();

                vals["sign"] = Guid.NewGuid().ToString("N");
                vals["action"] = "UpdatePartner";
                vals["supplierId"] = partnerResponse.Id.ToString();
                vals["Company"] = partnerResponse.Name;
                vals["Street"] = partnerResponse.Street;
                vals["City"] = partnerResponse.City;
                vals["Zip"] = partnerResponse.Zip;
                vals["Dic"] = partnerResponse.Dic;
                vals["Ic"] = partnerResponse.Ic;
                // Only a single bank code and number pair is sent here, whereas InsertPartner
                // sends the whole BankAccounts list as JSON.
                vals["BankCode"] = partnerResponse.BankCode;
                vals["BankNumber"] = partnerResponse.BankNumber;

                byte[] result = new byte[] { };
                try
                {
                    result = wc.UploadValues(HandlerApiUrl, "POST", vals);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return false;
                }
                if (result == null || result.Length == 0)
                {
                    MessageBox.Show("Server nevrátil odpověď.");
                    return false;
                }
                try
                {
                    var response = JsonConvert.DeserializeObject<JsonResponse>(Encoding.UTF8.GetString(result));
                    MessageBox.Show(response.Message);
                    return response.Success;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// Creates a partner inside the given inner space. Like UpdatePartner, it shows the
        /// server's message whatever the outcome and returns the Success flag.
        /// </summary>
        public bool InsertPartner(int innerSpaceId, PartnerResponse partnerResponse)
        {
            using (var wc = new WebClient())
            {
                var vals = new NameValueCollection();

                vals["action"] = "InsertPartner2";
                vals["sign"] = Guid.NewGuid().ToString("N");
                vals["Company"] = partnerResponse.Name;
                vals["Street"] = partnerResponse.Street;
                vals["City"] = partnerResponse.City;
                vals["Zip"] = partnerResponse.Zip;
                vals["Dic"] = partnerResponse.Dic;
                vals["Ic"] = partnerResponse.Ic;
                vals["innerSpaceId"] = innerSpaceId.ToString();
                // The list travels as one JSON string field, and a null list is sent as the text
                // "null".
                vals["BankAccounts"] = JsonConvert.SerializeObject(partnerResponse.BankAccounts);

                byte[] result = new byte[] { };
                try
                {
                    result = wc.UploadValues(HandlerApiUrl, "POST", vals);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return false;
                }
                if (result == null || result.Length == 0)
                {
                    MessageBox.Show("Server nevrátil odpověď.");
                    return false;
                }
                try
                {
                    var response = JsonConvert.DeserializeObject<JsonResponse>(Encoding.UTF8.GetString(result));
                    MessageBox.Show(response.Message);
                    return response.Success;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns a tri-state answer: true for a duplicate, false for none, and null when the
        /// check could not be completed. Callers must not treat null as false.
        /// </summary>
        public bool? InvoiceDuplicityExists(string number, int supplierPartnerId, int innerSpaceId)
        {
            using (var wc = new WebClient())
            {
                var vals = new NameValueCollection();

                vals["action"] = "CheckInvoiceIsDuplicate";
                vals["evindenceNumber"] = number;
                vals["supplierId"] = supplierPartnerId.ToString();
                // The key name is plural but carries exactly one id.
                vals["InnerSpaceIds"] = innerSpaceId.ToString();

                byte[] result = new byte[] { };
                try
                {
                    result = wc.UploadValues(HandlerApiUrl, "POST", vals);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return null;
                }
                if (result == null || result.Length == 0)
                {
                    MessageBox.Show("Server nevrátil odpověď.");
                    return null;
                }
                try
                {
                    return
                        JsonConvert.DeserializeObject<BoolResponse>(Encoding.UTF8.GetString(result)).Data;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return null;
                }
            }
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of the input and returns the 64-byte digest as lowercase hex.
        /// </summary>
        private static string ComputeSha512Hash(string rawData)
        {
            using (SHA512 sha512 = SHA512.Create())
            {
                // ComputeHash - returns byte array  
                byte[] bytes = sha512.ComputeHash(Encoding.UTF8.GetBytes(rawData));

                // Convert byte array to a string   
                StringBuilder builder = new StringBuilder();
                // Each byte becomes exactly two characters ("x2" pads, so 0x0A gives "0a"). The
                // result is always 128 characters long.
                for (int i = 0; i < bytes.Length; i++)
                {
                    builder.Append(bytes[i].ToString("x2"));
                }
                return builder.ToString();
            }
        }
        /// <summary>
        /// Metoda zavolá a vrátí token pro autentizaci na SBOXu
        /// </summary>
        /// <param name="userName">SBOX uživatelské jméno</param>
        /// <param name="password">SBOX uživatelské heslo</param>
        /// <returns>Vrací false, pokud se neposedaří ověřit, pokud se ověřit povedlo, vrací true.</returns>
        public bool Autentificate(string userName, string password, out string errorMessage, out AutentificateResponse.TokenData token)
        {
            // The token returned here is the value that InsertInvoice later needs in its token
            // argument.
            using (var wc = new WebClient())
            {
                var vals = new NameValueCollection();

                vals["action"] = "Autentificate";
                vals["userName"] = userName;
                // The credentials go as plain form fields in the POST body, with no sign field.
                vals["password"] = password;

                byte[] result = new byte[] { };
                try
                {
                    result = wc.UploadValues(HandlerApiUrl, "POST", vals);
                }
                catch (Exception ex)
                {
                    // On transport failure the message goes only to the MessageBox and
                    // errorMessage stays empty. A caller that relies on errorMessage alone will
                    // see no text.
                    MessageBox.Show(ex.Message);
                    errorMessage = "";
                    token = null;
                    return false;
                }
                if (result == null || result.Length == 0)
                {
                    MessageBox.Show("Server nevrátil odpověď.");
                    errorMessage = "";
                    token = null;
                    return false;
                }
                try
                {
                    var data =
                        JsonConvert.DeserializeObject<AutentificateResponse>(Encoding.UTF8.GetString(result));
                    if (data.Success)
                    {
                        errorMessage = "";
                        token = data.Data;
                        return true;
                    }
                    else
                    {
                        // A rejection from the server fills errorMessage and shows no MessageBox.
                        // This is the reverse of the transport-failure path above.
                        errorMessage = data.Message;
                        token = null;
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    // A parse failure both shows the MessageBox and fills errorMessage, so this
                    // path alone reports the error in both places.
                    MessageBox.Show(ex.Message);
                    errorMessage = ex.Message;
                    token = null;
                    return false;
                }
            }
        }
    }
}
