using System;
using System.Text;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using Sage.Integration.Accounts50.SDOAdapter.Feeds;
using Sage.Integration.Client;
using Sage.Common.Syndication;
using System.IO;


namespace dorsato
{
    class sdatainvoice
    {
        public string sageuser { get; set; }
        public string sagepwd { get; set; }

        public salesInvoiceFeedEntry invoice { get; set; }
        public salesCreditFeedEntry credit { get; set; }

        public tradingAccountFeedEntry account { get; set; }
        public string custid { get; set; }

        public string reference { get; set; }
        public double invoiceDiscount { get; set; }
        public double invoiceSettlement { get; set; }
        public Int32 invoiceSettlementDays { get; set; }
        public Boolean isCreditnote { get; set; }

        public Double chqvalue { get; set; }
        public string chqref { get; set; }

        public Double ccvalue { get; set; }
        public string ccref { get; set; }

        public Double cashvalue { get; set; }

        // quote a value for use inside an SData where clause
        private static string sdataliteral(string value)
        {
            // Quotes are doubled so the value stays inside the SData string literal, and the
            // result is then URL-escaped. For example O'Neil becomes O''Neil and then O%27%27Neil.
            // A null value becomes an empty literal.
            return Uri.EscapeDataString((value ?? "").Replace("'", "''"));
        }

        public static Guid getuuid(string strURL)
        {

            // Stays at the default Guid unless a resource is read, so a lookup that finds nothing
            // returns this value. A lookup that fails throws to the caller.
            Guid resultuuid = new Guid();

            try
            {
                Console.WriteLine("\n\nGoing to get a UUID");
                // Create a new WebRequest object.

                // Format the request for the user id
                WebRequest wrGETURL;
                wrGETURL = WebRequest.Create(strURL);
                wrGETURL.Credentials = new NetworkCredential(Globals.sageuser, Globals.sagepwd);

                // Make the request and get the response
                WebResponse response = wrGETURL.GetResponse();
                Stream jsonStream = response.GetResponseStream();
                Encoding encode = System.Text.Encoding.GetEncoding("utf-8");

                // Pipe the stream to a higher level stream reader with the required encoding format. 
                StreamReader jsonResponse = new StreamReader(jsonStream, encode);
                string strStream = jsonResponse.ReadToEnd();

                // the response has $ signs everywhere, which isn't allowed in JSON labels 
                // it never came across as an escape characters....
                strStream = strStream.Replace("$", "");

                // then it needs to be given back as a memorystream mPN
                byte[] data = System.Text.Encoding.ASCII.GetBytes(strStream);
                MemoryStream mPN = new MemoryStream(data);

                jsonResponse.Close();
                Console.WriteLine("UUID web Download complete");

                // Deserialise the response to read the resource UUIDs
                DataContractJsonSerializer jsonSerialiserRaw = new DataContractJsonSerializer(typeof(RootObject));
                RootObject uoffset = (RootObject)jsonSerialiserRaw.ReadObject(mPN);

                // When more than one resource matches the where clause, the last one read is the
                // UUID returned.
                foreach (Resources u in uoffset.resources)
                {
                    Console.WriteLine("UUID {0}\n", u.uuid.ToString());

                    // and return the GUID
                    resultuuid = u.uuid;
                }

                // make sure the connection is closed
                response.Close();

            }
            catch (Exception e)
            {
                // The exception is written to the console and passed on, so no document is posted
                // with an empty account, commodity or bank reference.
                Console.WriteLine(e.ToString());
                throw;
            }

            return (resultuuid);


        }


        /// <summary>
        /// Only uuid is bound. Other members of each resource are ignored by the serializer.
        /// </summary>
        [DataContract]
        public class Resources
        {
            [DataMember]
            public Guid uuid { get; set; }
        }

        [DataContract]
        public class RootObject
        {
            [DataMember]
            public Resources[] resources { get; set; }
            [DataMember]
            public string descriptor { get; set; }

        }



