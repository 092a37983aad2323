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
            // and keeps the dialog open.
            if (!IsNum(discountbox.Text)
                | !IsNum(pricebox.Text)
                | !IsNum(qtybox.Text))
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
        /// Digits and dots only: "-1" and "" fail, while "." and "1.2.3" pass.
        /// </summary>
        public bool IsNum(string pNumber)
        {
            return Regex.IsMatch(pNumber, "^[0-9.]+$");
        }


   }
}
