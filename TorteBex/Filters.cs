namespace TorteBex.ReportHandler
{
    /// <summary>
    /// The values the reports filter on.
    /// </summary>
    public class Filters
    {
        public class Enums
        {
            /// <summary>
            /// The kind of a product type (SdlProductTypes.ProductTypeType).
            /// </summary>
            public enum PRODUCT_TYPE
            {
                Accomodation = 0
            }
        }
    }
}
