/*
 * Provides the client side of a scanner HTTP API: one class posts URL-encoded form fields to
 * endpoints under BaseUrl plus /scannerapi/ and maps the UTF-8 JSON replies onto the response
 * classes that follow it. The constructor loads the API URL and signing secret from a stored
 * record. Autentificate returns a TokenData, and most other calls take that token and send its
 * Token string with their fields. Every call follows the same path: build a NameValueCollection,
 * POST it through a fresh WebClient, treat an empty body as a failure, then deserialize a
 * JsonResponse-derived envelope whose Success, Message and typed Data drive the result. Failures
 * reach the caller as a message box, a callback with false or null, or a default return value,
 * depending on the method.
 */
using Newtonsoft.Json;
using Renmeno.InvoiceScanner.Windows;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace Renmeno.InvoiceScanner
{
    /// <summary>
    /// Holds the endpoint address, company id and signing secret shared by every request method;
    /// each method opens and disposes its own WebClient, so calls carry no connection state between
    /// them.
    /// </summary>
    public class ServerApiGaltetra
    {
        /// <summary>
        /// Set only by the constructor to BaseUrl plus "/scannerapi/"; each method appends its
        /// endpoint name to it, e.g. "insertInvoice" or "Autentificate".
        /// </summary>
        public string HandlerApiUrl { get; set; }
        public string BaseUrl { get; set; }
        /// <summary>
        /// Not set anywhere in this class, so it stays 0 unless a caller assigns it; it is posted
        /// by InsertInvoice, SearchProject and SearchOrder and is also part of the invoice
        /// signature string.
        /// </summary>
        public int CompanyId { get; set; }
        /// <summary>
        /// Secret appended last to the invoice signature input before hashing; it is never posted
        /// as a form field itself.
        /// </summary>
        public string ApiPassword { get; set; }

        public ServerApiGaltetra()
        {
            var apiRecord = Data.ApiDataRecord.GetApiDataRecord();
            // Missing URL or secret opens the credentials window and returns early, leaving
            // BaseUrl, ApiPassword and HandlerApiUrl null for this instance.
            if (String.IsNullOrWhiteSpace(apiRecord.ApiUrl) || String.IsNullOrWhiteSpace(apiRecord.Sign))
            {
                new CredentialsWindow() { Topmost = true }.Show();
                return;
            }

            BaseUrl = apiRecord.ApiUrl;
            ApiPassword = apiRecord.Sign;

            // The trailing slash lets endpoint names be appended directly without a separator.
            HandlerApiUrl = BaseUrl + @"/scannerapi/";
        }

        /// <summary>
        /// Sends a scanned invoice and reports the outcome only through callback: (true, server
        /// message) on success, (false, reason) on a size limit, network error, empty body, parse
        /// error or Success false. All dates are sent as text in one fixed format, and a SHA-512
        /// signature over most fields plus ApiPassword is added so the fields and the secret are
        /// bound together in one hash.
        /// </summary>
        public void InsertInvoice(string pdfBase64Encoded, int invoiceTypeId, int pagesCount, decimal invoiceTotal, int supplierPartnerId, string evindenceNumber, string variableNumber, string specificNumber, string constantNumber, DateTime createdDate, DateTime taxSupplyDate, DateTime dueDate, string invoiceText, string invoiceValues, int projectId, int orderId, bool invoiceHasProblem, string problemDescription, Action<bool, string> callback, string currencyCode, string accountBankNumber, string accountNumberBankCode, int innerSpaceId, DateTime? arrivalDate, AutentificateResponse.TokenData token)
        {
            using (var wc = new WebClient())
            {
                var data = new System.Collections.Specialized.NameValueCollection();
                data["pdf"] = pdfBase64Encoded;

                // The limit applies to the base64 text, which is 4 characters per 3 input bytes: a
                // 3,000,000-byte PDF gives exactly 4,000,000 characters and passes, while
                // 3,000,003 bytes give 4,000,004 characters and are rejected before any request is
                // made.
                if (data["pdf"].Length > 4000000)
                {
                    callback(false, "Nascanovaná data jsou příliš veliká. Server je není schopen zpracovat.");
                    return;
                }

                data["typeId"] = invoiceTypeId.ToString();
                data["supplierId"] = supplierPartnerId.ToString();
                data["evindenceNumber"] = evindenceNumber;
                data["variableNumber"] = variableNumber;
                data["specificNumber"] = specificNumber;
                data["constantNumber"] = constantNumber;
                // The invariant culture keeps the slashes literal; the result is a two-digit day,
                // two-digit month, four-digit year and 24-hour time, such as "05/03/yyyy 14:07:09"
                // with the year filled in.
                data["createdDate"] = createdDate.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                data["taxSupplyDate"] = taxSupplyDate.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                data["dueDate"] = dueDate.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                data["invoiceText"] = invoiceText;
                data["invoiceValues"] = invoiceValues;
                data["orderId"] = orderId.ToString();
                data["projectId"] = projectId.ToString();
                data["pages"] = pagesCount.ToString();
                // The invariant culture always writes a dot as the decimal separator, so 1234.50m
                // is sent as "1234.50" even when the user's culture would write "1234,50".
                data["invoiceTotal"] = invoiceTotal.ToString(CultureInfo.InvariantCulture);
                // bool.ToString produces "True" or "False", and the same text is used inside the
                // signature below.
                data["hasProblem"] = invoiceHasProblem.ToString();
                data["problemDescription"] = problemDescription;       
                data["currencyCode"] = currencyCode;
                data["companyId"] = CompanyId.ToString();
                data["accountBankNumber"] = accountBankNumber;
                data["accountNumberBankCode"] = accountNumberBankCode;

				// Read from the application configuration file rather than from the stored API
				// record or the token.
				data["UserId"] = System.Configuration.ConfigurationManager.AppSettings["UserId"];
                data["InnerSpaceId"] = innerSpaceId.ToString();
                // Starts as an empty string so the field is always present; it is overwritten only
                // when an arrival date is supplied.
                data["arrivalDate"] = "";
                
                data["token"] = token.Token;
                if (arrivalDate != null)
                {
                    data["arrivalDate"] = arrivalDate.Value.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                }

                // The order of this concatenation defines the signature, so adding, removing or
                // reordering any part changes the hash. It uses the same date and decimal
                // formatting as the posted fields. arrivalDate, UserId, InnerSpaceId's form key,
                // the bank account fields and the token are posted but not included, while
                // innerSpaceId's value is. invoiceTypeId is appended as an int, which yields the
                // same digits as its ToString.
                string sign = pdfBase64Encoded + evindenceNumber + variableNumber + specificNumber + constantNumber + createdDate.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + taxSupplyDate.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + dueDate.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + invoiceText + invoiceValues + orderId.ToString() + projectId.ToString() + pagesCount.ToString() + invoiceTypeId + invoiceTotal.ToString(CultureInfo.InvariantCulture) + supplierPartnerId.ToString() + innerSpaceId.ToString() + invoiceHasProblem.ToString() + problemDescription + currencyCode + CompanyId.ToString() + ApiPassword;                                         

                // Hashes the concatenated string into 128 lowercase hex characters via
                // ComputeSha512Hash.
                data["sign"] = ComputeSha512Hash(sign);

                var response = new byte[0];
                try
                {
                    // UploadValues sends the collection as an application/x-www-form-urlencoded
                    // POST and blocks until the response body is fully read.
                    response = wc.UploadValues(HandlerApiUrl + "insertInvoice", "POST", data);
                }
                catch (Exception ex)
                {
                    callback(false, ex.Message);
                    return;
                }

                // An empty body is reported as a failure with a fixed "no response" message rather
                // than being passed to the JSON parser.
                if (response == null || response.Length == 0)
                {
                    callback(false, "Server nevrátil odpověď.");
                    return;
                }

                try
                {
                    // The body is decoded as UTF-8 regardless of any charset the server declares.
                    var json = Encoding.UTF8.GetString(response);
                    var model = JsonConvert.DeserializeObject<JsonResponse>(json);

                    // Success false is forwarded with the server's own message; any exception
                    // while parsing, including a null model, goes to the catch and reports the
                    // exception text.
                    if (!model.Success)
                    {
                        callback(false, model.Message);
                        return;
                    }

                    callback(true, model.Message);
                }
                catch (Exception ex)
                {
                    callback(false, ex.Message);
                    return;
                }
            }
        }

        /// <summary>
        /// Looks up a project by its number; projectId and projectInfo stay 0 and "" unless the
        /// server answers with Success true and a non-null Data. Errors are shown in a message box,
        /// so callers can only detect failure through projectId being 0.
        /// </summary>
        public void SearchProject(DateTime taxSupplyDate, string projectNumber, AutentificateResponse.TokenData token, out int projectId, out string projectInfo)
        {
            // Out parameters are assigned first so that every early return leaves them with
            // defined values.
            projectId = 0;
            projectInfo = "";

            using (var wc = new WebClient())
            {
                var data = new System.Collections.Specialized.NameValueCollection();
                data["action"] = "searchProject";
                data["projectId"] = projectNumber;
                data["companyId"] = CompanyId.ToString();
                // This date uses the ISO-like year-month-day form, unlike the day-first format
                // used by InsertInvoice.
                data["TasxSupplyDate"] = taxSupplyDate.ToString("yyyy-MM-dd");

                data["token"] = token.Token;

                var response = new byte[0];
                try
                {
                    response = wc.UploadValues(HandlerApiUrl + "searchProject", "POST", data);
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show(e.Message);                    
                    return;
                }

                if (response == null || response.Length == 0)
                {
                    System.Windows.MessageBox.Show("Server nevrátil odpověď.");                    
                    return;
                }

                try
                {
                    var json = Encoding.UTF8.GetString(response);
                    var model = JsonConvert.DeserializeObject<SearchProjectResponse>(json);

                    if (!model.Success)
                    {
                        System.Windows.MessageBox.Show(model.Message);                        
                        return;
                    }

                    // A successful reply with no Data is treated as "not found" and leaves the
                    // defaults in place.
                    if (model.Data != null)
                    {
                        projectInfo = model.Data.Name;
                        projectId = model.Data.Id;
                    }
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show(e.Message);                    
                    return;
                }
            }

            return;
        }

        /// <summary>
        /// Looks up an order and, from the same reply, the project it belongs to; all four out
        /// values stay 0 or "" unless the server returns Success true with non-null Data. Errors
        /// are shown in message boxes, not returned.
        /// </summary>
        public void SearchOrder(DateTime taxSupplyDate, string strOrderId, AutentificateResponse.TokenData token, out int orderId, out string orderInfo, out int projectId, out string projectInfo)
        {
            // Defaults are set before the request so every return path, including failures, leaves
            // all out parameters assigned.
            orderId = 0;
            orderInfo = "";
            projectId = 0;
            projectInfo = "";

            using (var wc = new WebClient())
            {
                var data = new System.Collections.Specialized.NameValueCollection();
                data["action"] = "searchorder";
                data["orderId"] = strOrderId;
                data["companyId"] = CompanyId.ToString();
                data["TasxSupplyDate"] = taxSupplyDate.ToString("yyyy-MM-dd");

                data["token"] = token.Token;

				var response = new byte[0];
                try
                {
                    response = wc.UploadValues(HandlerApiUrl + "searchorder", "POST", data);
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show(e.Message);                    
                    return;
                }

                if (response == null || response.Length == 0)
                {
                    System.Windows.MessageBox.Show("Server nevrátil odpověď.");                    
                    return;
                }

                try
                {
                    var json = Encoding.UTF8.GetString(response);
                    var model = JsonConvert.DeserializeObject<SearchOrderResponse>(json);

                    if (!model.Success)
                    {
                        System.Windows.MessageBox.Show(model.Message);                        
                        return;
                    }

                    // The project id and name come from the order's own Data, so no separate
                    // project lookup is needed.
                    if (model.Data != null)
                    {
                        orderId = model.Data.Id;
                        orderInfo = model.Data.Name;
                        projectInfo = model.Data.ProjectName;
                        projectId = model.Data.ProjectId;
                    }
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show(e.Message);                    
                    return;
                }
            }
        }

        /// <summary>
        /// Returns the companies available to the token, or an empty list when the request fails,
        /// returns nothing or cannot be parsed, each with a message box. Success is not checked, so
        /// a reply with Success false returns whatever Data holds, which may be null.
        /// </summary>
        public List<CompanyInfo> GetCompanies(AutentificateResponse.TokenData token)
        {
            var result = new List<CompanyInfo>();

            using (var wc = new WebClient())
            {
                var data = new NameValueCollection();
                data["token"] = token.Token;
                byte[] response = new byte[0];
                try
                {
                    response = wc.UploadValues(HandlerApiUrl + "GetCompanies", "POST", data);
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show(e.Message);
                    return result;
                }

                if (response == null || response.Length == 0)
                {
                    System.Windows.MessageBox.Show("Server nevrátil odpověď.");
                    return result;
                }

                try
                {
                    var json = Encoding.UTF8.GetString(response);
                    // Data is returned as deserialized; if the JSON text is the literal null,
                    // DeserializeObject returns null and reading Data throws into the catch below.
                    result = JsonConvert.DeserializeObject<SearchCompanyResponse>(json).Data;
                    return result;
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show(e.Message);
                    return result;
                }
            }
        }

        /// <summary>
        /// Resolves a receipt group GUID to an inner space id; 0 is returned after any failure,
        /// each failure shown in a message box.
        /// </summary>
        public int GetInnerSpaceByReceiptGroupGuid(string guid, AutentificateResponse.TokenData token)
        {            
            using (var wc = new WebClient())
            {
                var data = new System.Collections.Specialized.NameValueCollection();
                data["action"] = "SearchInnerSpaceId";
                data["ReceiptGroupGuid"] = guid;
                data["token"] = token.Token;
                byte[] response = new byte[0];
                try
                {
                    response = wc.UploadValues(HandlerApiUrl + "SearchInnerSpaceId", "POST", data);
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show(e.Message);                    
                    return 0;
                }

                if (response == null || response.Length == 0)
                {
                    System.Windows.MessageBox.Show("Server nevrátil odpověď.");                    
                    return 0;
                }

                try
                {
                    var json = Encoding.UTF8.GetString(response);
                    var model = JsonConvert.DeserializeObject<IntResponse>(json);

                    // Success is not checked; a reply without Data yields 0, the int default, the
                    // same value as a failure.
                    return model.Data;
                    
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show(e.Message);                    
                    return 0;
                }
            }
        }

        /// <summary>
        /// Lists the inner spaces of the given company id; any failure yields a new empty list.
        /// Network and empty-body failures show a message box, while parse failures do not.
        /// </summary>
        public List<InnerSpaceItem> GetInnerSpaces(int companyId, AutentificateResponse.TokenData token)
        {
            using (var wc = new WebClient())
            {
                var data = new System.Collections.Specialized.NameValueCollection();
                data["action"] = "GetInnerspacesForCompany";
                data["CompanyId"] = companyId.ToString();
                data["token"] = token.Token;
                byte[] response = new byte[0];
                try
                {
                    response = wc.UploadValues(HandlerApiUrl + "GetInnerspacesForCompany", "POST", data);
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show(e.Message);                    
                    return new List<InnerSpaceItem>();
                }

                if (response == null || response.Length == 0)
                {
                    System.Windows.MessageBox.Show("Server nevrátil odpověď.");                    
                    return new List<InnerSpaceItem>();
                }

                try
                {
                    var json = Encoding.UTF8.GetString(response);
                    var model = JsonConvert.DeserializeObject<ListInnerSpacesResponse>(json);

                    return model.Data;
                }
                catch (Exception)
                {
                    // Parse errors are swallowed here and produce an empty list without notifying
                    // the user.
                    return new List<InnerSpaceItem>();
                }
            }
        }

        /// <summary>
        /// Searches partners of an inner space by text and returns only those flagged IsSupplier;
        /// null signals a failure already shown in a message box, while an empty list means the
        /// search ran but matched no suppliers.
        /// </summary>
        public List<PartnerResponse> GetPartners(int innerSpaceId, string searchedText, AutentificateResponse.TokenData token)
        {
            using (var wc = new WebClient())
            {
                var postData = new System.Collections.Specialized.NameValueCollection();
                postData["action"] = "SearchPartners";
                postData["InnerSpaceId"] = innerSpaceId.ToString();
                postData["Q"] = searchedText;
                postData["token"] = token.Token;
                
                byte[] response = new byte[0];
                try
                {
                    response = wc.UploadValues(HandlerApiUrl + "SearchPartners", "POST", postData);
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show(e.Message);
                    return null;
                }

                if (response == null || response.Length == 0)
                {
                    System.Windows.MessageBox.Show("Server nevrátil odpověď.");
                    return null;
                }

                try
                {
                    var json = Encoding.UTF8.GetString(response);
                    var model = JsonConvert.DeserializeObject<SearchPartnerResponse>(json);

                    // If Data is null, Where throws ArgumentNullException, which the catch turns
                    // into a message box and a null result.
                    return model.Data.Where(p => p.IsSupplier).ToList();
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show(e.Message);
                    return null;
                }
            }
        }       

        /// <summary>
        /// Returns the receipt groups selectable for the token as text/value options, or null after
        /// a failure shown in a message box.
        /// </summary>
        public List<ListOption> GetReceiptGroupsAvailable(AutentificateResponse.TokenData token)
        {
            using (var wc = new WebClient())
            {
                var postData = new System.Collections.Specialized.NameValueCollection();
                postData["action"] = "GetReceiptGroupsAvailable";
                postData["token"] = token.Token;
                byte[] response = new byte[0];
                try
                {
                    response = wc.UploadValues(HandlerApiUrl + "GetReceiptGroupsAvailable", "POST", postData);
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show(e.Message);                    
                    return null;
                }

                if (response == null || response.Length == 0)
                {
                    System.Windows.MessageBox.Show("Server nevrátil odpověď.");                    
                    return null;
                }

                try
                {
                    var json = Encoding.UTF8.GetString(response);
                    var model = JsonConvert.DeserializeObject<ListOptionResponse>(json);

                    return model.Data;
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show(e.Message);                    
                    return null;
                }
            }
        }

        /// <summary>
        /// Sends a scanned receipt and reports through callback in the same way as InsertInvoice.
        /// The sign field holds a random value rather than a hash of the data, and amounts use
        /// invariant culture.
        /// </summary>
        public void InsertReceipt(string pdfBase64Encoded, int pagesCount, DateTime createdDate, string number, string text, string receiptGroupGuid, bool hasProblem, string problemNote, string priceSummary, decimal priceTotal, decimal priceTotalInclVat, int supplierPartnerId, string accountBankNumber, string accountNumberBankCode, Action<bool, string> callback, AutentificateResponse.TokenData token)
        {
            using (var wc = new WebClient())
            {
                var data = new System.Collections.Specialized.NameValueCollection();
                data["action"] = "InsertReceipt";
                data["pdf"] = pdfBase64Encoded;
                // Same limit as InsertInvoice: more than 4,000,000 base64 characters, about
                // 3,000,000 bytes of PDF, are rejected before a request is made.
                if (data["pdf"].Length > 4000000)
                {
                    callback(false, "Nascanovaná data jsou příliš veliká. Server je není schopen zpracovat.");
                    return;
                }
                // The "N" format yields 32 hex digits with no hyphens; a new value is generated on
                // each call.
                data["sign"] = Guid.NewGuid().ToString("N");
                data["ReceiptGroupGuid"] = receiptGroupGuid;
                data["PriceTotal"] = priceTotal.ToString(CultureInfo.InvariantCulture);
                data["PriceTotalInclTaxVat"] = priceTotalInclVat.ToString(CultureInfo.InvariantCulture);
                data["Text"] = text;
                data["HasProblem"] = hasProblem.ToString();
                data["Number"] = number;
                data["PdfTotalPages"] = pagesCount.ToString();
                data["PriceSummary"] = priceSummary;
                data["ProblemNote"] = problemNote;
                // Day and month are not zero-padded here, so the fifth day of the third month is
                // written as "5.3." followed by the four-digit year.
                data["CreatedDate"] = createdDate.ToString("d.M.yyyy", CultureInfo.InvariantCulture);
                data["SupplierPartnerId"] = supplierPartnerId.ToString();
                data["accountBankNumber"] = accountBankNumber;
                data["accountNumberBankCode"] = accountNumberBankCode;
                data["token"] = token.Token;

                

                var response = new byte[0];
                try
                {
                    response = wc.UploadValues(HandlerApiUrl + "InsertReceipt", "POST", data);
                }
                catch (Exception e)
                {
                    callback(false, e.Message);
                    return;
                }

                if (response == null || response.Length == 0)
                {
                    callback(false, "Server nevrátil odpověď.");
                    return;
                }
               
                try
                {
                    var json = Encoding.UTF8.GetString(response);
                    var model = JsonConvert.DeserializeObject<JsonResponse>(json);

                    if (!model.Success)
                    {
                        callback(false, model.Message);
                        return;
                    }

                    callback(true, model.Message);
                }
                catch (Exception e)
                {
                    callback(false, e.Message);
                    return;
                }
            }
        }

        /// <summary>
        /// Posts the partner's name, address, tax ids and single bank account for the given
        /// supplier id. Any parsed reply shows the server message in a message box and returns its
        /// Success flag; network, empty-body and parse failures show the error and return false.
        /// </summary>
        public bool UpdatePartner(PartnerResponse partnerResponse, AutentificateResponse.TokenData token)
        {
            using (var wc = new WebClient())
            {
                var postData = new System.Collections.Specialized.NameValueCollection();
                // A fresh random 32-hex-digit value per call, not derived from the partner data.
                postData["sign"] = Guid.NewGuid().ToString("N");
                postData["action"] = "UpdatePartner";
                postData["supplierId"] = partnerResponse.Id.ToString();
                postData["Company"] = partnerResponse.Name;
                postData["Street"] = partnerResponse.Street;
                postData["City"] = partnerResponse.City;
                postData["Zip"] = partnerResponse.Zip;
                postData["Dic"] = partnerResponse.Dic;
                postData["Ic"] = partnerResponse.Ic;
                postData["BankCode"] = partnerResponse.BankCode;
                postData["BankNumber"] = partnerResponse.BankNumber;
                postData["token"] = token.Token;
                byte[] response = new byte[0];

                try
                {
                    response = wc.UploadValues(HandlerApiUrl + "UpdatePartner", "POST", postData);
                }
                catch (Exception exception)
                {
                    System.Windows.MessageBox.Show(exception.Message);
                    return false;
                }

                if (response == null || response.Length == 0)
                {
                    System.Windows.MessageBox.Show("Server nevrátil odpověď.");
                    return false;
                }

                try
                {
                    var json = Encoding.UTF8.GetString(response);
                    var model = JsonConvert.DeserializeObject<JsonResponse>(json);

                    // The server message is shown on success and on refusal alike, so the user
                    // always sees the server's answer.
                    System.Windows.MessageBox.Show(model.Message);
                    return model.Success;
                }
                catch (Exception exception)
                {
                    System.Windows.MessageBox.Show(exception.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// Creates a partner in the given inner space, sending its accounts as one JSON array
        /// instead of the single BankCode/BankNumber fields. Results are reported as in
        /// UpdatePartner: the server message is shown and Success returned, or false after a
        /// failure.
        /// </summary>
        public bool InsertPartner(int innerSpaceId, PartnerResponse partnerResponse, AutentificateResponse.TokenData token)
        {
            using (var wc = new WebClient())
            {
                var postData = new System.Collections.Specialized.NameValueCollection();
                postData["sign"] = Guid.NewGuid().ToString("N");
                postData["Company"] = partnerResponse.Name;
                postData["Street"] = partnerResponse.Street;
                postData["City"] = partnerResponse.City;
                postData["Zip"] = partnerResponse.Zip;
                postData["Dic"] = partnerResponse.Dic;
                postData["Ic"] = partnerResponse.Ic;                    
                postData["innerSpaceId"] = innerSpaceId.ToString();
                // Reading BankAccounts parses BankAccountsData again, so this re-serializes the
                // parsed list; an empty or whitespace BankAccountsData is sent as "[]".
                postData["BankAccounts"] = Newtonsoft.Json.JsonConvert.SerializeObject(partnerResponse.BankAccounts);
                postData["token"] = token.Token;

                var response = new byte[0];

                try
                {
                    response = wc.UploadValues(HandlerApiUrl + "InsertPartner", "POST", postData);
                }
                catch (Exception exception)
                {
                    System.Windows.MessageBox.Show(exception.Message);
                    return false;
                }

                if (response == null || response.Length == 0)
                {
                    System.Windows.MessageBox.Show("Server nevrátil odpověď.");
                    return false;
                }

                try
                {
                    var json = Encoding.UTF8.GetString(response);
                    var model = JsonConvert.DeserializeObject<JsonResponse>(json);

                    System.Windows.MessageBox.Show(model.Message);
                    return model.Success;
                }
                catch (Exception exception)
                {
                    System.Windows.MessageBox.Show(exception.Message);
                    return false;
                }
            }
        }

        /// <summary>
        /// Fetches prefill data for a company identified by its IC and delivers it through
        /// callback: the parsed Data on success, or null when the IC fails IsIcValid, the request
        /// fails, the body is empty, parsing fails or Success is false. No message box is shown on
        /// this path. ic must not be null, because IsIcValid calls Trim on it first.
        /// </summary>
        public void GetCompanyInfoFromAres(string ic, Action<PartnerPrefillModel> callback, AutentificateResponse.TokenData token)
        {
            // Rejecting malformed IC values locally avoids a round trip; the callback still runs,
            // with null.
            if (!IsIcValid(ic))
            {
                callback(null);
                return;
            }

            using (var wc = new WebClient())
            {
                var data = new System.Collections.Specialized.NameValueCollection();
                data["action"] = "GetCompanyInfoFromAres";
                data["ic"] = ic.Trim();
                data["token"] = token.Token;

                var response = new byte[0];
                try
                {
                    response = wc.UploadValues(HandlerApiUrl + "GetCompanyInfoFromAres", "POST", data);
                }
                catch (Exception)
                {                    
                    callback(null);
                    return;
                }

                if (response == null || response.Length == 0)
                {                    
                    callback(null);
                    return;
                }

                try
                {
                    var json = Encoding.UTF8.GetString(response);
                    // The envelope is parsed once as the base type only to read Success, before
                    // the typed parse below.
                    var model = JsonConvert.DeserializeObject<JsonResponse>(json);

                    if (!model.Success)
                    {
                        callback(null);
                    }
                    else
                    {
                        // The same JSON text is parsed a second time, now into the typed envelope,
                        // to get its Data; Data may be null, and the callback receives it as is.
                        var aresModel = JsonConvert.DeserializeObject<AresResponse>(json);
                        callback(aresModel.Data);
                    }
                }
                catch (Exception)
                {
                    callback(null);
                    return;
                }
            }
        }

        /// <summary>
        /// Asks whether an invoice with this evidence number already exists for the supplier in the
        /// inner space. The nullable result has three states: true or false from the server's Data,
        /// or null when the check could not be completed, which is also shown in a message box.
        /// </summary>
        public bool? InvoiceDuplicityExists(string number, int supplierPartnerId,int innerSpaceId,AutentificateResponse.TokenData token)
        {
            using (var wc = new WebClient())
            {
                var data = new System.Collections.Specialized.NameValueCollection();
                data["action"] = "CheckInvoiceIsDuplicate";
                data["evindenceNumber"] = number;
                data["supplierId"] = supplierPartnerId.ToString();
                data["InnerSpaceIds"] = innerSpaceId.ToString();	
                data["token"] = token.Token;                
                var response = new byte[0];
                try
                {
                    response = wc.UploadValues(HandlerApiUrl + "CheckInvoiceIsDuplicate", "POST", data);
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show(e.Message);                    
                    return null;
                }

                if (response == null || response.Length == 0)
                {
                    System.Windows.MessageBox.Show("Server nevrátil odpověď.");                    
                    return null;
                }

                try
                {
                    var json = Encoding.UTF8.GetString(response);
                    var model = JsonConvert.DeserializeObject<BoolResponse>(json);

                    // Success is not checked; a reply without Data yields false, so only null
                    // reliably signals a failed check.
                    return model.Data;

                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show(e.Message);                    
                    return null;
                }
            }
        }

        /// <summary>
        /// Hashes the UTF-8 bytes of rawData with SHA-512 and returns the 64-byte digest as 128
        /// lowercase hex characters.
        /// </summary>
        private static string ComputeSha512Hash(string rawData)
        {
            using (SHA512 sha512 = SHA512.Create())
            {
                byte[] bytes = sha512.ComputeHash(Encoding.UTF8.GetBytes(rawData));
                var builder = new StringBuilder();
                for (int i = 0; i < bytes.Length; i++)
                {
                    // "x2" writes each byte as exactly two lowercase hex digits, e.g. 10 becomes
                    // "0a", so the output length is always twice the digest length.
                    builder.Append(bytes[i].ToString("x2"));
                }
                return builder.ToString();
            }
        }

        /// <summary>
        /// Exchanges a user name and password for a TokenData that the other methods expect. It
        /// returns true with the token and an empty errorMessage on Success, and false with a null
        /// token otherwise. errorMessage carries the server or parse message for the caller, while
        /// network and empty-body failures only show a message box and leave errorMessage empty.
        /// </summary>
        public bool Autentificate(string userName, string password, out string errorMessage, out AutentificateResponse.TokenData token)
        {
            using (var wc = new WebClient())
            {
                var data = new System.Collections.Specialized.NameValueCollection();
                data["userName"] = userName;
                data["password"] = password;

                var response = new byte[0];
                try
                {
                    response = wc.UploadValues(HandlerApiUrl + "Autentificate", "POST", data);
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show(e.Message);
                    // On transport failures the message goes to the user directly, so errorMessage
                    // is left empty rather than repeating it.
                    errorMessage = "";
                    token = null;
                    return false;
                }

                if (response == null || response.Length == 0)
                {
                    System.Windows.MessageBox.Show("Server nevrátil odpověď.");
                    errorMessage = "";
                    token = null;
                    return false;
                }

                try
                {
                    var json = Encoding.UTF8.GetString(response);
                    var model = JsonConvert.DeserializeObject<AutentificateResponse>(json);

                    if (model.Success)
                    {
                        errorMessage = "";
                        token = model.Data;
                        return true;
                    }

                    // A refused login returns the server's message to the caller without showing a
                    // message box.
                    errorMessage = model.Message;
                    token = null;
                    return false;
                }
                catch (Exception e)
                {
                    System.Windows.MessageBox.Show(e.Message);
                    // A parse failure is both shown to the user and returned in errorMessage.
                    errorMessage = e.Message;
                    token = null;
                    return false;
                }
            }
        }

        /// <summary>
        /// Accepts an IC only if, after trimming, it has exactly 8 characters that int.TryParse
        /// accepts: "12345678" and " 12345678 " pass, while "1234567" (7 characters) and "1234567A"
        /// fail. A null argument throws at the Trim call.
        /// </summary>
        public static bool IsIcValid(string ic)
        {
            ic = ic.Trim();

            if (ic.Length != 8) return false;

            // The parsed value is discarded; only the format check matters, and the caller trims
            // the value again before sending it.
            if (!int.TryParse(ic, out _)) return false;

            return true;
        }

    }



    /// <summary>
    /// Common reply envelope; every endpoint reply is read first through these two fields, and
    /// subclasses add a typed Data property for their payload.
    /// </summary>
    public class JsonResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// Reply of the Autentificate endpoint; its Data is the token object that the other calls
    /// receive as a parameter.
    /// </summary>
    public class AutentificateResponse : JsonResponse
    {
        public TokenData Data { get; set; }

        /// <summary>
        /// Token is the string posted as the "token" field by the other requests.
        /// </summary>
        public class TokenData
        {
            public string Token { get; set; }
            public String Name { get; set; }
        }
    }

    public class SearchCompanyResponse : JsonResponse
    {
        public List<CompanyInfo> Data { get; set; }
    }

    public class SearchPartnerResponse : JsonResponse
    {
        public List<PartnerResponse> Data { get; set; }
    }

    public class SearchOrderResponse : JsonResponse
    {
        public OrderResponse Data { get; set; }
    }

    public class IntResponse : JsonResponse
    {
        public int Data { get; set; }
    }

    public class BoolResponse : JsonResponse
    {
        public bool Data { get; set; }
    }

    public class SearchProjectResponse : JsonResponse
    {
        public KeyValueObject Data { get; set; }
    }

    public class ListOptionResponse : JsonResponse
    {
        public List<ListOption> Data { get; set; }
    }

    /// <summary>
    /// Declares Data as a public field, which Newtonsoft.Json fills just as it fills the properties
    /// of the other envelopes.
    /// </summary>
    public class ProjectsResponse : JsonResponse
    {
        public KeyValueObject[] Data;
    }

    public class ListInnerSpacesResponse : JsonResponse
    {
        public List<InnerSpaceItem> Data { get; set; }
    }

    public class InnerSpaceItem
    {
        public int Id { get; set; }
        public String Name { get; set; }

        public bool IncomingInvoiceUseArrivalDate { get; set; }
    }

    public class ListOption
    {
        public string Text { get; set; }
        public string Value { get; set; }
    }

    public class OrderResponse : KeyValueObject
    {
        public int ProjectId { get; set; }
        public string ProjectName { get; set; }
    }

    public class KeyValueObject
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class CompanyInfo
    {
        public string Name { get; set; }
        public int Id { get; set; }
    }

    /// <summary>
    /// Partner record used both to read search results and to build update and insert requests.
    /// </summary>
    public class PartnerResponse
	{
		public int Id { get; set; }

		public string Name { get; set; }
		public string Street { get; set; }
		public string City { get; set; }
		public string Zip { get; set; }
		public string Country { get; set; }
		public string Ic { get; set; }
		public string Dic { get; set; }
		public string Note { get; set; }
		public bool IsActive { get; set; }
		public bool IsCustomer { get; set; }
		public bool IsSupplier { get; set; }
		public string BankNumber { get; set; }
		public string BankCode { get; set; }

        public bool? PayerOfVat { get; set; }
        public string BankAccountsData { get; set; }

        /// <summary>
        /// Excluded from JSON so that only the BankAccountsData string travels; the getter parses
        /// that string on every read and returns a new list, so changes made to a returned list are
        /// not kept unless the list is assigned back through the setter.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public List<BankAccountSimple> BankAccounts
        {
            get
            {
                // Empty or whitespace data yields an empty list rather than null, so callers can
                // enumerate it without a check.
                if (String.IsNullOrWhiteSpace(BankAccountsData))
                {
                    return new List<BankAccountSimple>();
                }

                return JsonConvert.DeserializeObject<List<BankAccountSimple>>(BankAccountsData);
            }
            set
            {
                // Stores the list as JSON text; assigning null stores the text "null", which the
                // getter then reads back as null rather than as an empty list.
                BankAccountsData = JsonConvert.SerializeObject(value);
            }
        }

		/// <summary>
		/// One bank account entry inside the BankAccountsData JSON array.
		/// </summary>
		public class BankAccountSimple
		{
			public string BankNumber { get; set; }
			public string BankCode { get; set; }
		}
	}

    public class AresResponse : JsonResponse
    {
        public PartnerPrefillModel Data { get; set; }
    }

    public class PartnerPrefillModel
    {
        public AresCompanyModel AresCompanyModel { get; set; }
        public CompanyVatPayerReliability CompanyVatPayerReliability { get; set; }
    }

    public class AresCompanyModel
    {                
        public string Ic { get; set; }
        public string Dic { get; set; }        
        public string Firma { get; set; }        
        public string Ulice { get; set; }              
        public string Mesto { get; set; }
		public string Psc { get; set; }

        public string Stat { get; set; }
    }

    /// <summary>
    /// VAT payer reliability data returned inside the prefill model from GetCompanyInfoFromAres.
    /// </summary>
    public class CompanyVatPayerReliability
    {
        /// <summary>
        /// Starting with an empty list means CompanyAccounts is not null when the JSON omits that
        /// property.
        /// </summary>
        public CompanyVatPayerReliability()
        {
            CompanyAccounts = new List<CompanyVatPayerReliabilityAccount>();
        }

       

        public bool IsUnreliablePayer { get; set; }
        public DateTime? UnreliablePayerPublishDate { get; set; }
        public string TaxOfficeNumber { get; set; }
        public List<CompanyVatPayerReliabilityAccount> CompanyAccounts { get; set; }
    }

    public class CompanyVatPayerReliabilityAccount
    {
        public string AccountNumber { get; set; }
        public string BankCode { get; set; }
    }

}
