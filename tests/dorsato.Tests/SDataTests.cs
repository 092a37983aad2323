/*
 * End-to-end tests that post sdatainvoice documents to the SData service on port 5493. They read
 * back the XML files the service writes into Folder. Each test uses a fresh random reference, so
 * files left by earlier runs do not interfere. Posted finds the file by its reference2 element,
 * which carries the value set as sale.reference. UUID lookups go through sdatainvoice.getuuid
 * against the same service, so the service must be running.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using dorsato;
using Xunit;

namespace dorsato.Tests
{
    /// <summary>
    /// Posts through the SData stand-in service (stubs/sdata_service.py), which keeps each posted
    /// document in a folder.
    /// </summary>
    public class SDataTests
    {
        /// <summary>
        /// Query strings are appended to this base, with spaces URL-encoded as %20.
        /// </summary>
        private const string Lookup = "http://localhost:5493/sdata/accounts50/GCRM/-/";

        private static readonly string Folder = Environment.GetEnvironmentVariable("DORSATO_SDATA_DIR") ?? "/tmp/dorsato-sdata";

        /// <summary>
        /// Files are named by resource prefix. Single fails the test when the reference is in no
        /// file or in several, so a duplicate post is caught too.
        /// </summary>
        private static XElement Posted(string resource, string reference)
        {
            return Directory.GetFiles(Folder, resource + "-*.xml")
                .Select(file => XDocument.Load(file).Root)
                .Single(entry => (string)entry.Element("reference2") == reference);
        }

        /// <summary>
        /// Parsing with the invariant culture reads "0.50" the same on any machine locale. The
        /// result keeps the XML order, which is the order the lines or payments were added.
        /// </summary>
        private static decimal[] Values(XElement feed, string name)
        {
            return feed.Element("Entries").Elements()
                .Select(entry => decimal.Parse(entry.Element(name).Value, CultureInfo.InvariantCulture)).ToArray();
        }

        /// <summary>
        /// custid must be set before addcust. The first line's 0.25 per unit over 2 units is
        /// expected back as discountTotal 0.50. The second line has no discount.
        /// </summary>
        private static sdatainvoice TwoLineSale(string reference)
        {
            sdatainvoice sale = new sdatainvoice();
            sale.custid = "ABB001";
            sale.reference = reference;
            sale.addcust();
            sale.additem("SCR4X40", 2, 8.50, 17.00, 3.40, 20.40, 0.25);
            sale.additem("PLUG6", 1, 2.10, 2.10, 0.42, 2.52, 0);
            return sale;
        }

        [Fact]
        public void Invoice_is_posted_with_its_lines_and_payments_on_the_account()
        {
            string reference = "I" + Guid.NewGuid().ToString("N").Substring(0, 8);
            sdatainvoice sale = TwoLineSale(reference);
            sale.cashvalue = 10;
            sale.ccvalue = 12.92;

            sale.createinvoice();

            XElement invoice = Posted("salesinvoices", reference);
            Guid account = sdatainvoice.getuuid(Lookup + "tradingAccounts?format=json&where=reference%20eq%20'ABB001'");
            Assert.NotEqual(Guid.Empty, account);
            Assert.Equal(account, Guid.Parse(invoice.Element("tradingAccount").Element("UUID").Value));
            Assert.Equal(new[] { 2m, 1m }, Values(invoice.Element("salesInvoiceLines"), "quantity"));
            Assert.Equal(new[] { 0.50m, 0m }, Values(invoice.Element("salesInvoiceLines"), "discountTotal"));
            // Cash 10 plus card 12.92 equals the gross 20.40 + 2.52 = 22.92. The receipts are
            // expected as negatives, card first.
            Assert.Equal(new[] { -12.92m, -10m }, Values(invoice.Element("receipts"), "grossTotal"));
            Assert.All(invoice.Element("receipts").Element("Entries").Elements(),
                receipt => Assert.Equal(account, Guid.Parse(receipt.Element("tradingAccount").Element("UUID").Value)));
        }

        [Fact]
        public void A_failed_lookup_throws_rather_than_giving_an_empty_reference()
        {
            // A failing lookup must throw a WebException instead of returning Guid.Empty.
            Assert.ThrowsAny<WebException>(() => sdatainvoice.getuuid(Lookup + "customers?format=json"));
        }

        [Fact]
        public void Credit_note_copies_the_invoice_lines_and_goes_to_sales_credits()
        {
            string reference = "C" + Guid.NewGuid().ToString("N").Substring(0, 8);
            sdatainvoice sale = TwoLineSale(reference);
            sale.isCreditnote = true;

            sale.createinvoice();

            XElement credit = Posted("salescredits", reference);
            // The credit note must not also appear among the posted invoices.
            Assert.DoesNotContain(Directory.GetFiles(Folder, "salesinvoices-*.xml"),
                file => (string)XDocument.Load(file).Root.Element("reference2") == reference);
            XElement lines = credit.Element("salesCreditLines");
            Assert.Equal(new[] { 2m, 1m }, Values(lines, "quantity"));
            Assert.Equal(new[] { 17.00m, 2.10m }, Values(lines, "netTotal"));
            Assert.Equal(new[] { 3.40m, 0.42m }, Values(lines, "taxTotal"));
            Assert.Equal(new[] { 20.40m, 2.52m }, Values(lines, "grossTotal"));
            // The first credit line must reference the same commodity UUID that a lookup of
            // SCR4X40 returns.
            Guid screws = sdatainvoice.getuuid(Lookup + "commodities?where=reference%20eq%20'SCR4X40'&format=json");
            Assert.NotEqual(Guid.Empty, screws);
            Assert.Equal(screws, Guid.Parse(lines.Element("Entries").Elements().First().Element("commodity").Element("UUID").Value));
        }
    }
}
