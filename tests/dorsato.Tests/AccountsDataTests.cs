/*
 * Integration tests that read known rows of the accounts database over ODBC through Product,
 * Customer and Company. xUnit builds a new instance for each test, so the constructor sets
 * Globals.L50string before every test. It uses DORSATO_L50 when set, otherwise a local PostgreSQL
 * connection. The expected values are the rows of that test data.
 */
using System;
using System.Linq;
using dorsato;
using Xunit;

namespace dorsato.Tests
{
    /// <summary>
    /// Reads the accounts data stand-in (stubs/accounts.sql) over ODBC, as .ci/run loads it.
    /// </summary>
    public class AccountsDataTests
    {
        public AccountsDataTests()
        {
            Globals.L50string = Environment.GetEnvironmentVariable("DORSATO_L50")
                ?? "Driver={PostgreSQL Unicode};Server=127.0.0.1;Port=55432;Database=accounts;Uid=postgres;BoolsAsChar=0;UseDeclareFetch=1";
        }

        /// <summary>
        /// Copies the first ten cells of one row, so Price_Matrix needs at least ten columns.
        /// </summary>
        private static double[] Row(double[,] matrix, int row)
        {
            return Enumerable.Range(0, 10).Select(column => matrix[row, column]).ToArray();
        }

        [Fact]
        public void Price_breaks_come_from_the_band_of_the_discount_type()
        {
            Product bandB = new Product { Stock_Code = "SCR4X40" };
            // With arguments 3 and 0 the first two rows hold these values. Arguments 1 and 0 for
            // the same stock code below leave every cell at zero.
            bandB.getPriceBreaks(3, 0);
            Assert.Equal(new double[] { 1, 5, 10, 0, 0, 0, 0, 0, 0, 100 }, Row(bandB.Price_Matrix, 0));
            Assert.Equal(new double[] { 2, 5, 7.5, 0, 0, 0, 0, 0, 0, 15 }, Row(bandB.Price_Matrix, 1));

            Product noBand = new Product { Stock_Code = "SCR4X40" };
            noBand.getPriceBreaks(1, 0);
            // Cast<double> flattens the two-dimensional array, so every cell is checked, not just
            // two rows.
            Assert.All(noBand.Price_Matrix.Cast<double>(), value => Assert.Equal(0, value));
        }

        [Fact]
        public void Vat_rate_is_the_stored_rate_and_zero_for_an_unknown_code()
        {
            Product product = new Product();

            Assert.Equal(20, product.getVAT("T1"));
            // An unknown code gives 0 rather than an exception.
            Assert.Equal(0, product.getVAT("T9"));
        }

        [Fact]
        public void Delivery_addresses_of_the_account_are_loaded()
        {
            Customer customer = new Customer { ACCOUNT_REF = "ABB001" };

            customer.load_addresses();

            Assert.Equal(2, customer.Addresses.Count);
            // Single throws when no address or more than one address matches. This assertion also
            // proves the line is unique on the account.
            Address site = customer.Addresses.Single(address => address.ADDRESS1 == "Plot 7 Meadow Way");
            Assert.Equal("Townham", site.ADDRESS2);
            Assert.Equal("TH5 7DD", site.POST_CODE);
            Assert.Equal("Site office", site.CONTACT);
            Assert.Equal("07700 900001", site.TELEPHONE);
            Assert.Equal("Site 1", site.REF);
            Assert.Equal("site1@abbey.example", site.E_MAIL);
            Assert.Contains(customer.Addresses, address => address.POST_CODE == "HB1 2EE");
        }

        [Fact]
        public void Company_details_for_the_invoice_head_are_read()
        {
            Company company = new Company();

            Assert.Equal("Counter Supplies Ltd", company.Name);
            Assert.Equal("Townham", company.Address_3);
            Assert.Equal("TH1 1AA", company.Post_Code);
            Assert.Equal("sales@counter.example", company.email);
            Assert.Equal("GB123456789", company.Vat_number);
        }

        [Fact]
        public void Available_credit_is_limit_less_balance()
        {
            Customer customer = new Customer { CREDIT_LIMIT = 500, BALANCE = 620 };

            // A balance of 620 against a limit of 500 gives 500 - 620 = -120, with no floor at
            // zero.
            Assert.Equal(-120, customer.available_credit());
        }
    }
}
