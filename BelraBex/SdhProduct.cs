namespace BelraBex
{
    /// <summary>
    /// A product of SdlProducts.
    /// </summary>
    public class SdhProduct
    {
        public int ProductID { get; set; }
        public int ProductTypeID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
        public bool IsHidden { get; set; }
    }

    /// <summary>
    /// A product type of SdlProductTypes; ProductTypeType 0 is accommodation.
    /// </summary>
    public class SdhProductType
    {
        public int ProductTypeID { get; set; }
        public string Name { get; set; }
        public int ProductTypeType { get; set; }
        public bool IsActive { get; set; }
        public int MaxPax { get; set; }
    }
}
