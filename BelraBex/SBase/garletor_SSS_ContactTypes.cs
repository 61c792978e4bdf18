namespace SBase
{
    /// <summary>
    /// The kinds of contact (SdContacts.ContactTypeID, named in GarletorContactTypes).
    /// </summary>
    public enum garletor_SSS_ContactTypes
    {
        Customer = 1,
        Employee = 2,
        Ta_Agent = 3,
        To_TourOperator = 4,
        Ti_TourOperator = 5,
        Company = 6,
        Other = 7,
        PCO = 8,
        Supplier = 9,
        InternetChannel = 10,
        Reservation = 11
    }
}