        /// <summary>
        /// The line and receipt feeds are created up front so additem and createpayment can add
        /// entries without null checks.
        /// </summary>
        public sdatainvoice()
        {
            // create the new entries
            this.invoice = new salesInvoiceFeedEntry();
            this.credit = new salesCreditFeedEntry();
            this.account = new tradingAccountFeedEntry();
            this.invoice.salesInvoiceLines = new salesInvoiceLineFeed();
            this.invoice.receipts = new receiptFeed();
            this.credit.salesCreditLines = new salesCreditLineFeed();
        }

        /// <summary>
        /// Must run before createpayment and createinvoice, because receipts and the credit note
        /// share this account object and read its UUID.
        /// </summary>
        public void addcust()
        {
            // Get the customer UUID
            account.UUID = getuuid(@"http://localhost:5493/sdata/accounts50/GCRM/-/tradingAccounts?format=json&where=reference%20eq%20'" + sdataliteral(custid) + "'");

            // This is a shared reference, so a later change to account is seen by the invoice,
            // every receipt and the credit note.
            invoice.tradingAccount = account;
        }

        public void additem(string itemCode,Double quantity,Double unitprice, Double netTotal, Double taxTotal, Double grossTotal, Double discount)
        {

    
            Console.WriteLine("Adding invoice line for iteam {0}\n", itemCode);

            // new Invoice Line. We don't want to use the Invoice object itself as that 
            // create a line that isn't correctly formatted anyway

            salesInvoiceLineFeedEntry sildata = new salesInvoiceLineFeedEntry();

            sildata.quantity = (Decimal)quantity;
            sildata.netTotal = (Decimal)netTotal;

            // add the tax code
            taxCodeFeedEntry t = new taxCodeFeedEntry();
 
            // Every line is posted with tax code T1 whatever the item.
            t.reference = @"T1";

            sildata.taxCodes = new taxCodeFeed();
            sildata.taxCodes.Entries.Add(t);
  
            // finish off the line
            sildata.taxTotal = (Decimal)taxTotal;
            sildata.grossTotal = (Decimal)grossTotal;
            // Here discount is taken as a per-unit amount. For example 0.50 off each of 3 units
            // gives a discountTotal of 1.50.
            sildata.discountTotal = (Decimal)discount * (Decimal)quantity;
            sildata.invoiceLineDiscountAmount = (Decimal)discount;



            sildata.actualPrice = (Decimal)unitprice;
            // add the commodity
            sildata.commodity = new commodityFeedEntry();

            // Get the commodity UUID
            String iURL1 = @"http://localhost:5493/sdata/accounts50/GCRM/-/commodities?where=reference%20eq%20'" + sdataliteral(itemCode) + "'&format=json";

            // The type is set before the lookup so the line is fully formed even if the commodity
            // lookup fails.
            sildata.type = "Standard";
            sildata.commodity.UUID = getuuid(iURL1);

            // add this line to the invoice
            invoice.salesInvoiceLines.Entries.Add(sildata);

    

        }



        /// <summary>
        /// The payment is passed as a positive amount and stored negated on the receipt.
        /// </summary>
        public void createpayment(Double payment, string payref,string bankcode)
        {

            receiptFeedEntry receipt = new receiptFeedEntry();
            bankAccountCustomerFeedEntry bankcredit = new bankAccountCustomerFeedEntry();

            // Get the bank account UUID
            String iURL1 = @"http://localhost:5493/sdata/accounts50/GCRM/-/bankAccounts?where=reference%20eq%20'" + sdataliteral(bankcode) + "'&format=json";
            bankcredit.UUID = getuuid(iURL1);

            // The receipt is tied to the same trading account as the invoice, so addcust must
            // already have run.
            receipt.tradingAccount = account;
            receipt.type = "SA";
            receipt.reference = reference;
            receipt.reference2 = payref;
            receipt.date = DateTime.Today;
            receipt.currency = "GBP";

            // Receipts carry a negative gross, so a payment of 20.00 is stored as -20.00.
            receipt.grossTotal = -1 * (Decimal)payment;

            Console.WriteLine("Adding payment line of {0}\n", payment);

            receipt.bankAccount = bankcredit;

            //  now add this line to the invoice
            invoice.receipts.Entries.Add(receipt);


        }



