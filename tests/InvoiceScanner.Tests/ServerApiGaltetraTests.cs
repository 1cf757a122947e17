/*
 * Pins two rules of the server API data. IsIcValid accepts eight digits with surrounding spaces
 * and rejects short or non-numeric input. A PartnerResponse serializes its bank accounts under a
 * key other than BankAccounts, yet reads them back intact.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Xunit;

namespace Renmeno.InvoiceScanner.Tests
{
    public class ServerApiGaltetraTests
    {
        [Theory]
        [InlineData(" 12345678 ", true)]
        [InlineData("1234567", false)]
        [InlineData("1234567a", false)]
        public void IsIcValidWantsEightDigits(string ic, bool valid)
        {
            Assert.Equal(valid, ServerApiGaltetra.IsIcValid(ic));
        }

        [Fact]
        public void PartnerBankAccountsTravelAsBankAccountsData()
        {
            var partner = new PartnerResponse
            {
                BankAccounts = new List<PartnerResponse.BankAccountSimple> { new PartnerResponse.BankAccountSimple { BankNumber = "19-123457", BankCode = "0100" } }
            };

            var json = JsonConvert.SerializeObject(partner);
            // The quotes make this match only a key named exactly BankAccounts, so a key such as
            // BankAccountsData still passes.
            Assert.DoesNotContain("\"BankAccounts\"", json);
            var account = Assert.Single(JsonConvert.DeserializeObject<PartnerResponse>(json).BankAccounts);
            Assert.Equal("19-123457", account.BankNumber);
            Assert.Equal("0100", account.BankCode);
            // A new PartnerResponse starts with an empty list rather than null.
            Assert.Empty(new PartnerResponse().BankAccounts);
        }
    }
}
