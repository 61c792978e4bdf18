namespace BelraBex
{
    /// <summary>
    /// The venue the program works for (SdVenues).
    /// </summary>
    public class GarletorVenueInfo
    {
        public int VenueID { get; set; }
        public string Name { get; set; }
        public int YearEnd { get; set; }
        public string PastelDepositCode { get; set; }
        public string Child1Text { get; set; }
        public string Child2Text { get; set; }
        public string Child3Text { get; set; }
    }
}
