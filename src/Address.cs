namespace dorsato
{
    /// <summary>
    /// One delivery address of a customer account. Plain data holder; Customer.load_addresses
    /// sets every value.
    /// </summary>
    class Address
    {
        public string ADDRESS1 { get; set; }
        public string ADDRESS2 { get; set; }
        public string ADDRESS3 { get; set; }
        public string ADDRESS4 { get; set; }
        public string POST_CODE { get; set; }
        public string CONTACT { get; set; }
        public string REF { get; set; }
        public string TELEPHONE { get; set; }
        public string E_MAIL { get; set; }

        public Address()
        {
        }
    }
}
