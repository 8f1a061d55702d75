namespace Clients.AtolConnector.Models
{
    /// <summary>One item of an order as it is fiscalized: its sum, the discount on it, and what is paid.</summary>
    public class FiscalizationItem
    {
        public string Name { get; set; }
        public decimal Sum { get; set; }
        public decimal Discount { get; set; }
        public decimal Amount => Sum - Discount;
        public decimal? VatPercent { get; set; }
    }
}
