using System.Collections.Generic;
using System.Data;
using BelraBex.Structs;
using SBase;

namespace BelraBex
{
    /// <summary>
    /// Names of contacts (SdContacts).
    /// </summary>
    public class GarletorContact
    {
        /// <summary>
        /// "Title Lastname" of the contact; "" for an unknown contact.
        /// </summary>
        public static string GetTitleSurname(int pContactID)
        {
            return twoNames("SELECT T.Name, C.Lastname FROM " + GarletorCache.GetSharedTableName("SdContacts") + " C LEFT JOIN " + GarletorCache.GetSharedTableName("GarletorTitles") + " T ON T.TitleID=C.TitleID WHERE C.ContactID=@ContactID", pContactID);
        }

        /// <summary>
        /// "Firstname Lastname" of the contact; "" for an unknown contact.
        /// </summary>
        public static string GetNameSurname(int pContactID)
        {
            return twoNames("SELECT Firstname, Lastname FROM " + GarletorCache.GetSharedTableName("SdContacts") + " WHERE ContactID=@ContactID", pContactID);
        }

        /// <summary>
        /// The two columns that pSQL reads for the contact (@ContactID), joined by a space; "" for an unknown contact.
        /// </summary>
        private static string twoNames(string pSQL, int pContactID)
        {
            DataTable _table = HelperClass.GetDataSetTable(HelperClass.GetDataSet2(pSQL, new List<DBParam> { new DBParam { Name = "@ContactID", DBType = DbType.Int32, Value = pContactID } }));
            return _table.Rows.Count == 0 ? "" : (Utils.SQLObjectGetString(_table.Rows[0][0]) + " " + Utils.SQLObjectGetString(_table.Rows[0][1])).Trim();
        }
    }

    /// <summary>
    /// The contact names under the name the cash-up code uses.
    /// </summary>
    public class SdlContact : GarletorContact { }
}
