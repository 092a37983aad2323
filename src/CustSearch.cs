namespace dorsato
{
    /// <summary>
    /// Pick list for Customer(string) when several accounts match: the StockSelect window, whose
    /// listBox1 selection closes it with DialogResult true.
    /// </summary>
    public class CustSearch : StockSelect
    {
        public CustSearch()
        {
            Title = "CustSearch";
        }
    }
}
