// Stand-in for the invoice server behind ServerApiGaltetra; it is not the real server.
// POST /scannerapi/{name} answers {Success, Message, Data}; the data is kept in memory, seeded from seed.json.
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Http.Features;

var builder = WebApplication.CreateBuilder(args);
builder.Services.Configure<FormOptions>(options => options.ValueLengthLimit = int.MaxValue);
var app = builder.Build();

var data = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")))!.AsObject();
var tokens = new Dictionary<string, JsonNode>();
var invoices = new List<Dictionary<string, string>>();
var receipts = new List<Dictionary<string, string>>();

JsonArray Items(string name) => data[name]!.AsArray();
IEnumerable<JsonNode> Where(string name, string field, string value) => Items(name).Where(item => item![field]?.ToString() == value)!;
JsonArray Copy(IEnumerable<JsonNode> items) => new JsonArray(items.Select(item => item.DeepClone()).ToArray());
JsonObject Answer(bool success, string message, JsonNode? result = null)
{
    var answer = new JsonObject { ["Success"] = success, ["Message"] = message };
    if (result != null)
    {
        answer["Data"] = result;
    }
    return answer;
}
JsonObject Found(JsonNode? item, string notFound) => item == null ? Answer(false, notFound) : Answer(true, "", item.DeepClone());