        /*
         *  Create the invoice in Sage
         *  
         */
        public void createinvoice()
        {


            // One empty financial account entry is attached to the invoice before it is posted.
            invoice.financialAccounts=new financialAccountFeed();

            financialAccountFeedEntry fab=new financialAccountFeedEntry();

            invoice.financialAccounts.Entries.Add(fab);
            
            // Date and tax date are always the day the post runs, not the day of the sale.
            invoice.date = DateTime.Today;
            invoice.taxDate = DateTime.Today;

            invoice.currency = "GBP";
            invoice.reference = reference;
            invoice.reference2 = reference;

            invoice.settlementDiscountAmount = (Decimal)invoiceSettlement;
            invoice.invoiceDiscountAmount = (Decimal)invoiceDiscount;


   

            // Only positive amounts make a receipt, so zero or negative tender is skipped. Cheque,
            // card and cash all post to bank code 1200.
            if (chqvalue > 0) { createpayment(chqvalue, chqref, "1200"); }

            if (ccvalue>0) { createpayment(ccvalue, ccref, "1200"); }

            if (cashvalue>0) { createpayment(cashvalue, "", "1200"); }

            // now construct the URL

            SDataUri iSDataURL = new SDataUri();

            // Invoices and credit notes go to different SData resources, and each sends its own
            // entry as the POST body.
            if (!isCreditnote)
            {
               // The path is relative to the local SData server; the company segment matches the
               // GCRM used in the lookups.
               iSDataURL.BuildLocalPath("Accounts50", "GCRM", "-", "salesInvoices");
                /* create the invoice request 
                 * 
                 */
                SDataRequest ir = new SDataRequest(iSDataURL.Uri, invoice, Sage.Integration.Messaging.Model.RequestVerb.POST);

                // Don't want to pop up auth dialogs
                ir.AllowPromptForCredentials = false;

                // the credentials for this user, so it is less intrusive
                ir.Username = Globals.sageuser;
                ir.Password = Globals.sagepwd;

                // Performs the request and returns the SDataResponse object
                ir.Send();

                // data create or fail ?
                if (ir.IsStatusValidForVerb) //if true, then everything worked fine
                {
                    Console.WriteLine(@"Successfully created invoice in sage.");
                }
                else  // if false, we can investigate...
                {
                    // Every log line uses the tag "createinvoice", for credit notes as well, so
                    // the log alone does not show which document failed.
                    Globals.Writelog("createinvoice", ir.HttpStatusCode.ToString(),0);
                    Globals.Writelog("createinvoice", ir.Diagnosis.SDataCode.ToString(), 0);
                    Globals.Writelog("createinvoice", ir.Diagnosis.ApplicationCode.ToString(), 0);
                    Globals.Writelog("createinvoice", ir.Diagnosis.Message.ToString(), 0);
                    Globals.Writelog("createinvoice", ir.Diagnosis.PayloadPath.ToString(), 0);
                    Globals.Writelog("createinvoice", ir.Diagnosis.Severity.ToString(), 0);
                    Globals.Writelog("createinvoice", ir.Diagnosis.StackTrace.ToString(), 0);


                }
            }
            else
            {
                // The credit note is filled from the invoice entry, so the invoice fields above
                // must be set before createcredit runs.
                iSDataURL.BuildLocalPath("Accounts50", "GCRM", "-", "salesCredits");
                createcredit();

                /* create the credit note request 
                 * 
                 */
                SDataRequest ir = new SDataRequest(iSDataURL.Uri, credit, Sage.Integration.Messaging.Model.RequestVerb.POST);

                // Don't want to pop up auth dialogs
                ir.AllowPromptForCredentials = false;

                // the credentials for this user, so it is less intrusive
                ir.Username = Globals.sageuser;
                ir.Password = Globals.sagepwd;

                // Performs the request and returns the SDataResponse object
                ir.Send();

                // data create or fail ?
                if (ir.IsStatusValidForVerb) //if true, then everything worked fine
                {
                    Console.WriteLine(@"Successfully created invoice in sage.");
                }
                else  // if false, we can investigate...
                {
                    Globals.Writelog("createinvoice", ir.HttpStatusCode.ToString(), 0);
                    Globals.Writelog("createinvoice", ir.Diagnosis.SDataCode.ToString(), 0);
                    Globals.Writelog("createinvoice", ir.Diagnosis.ApplicationCode.ToString(), 0);
                    Globals.Writelog("createinvoice", ir.Diagnosis.Message.ToString(), 0);
                    Globals.Writelog("createinvoice", ir.Diagnosis.PayloadPath.ToString(), 0);
                    Globals.Writelog("createinvoice", ir.Diagnosis.Severity.ToString(), 0);
                    Globals.Writelog("createinvoice", ir.Diagnosis.StackTrace.ToString(), 0);


                }

            }


        }


