using System.Windows;
using System.Windows.Controls;
using System.Text.RegularExpressions;


namespace dorsato
{
    public partial class AmendItem : Window
    {
        /// <summary>
        /// Staff without CanDiscount or CanPriceChange see those boxes read-only, so they cannot
        /// change those values.
        /// </summary>
        public AmendItem(User usr, string itemcode, string description, double value, int qty, double discount)
        {
            InitializeComponent();
            stockcode.Content = itemcode;
            descbox.Text = description;
            pricebox.Text = value.ToString();
            qtybox.Text = qty.ToString();
            discountbox.Text = discount.ToString();

            if (!usr.CanDiscount)
            {
                discountbox.IsReadOnly = true;
            }

            if (!usr.CanPriceChange)
            {
                pricebox.IsReadOnly = true;
            }

        }



        private void button1_Click(object sender, RoutedEventArgs e)
        {

            // The non-short-circuit | runs all three checks. Any failure shows the same message
            // and keeps the dialog open. The quantity must be a whole number.
            if (!IsNum(discountbox.Text)
                | !IsNum(pricebox.Text)
                | !Regex.IsMatch(qtybox.Text, "^[0-9]+$"))
            {
                MessageBox.Show("invalid discount");
                return;
            }


            // Setting DialogResult closes the dialog; the caller reads the box values afterwards.
            DialogResult = true;

        }



        private void button2_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }



        /// <summary>
        /// Digits with at most one decimal point between digits: "12" and "12.50" pass, while "-1",
        /// "", "." and "1.2.3" fail.
        /// </summary>
        public bool IsNum(string pNumber)
        {
            return Regex.IsMatch(pNumber, @"^[0-9]+(\.[0-9]+)?$");
        }


   }
}
