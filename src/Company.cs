/*
 * Reads the company record from the accounts database over ODBC, all inside the constructor.
 * Building a Company therefore opens a connection with Globals.L50string, so that setting must be
 * in place first. Only the first row returned is used, and each column is turned into text with
 * ToString. The reader, command and connection are closed before the constructor returns normally.
 */
using System.Data.Odbc;

namespace dorsato
{
    /// <summary>
    /// The company details from the accounts package, read over ODBC for the invoice heading.
    /// </summary>
    class Company
    {
        public string Name { get; set; }
        public string Address_1 { get; set; }
        public string Address_2 { get; set; }
        public string Address_3 { get; set; }
        public string Address_4 { get; set; }
        public string Post_Code { get; set; }
        public string Telephone { get; set; }
        public string Fax { get; set; }
        public string email { get; set; }
        public string Web_address { get; set; }
        public string Vat_number { get; set; }

        /// <summary>
        /// Reads the first COMPANY row. ADDRESS_5 fills Post_Code, as in Customer. With no row the
        /// properties stay null.
        /// </summary>
        public Company()
        {
            OdbcConnection conn = new OdbcConnection(Globals.L50string);
            conn.Open();
            OdbcCommand dbcmd = conn.CreateCommand();
            // The GetValue indexes below follow the order of this column list, so adding or
            // reordering a column shifts every index after it.
            dbcmd.CommandText = "SELECT NAME, ADDRESS_1, ADDRESS_2, ADDRESS_3, ADDRESS_4, ADDRESS_5, TELEPHONE, FAX, E_MAIL, WEB_ADDRESS, VAT_REG_NUMBER FROM COMPANY";
            OdbcDataReader reader = dbcmd.ExecuteReader();
            if (reader.Read())
            {
                // A NULL column comes back as DBNull, whose ToString gives an empty string. A row
                // that is present but has nulls therefore leaves empty strings, not null.
                Name = reader.GetValue(0).ToString();
                Address_1 = reader.GetValue(1).ToString();
                Address_2 = reader.GetValue(2).ToString();
                Address_3 = reader.GetValue(3).ToString();
                Address_4 = reader.GetValue(4).ToString();
                Post_Code = reader.GetValue(5).ToString();
                Telephone = reader.GetValue(6).ToString();
                Fax = reader.GetValue(7).ToString();
                email = reader.GetValue(8).ToString();
                Web_address = reader.GetValue(9).ToString();
                Vat_number = reader.GetValue(10).ToString();
            }
            reader.Close();
            dbcmd.Dispose();
            conn.Close();
        }
    }
}