        /// <summary>
        /// Builds the credit note by copying header values and lines from the invoice entry. Call
        /// it only after the invoice header is set and all lines are added.
        /// </summary>
        public void createcredit()
        {


            Console.WriteLine("Creating credit note\n");

            // The credit note uses the same account object as the invoice, so its UUID comes from
            // the earlier addcust lookup.
            credit.tradingAccount = account;

            Console.WriteLine("Adding Account {0}\n", credit.tradingAccount.UUID.ToString());

            credit.date=invoice.date;
            credit.taxDate=invoice.taxDate;
            credit.currency=invoice.currency;
            credit.reference2=invoice.reference2;

            Console.WriteLine("Adding Reference {0}\n", credit.reference2);

            credit.settlementDiscountAmount=invoice.settlementDiscountAmount;
            credit.invoiceDiscountAmount=invoice.invoiceDiscountAmount;

            // Each invoice line becomes one credit line, in the same order. The commodity gets a
            // new entry that carries only the UUID.
            for (Int32 t = 0; t < invoice.salesInvoiceLines.Entries.Count; t++) 
            {

                salesCreditLineFeedEntry cline = new salesCreditLineFeedEntry();

                // start to load the data
                Console.WriteLine("****Adding credit line for iteam****\n", invoice.salesInvoiceLines.Entries[t].reference);
                cline.quantity = invoice.salesInvoiceLines.Entries[t].quantity;
                Console.WriteLine("Adding creditLine.quantity {0}\n", cline.quantity);
                 cline.netTotal = invoice.salesInvoiceLines.Entries[t].netTotal;
                 Console.WriteLine("Adding creditLine.netTotal {0}\n", cline.netTotal);
                 cline.taxTotal =invoice.salesInvoiceLines.Entries[t].taxTotal;
                 Console.WriteLine("Adding creditLine.taxTotal {0}\n", cline.taxTotal);
                 cline.grossTotal = invoice.salesInvoiceLines.Entries[t].grossTotal;
                 Console.WriteLine("Adding creditLine.grossTotal {0}\n", cline.grossTotal);

                 cline.invoiceLineDiscountAmount=invoice.salesInvoiceLines.Entries[t].invoiceLineDiscountAmount;
                 Console.WriteLine("Adding creditLine.invoiceLineDiscountAmount {0}\n", cline.invoiceLineDiscountAmount);

                cline.actualPrice = invoice.salesInvoiceLines.Entries[t].actualPrice;
                Console.WriteLine("Adding actualPrice {0}\n", cline.actualPrice);
                cline.commodity = new commodityFeedEntry();
                cline.commodity.UUID = invoice.salesInvoiceLines.Entries[t].commodity.UUID;

                Console.WriteLine("Adding creditLine.commodity.UUID {0}\n", cline.commodity.UUID.ToString());
                // Every credit line is posted as a Standard line, matching the invoice lines.
                cline.type = "Standard";

                credit.salesCreditLines.Entries.Add(cline);

            }
 
        }




    }
}
