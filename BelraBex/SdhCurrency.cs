namespace BelraBex
{
    /// <summary>
    /// A currency of SdlCurrencies.
    /// </summary>
    public class SdhCurrency
    {
        public int CurrencyID { get; set; }
        public string Symbol { get; set; }
    }
}
