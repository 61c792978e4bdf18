namespace BelraBex
{
    /// <summary>
    /// A payment type of SdlPaymentTypes.
    /// </summary>
    public class GarletorPaymentType
    {
        public int PaymentTypeID { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// An expense type of SdlExpenseTypes.
    /// </summary>
    public class GarletorExpenseType
    {
        public int ExpenseTypeID { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// A levy of SdlLevies.
    /// </summary>
    public class LevyInfo
    {
        public int mLevyID;
        public string mName;
    }
}
