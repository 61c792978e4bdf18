namespace TorteBex
{
    /// <summary>
    /// A finished report: the sheet a report builder laid out, with the report's title, its
    /// information lines and its period written above the rows (see
    /// ReportConverter.Converter.ConvertFromExcel). It is saved as an .xlsx workbook.
    /// </summary>
    public class Report
    {
        #region Constructors

        internal Report(ClosedXML pSheet)
        {
            this.mSheet = pSheet;
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Writes the workbook to pPath as an .xlsx file, replacing any file there.
        /// </summary>
        public void SaveAs(string pPath)
        {
            this.mSheet.Workbook.SaveAs(pPath);
        }

        #endregion

        #region Fields

        private readonly ClosedXML mSheet;

        #endregion
    }
}
