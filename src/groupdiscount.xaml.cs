/*
 * Lets a user view and edit the GroupDiscount rows of one account, where each row holds ten
 * quantity breaks and ten discounts, and can also replace the whole table from a CSV file. An
 * account is chosen in one of two ways: by typing a reference and pressing Return, or by picking
 * an entry in DefaultMatrixList. Both paths reset listx and set customer, then call
 * populate_disc_group, which reads that account's rows into listx, binds the grid and records
 * orig_count; the Return path makes that call only when ACCOUNT_REF is not null. Selecting a grid
 * row copies its values into the qty, discount and grouporitemBox text boxes, and the save button
 * copies them back before SaveDiscount writes listx to the table and reloads it. customer, listx
 * and orig_count are the state these handlers share, so saving relies on an earlier load having
 * set them, while the import handler reads a CSV file and works apart from that state.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Globalization;
using System.IO;
using Sage.Common.Syndication;

namespace dorsato
{
    /// <summary>
    /// Interaction logic for groupdiscount.xaml
    /// </summary>
    public partial class GroupDiscount : Window
    {
        /// <summary>
        /// The account whose rows are loaded and saved. It is null until the Return key or the
        /// matrix list sets it, and populate_disc_group and SaveDiscount both read
        /// customer.ACCOUNT_REF without a null check.
        /// </summary>
        Customer customer;
        /// <summary>
        /// Row count of the last load. SaveDiscount compares listx.Count against it to choose
        /// between writing rows one by one and deleting and reinserting the whole account.
        /// </summary>
        int orig_count;
        /// <summary>
        /// Only logs and builds the XAML tree; no rows are read until an account is chosen.
        /// </summary>
        public GroupDiscount()
        {
            Globals.Writelog("GroupDiscount", "", 2);
            InitializeComponent();
            
            
        }
        /// <summary>
        /// The rows behind the grid. Each reset replaces the reference, and the grid keeps showing
        /// the list it was last given until populate_disc_group binds the new one.
        /// </summary>
        List<GroupDisc> listx = new List<GroupDisc>();
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
          

        }
        /// <summary>
        /// Reads every GroupDiscount row whose ACCOUNT_NUMBER equals customer.ACCOUNT_REF, using an
        /// empty string when that is null. It appends each row to listx, binds the grid to listx
        /// and records the count. A NULL in any numeric or flag column makes Convert throw
        /// InvalidCastException, which ends the load partway.
        /// </summary>
        private void populate_disc_group()
        {
            Globals.Writelog("populate_disc_group", "", 2);
            string conString = Globals.DBstring;
            SqlConnection consql = new SqlConnection(conString);
            consql.Open();
            string strSQL = "SELECT THIS_RECORD, ACCOUNT_NUMBER, DISCOUNT1,DISCOUNT2,DISCOUNT3,DISCOUNT4,DISCOUNT5,DISCOUNT6,DISCOUNT7,DISCOUNT8,DISCOUNT9,DISCOUNT10,DISCOUNT_TYPE, GROUP_OR_ITEM_FLAG, GROUP_OR_ITEM_NUMBER, QUANTITY_BREAK1,QUANTITY_BREAK2,QUANTITY_BREAK3,QUANTITY_BREAK4,QUANTITY_BREAK5, QUANTITY_BREAK6, QUANTITY_BREAK7, QUANTITY_BREAK8, QUANTITY_BREAK9, QUANTITY_BREAK10 FROM GroupDiscount WHERE ACCOUNT_NUMBER=@account;";
            SqlCommand cmd = new SqlCommand(strSQL, consql);
            cmd.Parameters.AddWithValue("@account", customer.ACCOUNT_REF ?? string.Empty);
            cmd.ExecuteNonQuery();
            SqlDataReader thisReader = cmd.ExecuteReader();
            // j is used as the index of the row just added. That holds only because listx is empty
            // on entry, so row n lands at index n.
            int j = 0;
            while (thisReader.Read())
            { //while loop starts here
                listx.Add(new GroupDisc());
                // THIS_RECORD is the key that SaveDiscount uses to tell stored rows from new ones
                // and to target its UPDATE.
                listx[j].THIS_RECORD = Convert.ToInt32(thisReader["THIS_RECORD"]);
                // ToString on a NULL column yields an empty string, so NULL account and group
                // numbers load as "" rather than failing.
                listx[j].ACCOUNT_NUMBER = thisReader["ACCOUNT_NUMBER"].ToString();
                listx[j].DISCOUNT1 = Convert.ToDouble(thisReader["DISCOUNT1"]);
                listx[j].DISCOUNT2 = Convert.ToDouble(thisReader["DISCOUNT2"]);
                listx[j].DISCOUNT3 = Convert.ToDouble(thisReader["DISCOUNT3"]);
                listx[j].DISCOUNT4 = Convert.ToDouble(thisReader["DISCOUNT4"]);
                listx[j].DISCOUNT5 = Convert.ToDouble(thisReader["DISCOUNT5"]);
                listx[j].DISCOUNT6 = Convert.ToDouble(thisReader["DISCOUNT6"]);
                listx[j].DISCOUNT7 = Convert.ToDouble(thisReader["DISCOUNT7"]);
                listx[j].DISCOUNT8 = Convert.ToDouble(thisReader["DISCOUNT8"]);
                listx[j].DISCOUNT9 = Convert.ToDouble(thisReader["DISCOUNT9"]);
                listx[j].DISCOUNT10 = Convert.ToDouble(thisReader["DISCOUNT10"]);
                // Convert.ToChar on a string value needs exactly one character. A value such as
                // "AB" or "" throws FormatException and stops the load.
                listx[j].DISCOUNT_TYPE = Convert.ToChar(thisReader["DISCOUNT_TYPE"]);
                listx[j].GROUP_OR_ITEM_FLAG = Convert.ToChar(thisReader["GROUP_OR_ITEM_FLAG"]);
                listx[j].GROUP_OR_ITEM_NUMBER = thisReader["GROUP_OR_ITEM_NUMBER"].ToString();
                listx[j].QUANTITY_BREAK1 = Convert.ToInt32(thisReader["QUANTITY_BREAK1"]);
                listx[j].QUANTITY_BREAK2 = Convert.ToInt32(thisReader["QUANTITY_BREAK2"]);
                listx[j].QUANTITY_BREAK3 = Convert.ToInt32(thisReader["QUANTITY_BREAK3"]);
                listx[j].QUANTITY_BREAK4 = Convert.ToInt32(thisReader["QUANTITY_BREAK4"]);
                listx[j].QUANTITY_BREAK5 = Convert.ToInt32(thisReader["QUANTITY_BREAK5"]);
                listx[j].QUANTITY_BREAK6 = Convert.ToInt32(thisReader["QUANTITY_BREAK6"]);
                listx[j].QUANTITY_BREAK7 = Convert.ToInt32(thisReader["QUANTITY_BREAK7"]);
                listx[j].QUANTITY_BREAK8 = Convert.ToInt32(thisReader["QUANTITY_BREAK8"]);
                listx[j].QUANTITY_BREAK9 = Convert.ToInt32(thisReader["QUANTITY_BREAK9"]);
                listx[j].QUANTITY_BREAK10 = Convert.ToInt32(thisReader["QUANTITY_BREAK10"]);
                j = j + 1;
            }
            thisReader.Close();
            consql.Close();
            // Rows are appended to whatever listx already holds, so every caller replaces listx
            // with a new list before calling this.
            groupDiscountDataGrid.ItemsSource = listx;
            // Records the loaded count so that a later save can tell whether rows were removed
            // from listx.
            orig_count = listx.Count;
            // The save button is switched on here, after a successful load, so a save follows at
            // least one load.
            saveGroupDiscButton.IsEnabled = true;
        }
        /// <summary>
        /// Copies the ten breaks, ten discounts and the discount type of the selected row into the
        /// text boxes, for editing and for saving back.
        /// </summary>
        private void groupDiscountDataGrid_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected. The count check also holds off an
            // index from a grid still bound to an older, longer list. The single & evaluates both
            // sides, which is harmless here because neither has side effects.
            if (groupDiscountDataGrid.SelectedIndex < listx.Count & groupDiscountDataGrid.SelectedIndex != -1)
            {
                Globals.Writelog("groupDiscountDataGrid_SelectionChanged", "", 2);
                qty1.Text = listx[groupDiscountDataGrid.SelectedIndex].QUANTITY_BREAK1.ToString();
                qty2.Text = listx[groupDiscountDataGrid.SelectedIndex].QUANTITY_BREAK2.ToString();
                qty3.Text = listx[groupDiscountDataGrid.SelectedIndex].QUANTITY_BREAK3.ToString();
                qty4.Text = listx[groupDiscountDataGrid.SelectedIndex].QUANTITY_BREAK4.ToString();
                qty5.Text = listx[groupDiscountDataGrid.SelectedIndex].QUANTITY_BREAK5.ToString();
                qty6.Text = listx[groupDiscountDataGrid.SelectedIndex].QUANTITY_BREAK6.ToString();
                qty7.Text = listx[groupDiscountDataGrid.SelectedIndex].QUANTITY_BREAK7.ToString();
                qty8.Text = listx[groupDiscountDataGrid.SelectedIndex].QUANTITY_BREAK8.ToString();
                qty9.Text = listx[groupDiscountDataGrid.SelectedIndex].QUANTITY_BREAK9.ToString();
                qty10.Text = listx[groupDiscountDataGrid.SelectedIndex].QUANTITY_BREAK10.ToString();
                // Doubles are shown with the current culture, and SaveDiscount parses them back
                // with the same culture. With a comma-decimal culture, 12.5 is shown as "12,5" and
                // read back as 12.5.
                discount1.Text = listx[groupDiscountDataGrid.SelectedIndex].DISCOUNT1.ToString();
                discount2.Text = listx[groupDiscountDataGrid.SelectedIndex].DISCOUNT2.ToString();
                discount3.Text = listx[groupDiscountDataGrid.SelectedIndex].DISCOUNT3.ToString();
                discount4.Text = listx[groupDiscountDataGrid.SelectedIndex].DISCOUNT4.ToString();
                discount5.Text = listx[groupDiscountDataGrid.SelectedIndex].DISCOUNT5.ToString();
                discount6.Text = listx[groupDiscountDataGrid.SelectedIndex].DISCOUNT6.ToString();
                discount7.Text = listx[groupDiscountDataGrid.SelectedIndex].DISCOUNT7.ToString();
                discount8.Text = listx[groupDiscountDataGrid.SelectedIndex].DISCOUNT8.ToString();
                discount9.Text = listx[groupDiscountDataGrid.SelectedIndex].DISCOUNT9.ToString();
                discount10.Text = listx[groupDiscountDataGrid.SelectedIndex].DISCOUNT10.ToString();
                // grouporitemBox shows DISCOUNT_TYPE, and the import handler also reads it as its
                // "Y" switch. GROUP_OR_ITEM_FLAG and GROUP_OR_ITEM_NUMBER are not copied to any
                // box, so the save never changes them from the boxes.
                grouporitemBox.Text = listx[groupDiscountDataGrid.SelectedIndex].DISCOUNT_TYPE.ToString();
            }
        }
        /// <summary>
        /// Works in two stages. First it writes the text boxes back into the selected row of listx,
        /// if a row is selected. Then it stores all of listx and reloads the account. It reports
        /// failure only by throwing, since the result is always true.
        /// </summary>
        private bool SaveDiscount()
        {
            Globals.Writelog("SaveDiscount", "", 2);
            if (groupDiscountDataGrid.SelectedIndex < listx.Count & groupDiscountDataGrid.SelectedIndex != -1)
            {
                // Convert.ToInt32 throws FormatException on empty or non-numeric text. A failure
                // at a later box leaves the earlier fields of the row already changed, and nothing
                // has been written to the database at that point.
                listx[groupDiscountDataGrid.SelectedIndex].QUANTITY_BREAK1 = Convert.ToInt32(qty1.Text);
                listx[groupDiscountDataGrid.SelectedIndex].QUANTITY_BREAK2 = Convert.ToInt32(qty2.Text);
                listx[groupDiscountDataGrid.SelectedIndex].QUANTITY_BREAK3 = Convert.ToInt32(qty3.Text);
                listx[groupDiscountDataGrid.SelectedIndex].QUANTITY_BREAK4 = Convert.ToInt32(qty4.Text);
                listx[groupDiscountDataGrid.SelectedIndex].QUANTITY_BREAK5 = Convert.ToInt32(qty5.Text);
                listx[groupDiscountDataGrid.SelectedIndex].QUANTITY_BREAK6 = Convert.ToInt32(qty6.Text);
                listx[groupDiscountDataGrid.SelectedIndex].QUANTITY_BREAK7 = Convert.ToInt32(qty7.Text);
                listx[groupDiscountDataGrid.SelectedIndex].QUANTITY_BREAK8 = Convert.ToInt32(qty8.Text);
                listx[groupDiscountDataGrid.SelectedIndex].QUANTITY_BREAK9 = Convert.ToInt32(qty9.Text);
                listx[groupDiscountDataGrid.SelectedIndex].QUANTITY_BREAK10 = Convert.ToInt32(qty10.Text);
                
                
                listx[groupDiscountDataGrid.SelectedIndex].DISCOUNT1 = Convert.ToDouble(discount1.Text);
                listx[groupDiscountDataGrid.SelectedIndex].DISCOUNT2 = Convert.ToDouble(discount2.Text);
                listx[groupDiscountDataGrid.SelectedIndex].DISCOUNT3 = Convert.ToDouble(discount3.Text);
                listx[groupDiscountDataGrid.SelectedIndex].DISCOUNT4 = Convert.ToDouble(discount4.Text);
                listx[groupDiscountDataGrid.SelectedIndex].DISCOUNT5 = Convert.ToDouble(discount5.Text);
                listx[groupDiscountDataGrid.SelectedIndex].DISCOUNT6 = Convert.ToDouble(discount6.Text);
                listx[groupDiscountDataGrid.SelectedIndex].DISCOUNT7 = Convert.ToDouble(discount7.Text);
                listx[groupDiscountDataGrid.SelectedIndex].DISCOUNT8 = Convert.ToDouble(discount8.Text);
                listx[groupDiscountDataGrid.SelectedIndex].DISCOUNT9 = Convert.ToDouble(discount9.Text);
                listx[groupDiscountDataGrid.SelectedIndex].DISCOUNT10 = Convert.ToDouble(discount10.Text);
                
                
                // Convert.ToChar on a string needs exactly one character: "Y" is stored as 'Y',
                // while "" or "YZ" throws FormatException before any database work.
                listx[groupDiscountDataGrid.SelectedIndex].DISCOUNT_TYPE = Convert.ToChar(grouporitemBox.Text);
            }
            string conString = Globals.DBstring;
            // When no rows were removed, each row is written on its own connection. Rows with
            // THIS_RECORD 0 are inserted, rows with a positive THIS_RECORD are updated by key, and
            // rows with a negative value match neither test and are skipped.
            if (listx.Count >= orig_count)
            {
                for (int i = 0; i < listx.Count; i++)
                {
                    if (listx[i].THIS_RECORD == 0)
                    {
                        SqlConnection consql = new SqlConnection(conString);
                        consql.Open();
                        // Discounts are written into the SQL as invariant-culture literals, so 7.5
                        // becomes "7.5" even under a comma-decimal UI. A "7,5" would add a value
                        // and break the 24-column match. The account, type, flag and number are
                        // passed as parameters, and the order follows strField.
                        string strValues = "@account , " + listx[i].DISCOUNT1.ToString(CultureInfo.InvariantCulture) + " , " + listx[i].DISCOUNT2.ToString(CultureInfo.InvariantCulture) + " , " + listx[i].DISCOUNT3.ToString(CultureInfo.InvariantCulture) + " , " + listx[i].DISCOUNT4.ToString(CultureInfo.InvariantCulture) + " , " + listx[i].DISCOUNT5.ToString(CultureInfo.InvariantCulture) + " , " + listx[i].DISCOUNT6.ToString(CultureInfo.InvariantCulture) + " , " + listx[i].DISCOUNT7.ToString(CultureInfo.InvariantCulture) + " , " + listx[i].DISCOUNT8.ToString(CultureInfo.InvariantCulture) + " , " + listx[i].DISCOUNT9.ToString(CultureInfo.InvariantCulture) + " , " + listx[i].DISCOUNT10.ToString(CultureInfo.InvariantCulture) + " , @type , @flag , @number , " + listx[i].QUANTITY_BREAK1 + " , " + listx[i].QUANTITY_BREAK2 + " , " + listx[i].QUANTITY_BREAK3 + " , " + listx[i].QUANTITY_BREAK4 + " , " + listx[i].QUANTITY_BREAK5 + " , " + listx[i].QUANTITY_BREAK6 + " , " + listx[i].QUANTITY_BREAK7 + " , " + listx[i].QUANTITY_BREAK8 + " , " + listx[i].QUANTITY_BREAK9 + " , " + listx[i].QUANTITY_BREAK10;
                        string strField = "ACCOUNT_NUMBER, DISCOUNT1, DISCOUNT2,DISCOUNT3, DISCOUNT4, DISCOUNT5, DISCOUNT6, DISCOUNT7, DISCOUNT8, DISCOUNT9, DISCOUNT10, DISCOUNT_TYPE, GROUP_OR_ITEM_FLAG, GROUP_OR_ITEM_NUMBER, QUANTITY_BREAK1, QUANTITY_BREAK2, QUANTITY_BREAK3, QUANTITY_BREAK4, QUANTITY_BREAK5, QUANTITY_BREAK6, QUANTITY_BREAK7, QUANTITY_BREAK8, QUANTITY_BREAK9, QUANTITY_BREAK10";
                        string strSQL = "INSERT INTO GroupDiscount(" + strField + ") VALUES(" + strValues + ");";
                        SqlCommand cmd = new SqlCommand(strSQL, consql);
                        cmd.Parameters.AddWithValue("@account", customer.ACCOUNT_REF ?? string.Empty);
                        cmd.Parameters.AddWithValue("@type", listx[i].DISCOUNT_TYPE.ToString());
                        cmd.Parameters.AddWithValue("@flag", listx[i].GROUP_OR_ITEM_FLAG.ToString());
                        cmd.Parameters.AddWithValue("@number", listx[i].GROUP_OR_ITEM_NUMBER ?? string.Empty);
                        cmd.ExecuteNonQuery();
                        consql.Close();
                    }
                    if (listx[i].THIS_RECORD > 0)
                    {

                        SqlConnection consql = new SqlConnection(conString);
                        consql.Open();
                        // Every stored row is rewritten with all its fields, changed or not.
                        // ACCOUNT_NUMBER is not in the SET list, so an update never moves a row to
                        // another account.
                        string strUpdate = "DISCOUNT1=" + listx[i].DISCOUNT1.ToString(CultureInfo.InvariantCulture) + " , DISCOUNT2=" + listx[i].DISCOUNT2.ToString(CultureInfo.InvariantCulture) + " , DISCOUNT3=" + listx[i].DISCOUNT3.ToString(CultureInfo.InvariantCulture) + " , DISCOUNT4=" + listx[i].DISCOUNT4.ToString(CultureInfo.InvariantCulture) + " , DISCOUNT5=" + listx[i].DISCOUNT5.ToString(CultureInfo.InvariantCulture) + " , DISCOUNT6=" + listx[i].DISCOUNT6.ToString(CultureInfo.InvariantCulture) + " , DISCOUNT7=" + listx[i].DISCOUNT7.ToString(CultureInfo.InvariantCulture) + " , DISCOUNT8=" + listx[i].DISCOUNT8.ToString(CultureInfo.InvariantCulture) + " , DISCOUNT9=" + listx[i].DISCOUNT9.ToString(CultureInfo.InvariantCulture) + " , DISCOUNT10=" + listx[i].DISCOUNT10.ToString(CultureInfo.InvariantCulture) + " , DISCOUNT_TYPE=@type,GROUP_OR_ITEM_FLAG=@flag, GROUP_OR_ITEM_NUMBER=@number, QUANTITY_BREAK1=" + listx[i].QUANTITY_BREAK1 + ", QUANTITY_BREAK2=" + listx[i].QUANTITY_BREAK2 + ", QUANTITY_BREAK3=" + listx[i].QUANTITY_BREAK3 + ", QUANTITY_BREAK4=" + listx[i].QUANTITY_BREAK4 + ", QUANTITY_BREAK5=" + listx[i].QUANTITY_BREAK5 + ", QUANTITY_BREAK6=" + listx[i].QUANTITY_BREAK6 + ", QUANTITY_BREAK7=" + listx[i].QUANTITY_BREAK7 + ", QUANTITY_BREAK8=" + listx[i].QUANTITY_BREAK8 + ", QUANTITY_BREAK9=" + listx[i].QUANTITY_BREAK9 + ", QUANTITY_BREAK10=" + listx[i].QUANTITY_BREAK10;
                        // The WHERE clause uses only THIS_RECORD, so the update touches the one
                        // row loaded under that key.
                        string strSQL = "UPDATE GroupDiscount SET " + strUpdate + " WHERE THIS_RECORD=" + listx[i].THIS_RECORD + ";";
                        SqlCommand cmd = new SqlCommand(strSQL, consql);
                        cmd.Parameters.AddWithValue("@type", listx[i].DISCOUNT_TYPE.ToString());
                        cmd.Parameters.AddWithValue("@flag", listx[i].GROUP_OR_ITEM_FLAG.ToString());
                        cmd.Parameters.AddWithValue("@number", listx[i].GROUP_OR_ITEM_NUMBER ?? string.Empty);
                        cmd.ExecuteNonQuery();
                        consql.Close();
                    }
                }
            }
            else
            {
                // The delete and the inserts after it share one transaction. A failed insert
                // throws before the commit, and closing the connection rolls the delete back.
                SqlConnection consql = new SqlConnection(conString);
                consql.Open();
                SqlTransaction trans = consql.BeginTransaction();
                // When listx now holds fewer rows than were loaded, the account's rows are removed
                // and every row left in listx is inserted again.
                string strSQL = "DELETE FROM GroupDiscount WHERE ACCOUNT_NUMBER=@account;";
                SqlCommand cmd = new SqlCommand(strSQL, consql, trans);
                cmd.Parameters.AddWithValue("@account", customer.ACCOUNT_REF ?? string.Empty);
                try
                {
                    cmd.ExecuteNonQuery();

                    // THIS_RECORD is not in the column list, so the reinserted rows do not keep
                    // their old keys and carry whatever keys the table gives them on the next
                    // load.
                    for (int i = 0; i < listx.Count; i++)
                    {
                        string strValues = "@account , " + listx[i].DISCOUNT1.ToString(CultureInfo.InvariantCulture) + " , " + listx[i].DISCOUNT2.ToString(CultureInfo.InvariantCulture) + " , " + listx[i].DISCOUNT3.ToString(CultureInfo.InvariantCulture) + " , " + listx[i].DISCOUNT4.ToString(CultureInfo.InvariantCulture) + " , " + listx[i].DISCOUNT5.ToString(CultureInfo.InvariantCulture) + " , " + listx[i].DISCOUNT6.ToString(CultureInfo.InvariantCulture) + " , " + listx[i].DISCOUNT7.ToString(CultureInfo.InvariantCulture) + " , " + listx[i].DISCOUNT8.ToString(CultureInfo.InvariantCulture) + " , " + listx[i].DISCOUNT9.ToString(CultureInfo.InvariantCulture) + " , " + listx[i].DISCOUNT10.ToString(CultureInfo.InvariantCulture) + " , @type , @flag , @number , " + listx[i].QUANTITY_BREAK1 + " , " + listx[i].QUANTITY_BREAK2 + " , " + listx[i].QUANTITY_BREAK3 + " , " + listx[i].QUANTITY_BREAK4 + " , " + listx[i].QUANTITY_BREAK5 + " , " + listx[i].QUANTITY_BREAK6 + " , " + listx[i].QUANTITY_BREAK7 + " , " + listx[i].QUANTITY_BREAK8 + " , " + listx[i].QUANTITY_BREAK9 + " , " + listx[i].QUANTITY_BREAK10;
                        string strField = "ACCOUNT_NUMBER, DISCOUNT1, DISCOUNT2,DISCOUNT3, DISCOUNT4,DISCOUNT5, DISCOUNT6,DISCOUNT7, DISCOUNT8,DISCOUNT9,DISCOUNT10,DISCOUNT_TYPE,GROUP_OR_ITEM_FLAG,GROUP_OR_ITEM_NUMBER,QUANTITY_BREAK1, QUANTITY_BREAK2, QUANTITY_BREAK3, QUANTITY_BREAK4,QUANTITY_BREAK5,QUANTITY_BREAK6,QUANTITY_BREAK7,QUANTITY_BREAK8,QUANTITY_BREAK9, QUANTITY_BREAK10";
                        strSQL = "INSERT INTO GroupDiscount(" + strField + ") VALUES(" + strValues + ");";
                        cmd = new SqlCommand(strSQL, consql, trans);
                        cmd.Parameters.AddWithValue("@account", customer.ACCOUNT_REF ?? string.Empty);
                        cmd.Parameters.AddWithValue("@type", listx[i].DISCOUNT_TYPE.ToString());
                        cmd.Parameters.AddWithValue("@flag", listx[i].GROUP_OR_ITEM_FLAG.ToString());
                        cmd.Parameters.AddWithValue("@number", listx[i].GROUP_OR_ITEM_NUMBER ?? string.Empty);
                        cmd.ExecuteNonQuery();
                    }
                    trans.Commit();
                }
                finally
                {
                    consql.Close();
                }
            }
            // The reload refreshes THIS_RECORD and orig_count. Without it, rows inserted above
            // would still hold THIS_RECORD 0 in memory, and a second save would insert them again.
            listx = new List<GroupDisc>();
            populate_disc_group();
            return true;
        }
        /// <summary>
        /// Any exception from the save is logged at level 0 and shown. In the row-by-row branch,
        /// rows written before the failure stay written, and the reload does not happen.
        /// </summary>
        private void saveGroupDiscButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveDiscount();
            }
            catch (Exception ex)
            {
                Globals.Writelog("SaveDiscount", ex.ToString(), 0);
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Only Return acts. The typed text builds a Customer, and the box is then overwritten with
        /// that customer's ACCOUNT_REF.
        /// </summary>
        private void custGrpDiscBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Globals.Writelog("custGrpDiscBox_KeyDown", "", 2);
                listx = new List<GroupDisc>();
                string custAccountNumber = custGrpDiscBox.Text;
                customer = new Customer(custAccountNumber);
                custGrpDiscBox.Text = customer.ACCOUNT_REF;
                // When ACCOUNT_REF is null, listx has been emptied but nothing is loaded. The grid
                // and orig_count keep the values from the previous load.
                if (customer.ACCOUNT_REF != null)
                {
                    populate_disc_group();
                }
            }
        }

        /// <summary>
        /// Picks one of the fixed matrix accounts by list position and loads its rows. Positions 0
        /// to 8 map to _A through _I, and both 9 and 10 map to _Z. The import handler renames CSV
        /// accounts /1, /2, /3, /7 and /9 to _A to _E, so those rows load under positions 0 to 4.
        /// </summary>
        private void DefaultMatrixList_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            Globals.Writelog("DefaultMatrixList_SelectionChanged", "", 2);
            listx = new List<GroupDisc>();
            customer = new Customer();
            // Any other index, such as -1 when the selection is cleared, leaves ACCOUNT_REF as the
            // parameterless Customer constructor sets it, and the load still runs.
            int usemat = DefaultMatrixList.SelectedIndex;
            if (usemat == 0)
            {
                customer.ACCOUNT_REF = "_A";
            }
            if (usemat == 1)
            {
                customer.ACCOUNT_REF = "_B";
            }
            if (usemat == 2)
            {
                customer.ACCOUNT_REF = "_C";
            }
            if (usemat == 3)
            {
                customer.ACCOUNT_REF = "_D";
            }
            if (usemat == 4)
            {
                customer.ACCOUNT_REF = "_E";
            }
            if (usemat == 5)
            {
                customer.ACCOUNT_REF = "_F";
            }
            if (usemat == 6)
            {
                customer.ACCOUNT_REF = "_G";
            }
            if (usemat == 7)
            {
                customer.ACCOUNT_REF = "_H";
            }
            if (usemat == 8)
            {
                customer.ACCOUNT_REF = "_I";
            }
            if (usemat == 9)
            {
                customer.ACCOUNT_REF = "_Z";
            }
            if (usemat == 10)
            {
                customer.ACCOUNT_REF = "_Z";
            }
            populate_disc_group();
        }

        /// <summary>
        /// Shows the selected index, then listx.Count and orig_count with no separator between
        /// them, then each row's GROUP_OR_ITEM_NUMBER on its own line. For index 2 with 3 rows
        /// loaded and none added, the first lines read "2" and "33".
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            string strMesage;
            int i;
            
            int j;
            j = groupDiscountDataGrid.SelectedIndex;
            strMesage = j.ToString() + "\n";
            strMesage += listx.Count.ToString();
            strMesage += orig_count.ToString();
            for ( i = 0; i < listx.Count; i++)
            {
                strMesage += listx[i].GROUP_OR_ITEM_NUMBER + "\n";
            }
            MessageBox.Show(strMesage);

        }

        private void groupDiscountDataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {

        }

        private void custGrpDiscBox_TextChanged(object sender, TextChangedEventArgs e)
        {

        }

        private void textBox1_TextChanged(object sender, TextChangedEventArgs e)
        {
            
        }

        /// <summary>
        /// Turns one CSV field into a SQL parameter value. A leading N before a quote is dropped,
        /// and quoted text is unwrapped with doubled quotes collapsed, so "N'it''s'" gives "it's".
        /// NULL in any case becomes DBNull.Value, invariant numbers become decimal ("12.50" gives
        /// 12.50 and "1e3" gives 1000), and anything else is returned trimmed.
        /// </summary>
        private static object CsvFieldValue(string field)
        {
            string value = field.Trim();
            if (value.Length >= 3 && (value[0] == 'N' || value[0] == 'n') && value[1] == '\'')
            {
                value = value.Substring(1);
            }
            // The quote test runs before the NULL test, so "'NULL'" becomes the text NULL and not
            // a database null. A lone "'" is shorter than two characters, so it falls through and
            // is returned as it stands.
            if (value.Length >= 2 && value[0] == '\'' && value[value.Length - 1] == '\'')
            {
                return value.Substring(1, value.Length - 2).Replace("''", "'");
            }
            if (string.Equals(value, "NULL", StringComparison.OrdinalIgnoreCase))
            {
                return DBNull.Value;
            }
            decimal number;
            if (decimal.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                return number;
            }
            return value;
        }

        /// <summary>
        /// Replaces the entire GroupDiscount table from the CSV file, and runs only when
        /// grouporitemBox holds exactly an uppercase "Y". The relative file name resolves against
        /// the process's current directory, and every line is read before any database change.
        /// </summary>
        private void import_line100_groups_discount_Click(object sender, RoutedEventArgs e)
        {
            string csvfilepath = "groupdiscounts.csv";
            Globals.Writelog("import_line100_groups_discount", "Import Start", 1);
            List<string[]> paramArr = new List<string[]>();
            {
                if (grouporitemBox.Text == "Y")
                {
                    try
                    {
                        Globals.Writelog("import_line100_groups_discount", "Using the file: " + csvfilepath, 1);
                        using (StreamReader sr = new StreamReader(csvfilepath))
                        {
                            string line;
                            while ((line = sr.ReadLine()) != null)
                            {
                                // The split is a plain comma split that does not look at quotes. A
                                // comma inside a quoted value therefore moves every later field
                                // along by one. Field 0 is never used, and fields 1 to 24 become
                                // @p1 to @p24. A line with fewer than 25 fields stops the import
                                // before anything is deleted.
                                string[] lines = line.Split(',');
                                if (lines.Length < 25)
                                {
                                    throw new FormatException("Fewer than 25 fields: " + line);
                                }
                                // These checks compare field 1 before any trimming, so only an
                                // exact quoted '/1' is renamed to '_A'. A value with surrounding
                                // spaces or without quotes keeps its original account code.
                                if (lines[1] == "\'/1\'")
                                {
                                    lines[1] = "\'_A\'";
                                }
                                if (lines[1] == "\'/2\'")
                                {
                                    lines[1] = "\'_B\'";
                                }
                                if (lines[1] == "\'/3\'")
                                {
                                    lines[1] = "\'_C\'";
                                }
                                if (lines[1] == "\'/7\'")
                                {
                                    lines[1] = "\'_D\'";
                                }
                                if (lines[1] == "\'/9\'")
                                {
                                    lines[1] = "\'_E\'";
                                }
                                
                                paramArr.Add(lines);
                                
                                // Each raw line is logged at level 3 after it is accepted.
                                Globals.Writelog("import_line100_groups_discount", line, 3);
                            }
                        }
                    }
                    catch (Exception ex) { MessageBox.Show(ex.Message); return; }

                    // If reading the file failed, the error has already been shown and nothing is
                    // deleted or inserted. With no lines at all, nothing is deleted or inserted.
                    try
                    {
                        string conString = Globals.DBstring;
                        SqlConnection consql = new SqlConnection(conString);
                        consql.Open();
                        // The DELETE has no WHERE clause, so the first pass clears every account's
                        // rows, including those kept through the screen above. Each later pass
                        // deletes nothing.
                        for (int i = 0; i < paramArr.Count; i++)
                        {
                            string strSQL = "DELETE FROM GroupDiscount;";
                            SqlCommand cmd = new SqlCommand(strSQL, consql);
                            cmd.ExecuteNonQuery();
                        }
                        consql.Close();
                    }

                    catch (SqlException ex)
                    {
                        // A failed delete is shown here, and the insert step below still runs
                        // against whatever rows remain.
                        Console.WriteLine("ErrorKM: " + ex.ToString());
                        MessageBox.Show(ex.ToString());
                    }

                    // Only SqlException is caught in the delete and insert steps; a short CSV line
                    // has already stopped the import while reading. If an insert fails partway,
                    // the table holds the rows inserted so far, because the delete has already
                    // run.
                    try
                    {
                        string conString = Globals.DBstring;
                        SqlConnection consql = new SqlConnection(conString);
                        consql.Open();
                        // Inserts one row per CSV line on a single connection, and a failure stops
                        // at that line.
                        for (int i = 0; i < paramArr.Count; i++)
                        {
                            string strSQL = "INSERT INTO GroupDiscount(ACCOUNT_NUMBER, DISCOUNT1, DISCOUNT2, DISCOUNT3, DISCOUNT4, DISCOUNT5, ";
                            strSQL += "DISCOUNT6, DISCOUNT7, DISCOUNT8, DISCOUNT9, DISCOUNT10, DISCOUNT_TYPE, GROUP_OR_ITEM_FLAG, GROUP_OR_ITEM_NUMBER, ";
                            strSQL += "QUANTITY_BREAK1, QUANTITY_BREAK2, QUANTITY_BREAK3, QUANTITY_BREAK4, QUANTITY_BREAK5, QUANTITY_BREAK6, QUANTITY_BREAK7, ";
                            strSQL += "QUANTITY_BREAK8, QUANTITY_BREAK9, QUANTITY_BREAK10) VALUES(";
                            strSQL = strSQL + "@p1,@p2,@p3,@p4,";
                            strSQL = strSQL + "@p5,@p6,@p7,@p8,@p9,";
                            strSQL = strSQL + "@p10,@p11,@p12,@p13,@p14,";
                            strSQL = strSQL + "@p15,@p16,@p17,@p18,@p19,";
                            strSQL = strSQL + "@p20,@p21,@p22,@p23,@p24);";
                            Globals.Writelog("import_line100_groups_discount", strSQL, 3);
                            SqlCommand cmd = new SqlCommand(strSQL, consql);
                            // Fields 1 to 24 become @p1 to @p24 in column order. @p1 is the
                            // account, @p2 to @p11 are the discounts, @p12 to @p14 are the type,
                            // flag and number, and @p15 to @p24 are the breaks. Field 12 therefore
                            // becomes DISCOUNT_TYPE, and fields beyond 24 are ignored.
                            for (int k = 1; k <= 24; k++)
                            {
                                cmd.Parameters.AddWithValue("@p" + k, CsvFieldValue(paramArr[i][k]));
                            }
                            cmd.ExecuteNonQuery();
                        }
                        consql.Close();
                        Globals.Writelog("import_line100_groups_discount", "Import complete", 1);


                    }

                    catch (SqlException ex)
                    {
                        Console.WriteLine("ErrorKM: " + ex.ToString());
                        MessageBox.Show(ex.ToString());
                        // Insert errors are written to the log at level 0 in addition to the
                        // message box.
                        Globals.Writelog("commit", ex.ToString(), 0);
                    }
                }
                else
                {
                    MessageBox.Show("If you want to do that, you need to put a Y in the Dicount Type box");
                }
            }
        }

    }

}
