/*
 * Builds a DataSet holding four empty tables, plus adapters that save a table's pending changes to
 * the SQL table named by the DataTable's TableName. The four adapter classes add nothing to their
 * base. Which SQL table is written depends only on the table passed to Update, not on the adapter
 * class used.
 */
using System.Data;
using System.Data.SqlClient;

namespace dorsato
{
    /// <summary>
    /// The till database's settings tables, each named after its SQL table.
    /// </summary>
    class dorsatoDataSet : DataSet
    {
        public DataTable Groups { get; private set; }
        public DataTable Discount_control { get; private set; }
        public DataTable Tills { get; private set; }
        public DataTable Users { get; private set; }

        public dorsatoDataSet()
        {
            DataSetName = "dorsatoDataSet";
            // These table names are also the SQL table names that TableAdapter.Update queries.
            Groups = Tables.Add("Groups");
            Discount_control = Tables.Add("Discount_control");
            Tills = Tables.Add("Tills");
            Users = Tables.Add("Users");
        }
    }
}

namespace dorsato.dorsatoDataSetTableAdapters
{
    /// <summary>
    /// Writes a table's changes back to the SQL table of the same name in Globals.DBstring.
    /// </summary>
    class TableAdapter
    {
        public int Update(DataTable dataTable)
        {
            SqlConnection conn = new SqlConnection(Globals.DBstring);
            // SqlCommandBuilder derives the INSERT, UPDATE and DELETE commands from this SELECT.
            // It needs a primary key or unique column on the SQL table before it can build updates
            // and deletes.
            SqlDataAdapter adapter = new SqlDataAdapter("SELECT * FROM " + dataTable.TableName, conn);
            SqlCommandBuilder builder = new SqlCommandBuilder(adapter);
            // The adapter opens and closes the connection itself. The count is the number of rows
            // changed in the database.
            int rows = adapter.Update(dataTable);
            builder.Dispose();
            adapter.Dispose();
            conn.Close();
            return rows;
        }
    }

    class GroupsTableAdapter : TableAdapter
    {
    }

    class TillsTableAdapter : TableAdapter
    {
    }

    class Discount_controlTableAdapter : TableAdapter
    {
    }

    class UsersTableAdapter : TableAdapter
    {
    }
}