JsonObject? Handle(string name, IFormCollection form)
{
    string F(string key) => form[key].ToString();
    if (name == "Autentificate")
    {
        var user = Items("Users").FirstOrDefault(u => u!["UserName"]!.ToString() == F("userName") && u["Password"]!.ToString() == F("password"));
        if (user == null)
        {
            return Answer(false, "Neplatné uživatelské jméno nebo heslo.");
        }
        var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
        tokens[token] = user;
        return Answer(true, "", new JsonObject { ["Token"] = token, ["Name"] = user["Name"]!.ToString() });
    }
    if (!tokens.ContainsKey(F("token")))
    {
        return Answer(false, "Neplatný token, přihlaste se znovu.");
    }

    switch (name)
    {
        case "GetCompanies":
            return Answer(true, "", Copy(Items("Companies")!));
        case "GetInnerspacesForCompany":
            return Answer(true, "", Copy(Where("InnerSpaces", "CompanyId", F("CompanyId"))));
        case "SearchPartners":
            return Answer(true, "", Copy(Where("Partners", "InnerSpaceId", F("InnerSpaceId")).Where(p =>
                p["Name"]!.ToString().Contains(F("Q"), StringComparison.CurrentCultureIgnoreCase) || p["Ic"]!.ToString().Contains(F("Q")))));
        case "InsertPartner":
            if (F("Company") == "")
            {
                return Answer(false, "Vyplňte název firmy.");
            }
            Items("Partners").Add(new JsonObject
            {
                ["Id"] = Items("Partners").Max(p => (int)p!["Id"]!) + 1, ["InnerSpaceId"] = int.Parse(F("innerSpaceId")),
                ["Name"] = F("Company"), ["Street"] = F("Street"), ["City"] = F("City"), ["Zip"] = F("Zip"), ["Ic"] = F("Ic"), ["Dic"] = F("Dic"),
                ["IsActive"] = true, ["IsSupplier"] = true, ["BankAccountsData"] = F("BankAccounts")
            });
            return Answer(true, "Partner " + F("Company") + " byl založen.");
        case "UpdatePartner":
            var partner = Where("Partners", "Id", F("supplierId")).FirstOrDefault();
            if (partner == null)
            {
                return Answer(false, "Partner nebyl nalezen.");
            }
            foreach (var (field, key) in new[] { ("Name", "Company"), ("Street", "Street"), ("City", "City"), ("Zip", "Zip"), ("Ic", "Ic"), ("Dic", "Dic"), ("BankNumber", "BankNumber"), ("BankCode", "BankCode") })
            {
                partner[field] = F(key);
            }
            var accounts = JsonNode.Parse(partner["BankAccountsData"]?.ToString() is { Length: > 0 } stored ? stored : "[]")!.AsArray();
            if (F("BankNumber") != "" && !accounts.Any(a => a!["BankNumber"]?.ToString() == F("BankNumber") && a["BankCode"]?.ToString() == F("BankCode")))
            {
                accounts.Add(new JsonObject { ["BankNumber"] = F("BankNumber"), ["BankCode"] = F("BankCode") });
                partner["BankAccountsData"] = accounts.ToJsonString();
            }
            return Answer(true, "Partner " + F("Company") + " byl upraven.");
        case "GetCompanyInfoFromAres":
            return Found(Items("Ares").FirstOrDefault(a => a!["AresCompanyModel"]!["Ic"]!.ToString() == F("ic")), "Subjekt nebyl v registru nalezen.");
        case "searchProject":
            return Found(Where("Projects", "CompanyId", F("companyId")).FirstOrDefault(p => p["Number"]!.ToString() == F("projectId")), "Projekt nebyl nalezen.");
        case "searchorder":
            return Found(Where("Orders", "CompanyId", F("companyId")).FirstOrDefault(o => o["Number"]!.ToString() == F("orderId")), "Zakázka nebyla nalezena.");
        case "CheckInvoiceIsDuplicate":
            return Answer(true, "", invoices.Any(i => i["evindenceNumber"] == F("evindenceNumber") && i["supplierId"] == F("supplierId") && i["InnerSpaceId"] == F("InnerSpaceIds")));
        case "insertInvoice":
            var signed = string.Concat(new[] { "pdf", "evindenceNumber", "variableNumber", "specificNumber", "constantNumber", "createdDate", "taxSupplyDate", "dueDate", "invoiceText", "invoiceValues",
                "orderId", "projectId", "pages", "typeId", "invoiceTotal", "supplierId", "InnerSpaceId", "hasProblem", "problemDescription", "currencyCode", "companyId" }.Select(F)) + data["Sign"];
            if (Convert.ToHexStringLower(SHA512.HashData(Encoding.UTF8.GetBytes(signed))) != F("sign"))
            {
                return Answer(false, "Neplatný podpis faktury.");
            }
            invoices.Add(form.ToDictionary(f => f.Key, f => f.Value.ToString()));
            return Answer(true, "Faktura " + F("evindenceNumber") + " byla přijata.");
        case "GetReceiptGroupsAvailable":
            return Answer(true, "", Copy(Items("ReceiptGroups")!));
        case "SearchInnerSpaceId":
            return Found(Where("ReceiptGroups", "Value", F("ReceiptGroupGuid")).FirstOrDefault()?["InnerSpaceId"], "Skupina účtenek nebyla nalezena.");
        case "InsertReceipt":
            if (!Where("ReceiptGroups", "Value", F("ReceiptGroupGuid")).Any())
            {
                return Answer(false, "Skupina účtenek nebyla nalezena.");
            }
            receipts.Add(form.ToDictionary(f => f.Key, f => f.Value.ToString()));
            return Answer(true, "Účtenka " + F("Number") + " byla přijata.");
        default:
            return null;
    }
}

app.MapPost("/scannerapi/{name}", async (string name, HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    lock (data)
    {
        var answer = Handle(name, form);
        return answer == null ? Results.NotFound() : Results.Content(answer.ToJsonString(), "application/json", Encoding.UTF8);
    }
});

app.MapGet("/scannerapi/OrderPreview", (string orderId) =>
{
    lock (data)
    {
        var order = Where("Orders", "Id", orderId).FirstOrDefault();
        return order == null ? Results.NotFound() : Results.Content("<html><body><h1>Zakázka " + WebUtility.HtmlEncode(order["Number"]!.ToString()) + "</h1><p>"
            + WebUtility.HtmlEncode(order["Name"]!.ToString()) + "</p><p>Projekt: " + WebUtility.HtmlEncode(order["ProjectName"]!.ToString()) + "</p></body></html>", "text/html", Encoding.UTF8);
    }
});

app.Run();
