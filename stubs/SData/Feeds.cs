// Stand-in for the accounts package's SData client library: the feed entries and feeds that
// sdatainvoice.cs fills, with only the properties it reads and writes.
using System;
using Sage.Common.Syndication;

namespace Sage.Integration.Accounts50.SDOAdapter.Feeds
{
    public class tradingAccountFeedEntry
    {
        public Guid UUID { get; set; }
    }

    public class commodityFeedEntry
    {
        public Guid UUID { get; set; }
    }

    public class bankAccountCustomerFeedEntry
    {
        public Guid UUID { get; set; }
    }

    public class taxCodeFeedEntry
    {
        public string reference { get; set; }
    }

    public class financialAccountFeedEntry
    {
    }

    public class salesInvoiceLineFeedEntry
    {
        public string type { get; set; }
        public string reference { get; set; }
        public decimal quantity { get; set; }
        public decimal actualPrice { get; set; }
        public decimal netTotal { get; set; }
        public decimal taxTotal { get; set; }
        public decimal grossTotal { get; set; }
        public decimal discountTotal { get; set; }
        public decimal invoiceLineDiscountAmount { get; set; }
        public taxCodeFeed taxCodes { get; set; }
        public commodityFeedEntry commodity { get; set; }
    }

    public class salesCreditLineFeedEntry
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

    public class salesInvoiceFeedEntry
    {
        public string reference { get; set; }
        public string reference2 { get; set; }
        public DateTime date { get; set; }
        public DateTime taxDate { get; set; }
        public string currency { get; set; }
        public decimal settlementDiscountAmount { get; set; }
        public decimal invoiceDiscountAmount { get; set; }
        public tradingAccountFeedEntry tradingAccount { get; set; }
        public salesInvoiceLineFeed salesInvoiceLines { get; set; }
        public receiptFeed receipts { get; set; }
        public financialAccountFeed financialAccounts { get; set; }
    }

    public class salesCreditFeedEntry
    {
        public string reference2 { get; set; }
        public DateTime date { get; set; }
        public DateTime taxDate { get; set; }
        public string currency { get; set; }
        public decimal settlementDiscountAmount { get; set; }
        public decimal invoiceDiscountAmount { get; set; }
        public tradingAccountFeedEntry tradingAccount { get; set; }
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
