// Stand-in for the accounts package's SData client library: the feed entries and feeds that
// sdatainvoice.cs fills, with only the properties it reads and writes.
using System;
using Sage.Common.Syndication;

namespace Sage.Integration.Accounts50.SDOAdapter.Feeds
{
    /// <summary>
    /// An entry that stands for a resource of the service, known by its UUID.
    /// </summary>
    public class resourceFeedEntry
    {
        public Guid UUID { get; set; }
    }

    public class tradingAccountFeedEntry : resourceFeedEntry
    {
    }

    public class commodityFeedEntry : resourceFeedEntry
    {
    }

    public class bankAccountCustomerFeedEntry : resourceFeedEntry
    {
    }

    public class taxCodeFeedEntry
    {
        public string reference { get; set; }
    }

    public class financialAccountFeedEntry
    {
    }

    /// <summary>
    /// What the lines of invoices and credit notes share.
    /// </summary>
    public class salesLineFeedEntry
    {
        public string type { get; set; }
        public decimal quantity { get; set; }
        public decimal actualPrice { get; set; }
        public decimal netTotal { get; set; }
        public decimal taxTotal { get; set; }
        public decimal grossTotal { get; set; }
        public decimal invoiceLineDiscountAmount { get; set; }
        public commodityFeedEntry commodity { get; set; }
    }

    public class salesInvoiceLineFeedEntry : salesLineFeedEntry
    {
        public string reference { get; set; }
        public decimal discountTotal { get; set; }
        public taxCodeFeed taxCodes { get; set; }
    }

    public class salesCreditLineFeedEntry : salesLineFeedEntry
    {
    }

    public class receiptFeedEntry
    {
        public string type { get; set; }
        public string reference { get; set; }
        public string reference2 { get; set; }
        public DateTime date { get; set; }
        public string currency { get; set; }
        public decimal grossTotal { get; set; }
        public tradingAccountFeedEntry tradingAccount { get; set; }
        public bankAccountCustomerFeedEntry bankAccount { get; set; }
    }

    /// <summary>
    /// What the heads of invoices and credit notes share.
    /// </summary>
    public class salesDocumentFeedEntry
    {
        public string reference2 { get; set; }
        public DateTime date { get; set; }
        public DateTime taxDate { get; set; }
        public string currency { get; set; }
        public decimal settlementDiscountAmount { get; set; }
        public decimal invoiceDiscountAmount { get; set; }
        public tradingAccountFeedEntry tradingAccount { get; set; }
    }

    public class salesInvoiceFeedEntry : salesDocumentFeedEntry
    {
        public string reference { get; set; }
        public salesInvoiceLineFeed salesInvoiceLines { get; set; }
        public receiptFeed receipts { get; set; }
        public financialAccountFeed financialAccounts { get; set; }
    }

    public class salesCreditFeedEntry : salesDocumentFeedEntry
    {
        public salesCreditLineFeed salesCreditLines { get; set; }
    }

    public class salesInvoiceLineFeed : Feed<salesInvoiceLineFeedEntry>
    {
    }

    public class salesCreditLineFeed : Feed<salesCreditLineFeedEntry>
    {
    }

    public class receiptFeed : Feed<receiptFeedEntry>
    {
    }

    public class taxCodeFeed : Feed<taxCodeFeedEntry>
    {
    }

    public class financialAccountFeed : Feed<financialAccountFeedEntry>
    {
    }
}
