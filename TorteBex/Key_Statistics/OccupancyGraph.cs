/*
 * Builds a daily occupancy report for the active venue over a date range. For each night it
 * queries reservation counts, guest numbers and accommodation transaction totals, sets them
 * against room and bed capacity counted from the cached product list, and sums them into period
 * totals and occupancy percentages. The constructor runs the whole pipeline and also lays the
 * figures out in an Excel sheet with two charts, whose bytes GetBytes returns; CalcOccupancyGraph
 * runs only the calculation and returns the filled struct. Both set the date fields and mViewOnly
 * first, then go through printOccInfo to getOccInfo, which builds the filter strings once, queries
 * day by day, and hands the day array to the view and print steps.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DatabaseHandlers;
using SBase;

namespace TorteBex.Key_Statistics
{
	public class OccupancyGraph
	{
		/// <summary>
		/// Holds the criteria going in and the period totals coming out. Because it is a struct it
		/// is copied on every call, so results reach the caller only through
		/// mRefreshCalculateViewData, which CalcOccupancyGraph returns.
		/// </summary>
		public struct OccGraphStruct
		{
			/// <summary>
			/// Filled by viewOccDetails: TotalRooms and TotalBeds are the capacity from
			/// getTotalRooms, the night fields are sums over every day, AccValue sums the daily
			/// transaction totals, and RoomOcc and BedOcc are percentages.
			/// </summary>
			public int TotalRooms;
			public int AdultNight;
			public int ChildrenNight;
			public int TotalBeds;
			public int RoomNights;
			public int BedNights;
			public decimal AccValue;
			public decimal RoomOcc;
			public decimal BedOcc;
			/// <summary>
			/// Criteria follow. For the int ids, -1 means no filter and a value above -1 filters on
			/// that id; Room is used only when Product is true.
			/// </summary>
			public bool Product;
			/// <summary>
			/// When false, complimentary reservation types are left out of the counts and their
			/// rooms and beds are taken off each night's capacity; when true, complimentary types
			/// are counted like any other against full capacity.
			/// </summary>
			public bool Complimentary;
			public int Type;
			public int BusSource;
			public int Nationality;
			public int ReservationStatus;
			/// <summary>
			/// For BookedBy and PayResp, a value below -1 selects reservations whose account column
			/// IS NULL.
			/// </summary>
			public int BookedBy;
			public int PayResp;
			public int ResText1;
			public int Room;
			/// <summary>
			/// Product types whose products are counted; an OR-list of them limits both queries and
			/// the capacity count.
			/// </summary>
			public List<BelraBex.Structs.TypeStruct> ProductTypes;
		}

		/// <summary>
		/// One night's figures; mMaxRooms and mMaxPax are that night's capacity, already reduced by
		/// complimentary stays when those are excluded.
		/// </summary>
		public struct OccItem
		{
			public int mAdults;
			public int mChild1;
			public int mChild2;
			public int mChild3;

			public int mRooms;
			public int mMaxRooms;
			public int mMaxPax;
			public decimal mAccValue;
		}

		/// <summary>
		/// Workbook built by the constructor; CalcOccupancyGraph does not write to it.
		/// </summary>
		private ExcelApplication mExcelView;
		/// <summary>
		/// Write cursor shared by printOccDetails and printGraph: printGraph reads the mRow left
		/// after the totals row to find the last data row.
		/// </summary>
		private int mCol = 1;
		private int mRow = 1;
		private DateTime mStartDate;
		/// <summary>
		/// Held as the last second of the chosen end day so that whole days are counted.
		/// </summary>
		private DateTime mEndDate;
		/// <summary>
		/// True skips the sheet and charts and only computes totals.
		/// </summary>
		private bool mViewOnly;
		private OccGraphStruct mRefreshCalculateViewData;

		public OccupancyGraph(DateTime pStartDate, DateTime pEndDate, OccGraphStruct pOccGraphStruct)
		{
			mStartDate = pStartDate;
			// Example: an end date of 3 Jan becomes 3 Jan 23:59:59, so a range starting 1 Jan
			// gives (2 days 23:59:59).Days + 1 = 3 days in getOccInfo.
			mEndDate = pEndDate.AddDays(1).AddSeconds(-1);
			mCol = mRow = 1;
			List<string> sheets = new List<string>();
			sheets.Add("Occupancy Graph");

			mExcelView = new ExcelApplication("OccupancyGraph");
			mViewOnly = false;
			// Runs the full pipeline with mViewOnly false, so the sheet is filled before the
			// constructor returns.
			printOccInfo(pOccGraphStruct.ProductTypes, pOccGraphStruct);
		}

		public OccGraphStruct CalcOccupancyGraph(DateTime pStartDate, DateTime pEndDate, OccGraphStruct pOccGraphStruct)
		{
			mStartDate = pStartDate;
			mEndDate = pEndDate.AddDays(1).AddSeconds(-1);

			mViewOnly = true;
			// Seeded with the input so the criteria are kept; viewOccDetails overwrites it with
			// the filled copy.
			mRefreshCalculateViewData = pOccGraphStruct;

			printOccInfo(pOccGraphStruct.ProductTypes, pOccGraphStruct);

			return mRefreshCalculateViewData;
		}

		/// <summary>
		/// Builds the reservation and transaction filters once and passes them to getOccInfo, which
		/// appends them to every daily query.
		/// </summary>
		private void printOccInfo(List<BelraBex.Structs.TypeStruct> pProductTypes, OccGraphStruct pOccGraphStruct)
		{
			getOccInfo(mStartDate, mEndDate, getResSQLString(pProductTypes, pOccGraphStruct), getTransSQLString(pProductTypes, pOccGraphStruct), pProductTypes, pOccGraphStruct);
		}

		private void getOccInfo(DateTime pStartDate, DateTime pEndDate, string pResWhereStr, string pTransWhereStr, List<BelraBex.Structs.TypeStruct> pProductTypes, OccGraphStruct pOccGraphStruct)
		{
			// One slot per calendar day, counting both ends.
			int mDays = ((pEndDate - pStartDate).Days + 1);
			OccItem[] mItemArray = new OccItem[mDays];

			string mQry, mAccValueQry;
			int mCount = 0;

			DateTime mCurrentTime = pStartDate.Date;

			mCol = 1;

			int mMaxRooms, mMaxPax;

			// Capacity is counted once for the whole range and copied into each day before that
			// day's complimentary stays are subtracted.
			getTotalRooms(out mMaxRooms, out mMaxPax, pProductTypes, pOccGraphStruct);

			try
			{
				for (int mI = 0; mI < mItemArray.Length; mI++)
				{
					// Per-day accommodation value: the sum of uncancelled transaction amounts
					// effective on the night that are tied to both a product and a reservation.
					mAccValueQry = "SELECT SUM(Amount) FROM SdTransactions (NOLOCK) WHERE Cancel_TransactionID IS NULL AND DateEffective=@Date AND ProductID IS NOT NULL AND ReservationID IS NOT NULL";

					// The reservation criteria are rebuilt here without a leading AND so they can
					// sit inside a WHERE on SdReservations; they mirror getResSQLString apart from
					// the product filter, which arrives with pTransWhereStr.
					string mwhere = string.Empty;

					if (pOccGraphStruct.Nationality > -1)
					{
						mwhere = mwhere + " SdReservations.ContactID IN (SELECT ContactID " + "FROM " + BelraBex.SdlCache.GetSharedTableName("SdContacts") + " (NOLOCK) " + "LEFT OUTER JOIN " + BelraBex.SdlCache.GetSharedTableName("SlCountries") + " (NOLOCK) ON " + BelraBex.SdlCache.GetSharedTableName("SdContacts") + ".CountryID = " + BelraBex.SdlCache.GetSharedTableName("SlCountries") + ".CountryID " + "WHERE " + BelraBex.SdlCache.GetSharedTableName("SdContacts") + ".CountryID = " + pOccGraphStruct.Nationality.ToString() + " )";
					}

					if (pOccGraphStruct.Type > -1)
					{
						if (!string.IsNullOrEmpty(mwhere))
						{
							mwhere = mwhere + " AND";
						}
						mwhere = mwhere + " SdReservations.ReservationTypeID = " + pOccGraphStruct.Type.ToString();
					}

					if (pOccGraphStruct.ReservationStatus > -1)
					{
						if (!string.IsNullOrEmpty(mwhere))
						{
							mwhere = mwhere + " AND";
						}
						mwhere = mwhere + " SdReservations.ReservationStatusID = " + pOccGraphStruct.ReservationStatus.ToString();
					}

					if (pOccGraphStruct.ResText1 > -1)
					{
						if (!string.IsNullOrEmpty(mwhere))
						{
							mwhere = mwhere + " AND";
						}
						mwhere = mwhere + " SdReservations.ContactID IN " + "(SELECT ContactID " + "FROM " + BelraBex.SdlCache.GetSharedTableName("SdContacts") + " (NOLOCK) " + "LEFT OUTER JOIN SdlMarketCategories (NOLOCK) ON " + BelraBex.SdlCache.GetSharedTableName("SdContacts") + ".MarketCategoryID = SdlMarketCategories.MarketCategoryID " + "WHERE " + BelraBex.SdlCache.GetSharedTableName("SdContacts") + ".MarketCategoryID= " + pOccGraphStruct.ResText1.ToString() + " )";
					}

					if (pOccGraphStruct.BusSource > -1)
					{
						if (!string.IsNullOrEmpty(mwhere))
						{
							mwhere = mwhere + " AND";
						}
						mwhere = mwhere + " SdReservations.ReferalID = " + pOccGraphStruct.BusSource.ToString();
					}

					// Unlike the plain ids, BookedBy and PayResp are tested with != -1, so a value
					// below -1 adds the IS NULL test instead of being ignored.
					if (pOccGraphStruct.BookedBy != -1)
					{
						if (!string.IsNullOrEmpty(mwhere))
						{
							mwhere = mwhere + " AND";
						}

						if (pOccGraphStruct.BookedBy > -1)
						{
							mwhere = mwhere + " SdReservations.Other_AccountID = " + pOccGraphStruct.BookedBy.ToString();
						}
						else
						{
							mwhere = mwhere + " SdReservations.Other_AccountID IS NULL";
						}
					}

					if (pOccGraphStruct.PayResp != -1)
					{
						if (!string.IsNullOrEmpty(mwhere))
						{
							mwhere = mwhere + " AND";
						}

						if (pOccGraphStruct.PayResp > -1)
						{
							mwhere = mwhere + " SdReservations.Agent_AccountID = " + pOccGraphStruct.PayResp.ToString();
						}
						else
						{
							mwhere = mwhere + " SdReservations.Agent_AccountID IS NULL";
						}
					}

					// The subquery is added only if some criterion was set, so an empty condition
					// never follows WHERE.
					if (!string.IsNullOrEmpty(mwhere))
					{
						mAccValueQry = mAccValueQry + " AND ReservationID IN (SELECT ReservationID FROM SdReservations WITH (NOLOCK) WHERE " + mwhere + ")";
					}

					// Adds the no-show exclusion and the product filter from getTransSQLString.
					mAccValueQry = mAccValueQry + pTransWhereStr;

					// Columns 0 to 4: the reservation count, used as the night's occupied rooms,
					// and the sums of adults and the three child bands.
					mQry = " SELECT COUNT(*),SUM(SdReservations.Adults),SUM(SdReservations.Child1),SUM(SdReservations.Child2),SUM(SdReservations.Child3)";
					if (!pOccGraphStruct.Complimentary)
					{
						// Column 5: complimentary reservations staying the night, with the same
						// venue, active, no-show, status and user filters; the filter text is
						// retargeted from SdReservations to the subR alias so it binds to the
						// subquery.
						mQry += ",(SELECT COUNT(*) FROM SdReservations AS subR (NOLOCK) WHERE ((subR.DateDepart>@Date AND subR.DateArrival<=@Date)" + " OR (subR.DateDepart=@Date AND subR.DateArrival=@Date)) AND subR.IsActive=" + DatabaseHandler.SQLBoolean(true) + " AND subR.VenueID=" + BelraBex.SdlCache.ActiveVenue.VenueID + " AND subR.NoShow="
							 + DatabaseHandler.SQLBoolean(false) + " AND subR.ReservationStatusID<>" + ((int)BelraBex.SdlDBEnums.ReservationStatus.CANCELLED)
							 + pResWhereStr.Replace("SdReservations.", "subR.");

						// Column 6: the sum of the product type MaxPax for each such complimentary
						// stay, which is the number of beds they take out of capacity.
						mQry += " AND subR.ReservationTypeID IN (SELECT SdlReservationTypes.ReservationTypeID FROM SdlReservationTypes (NOLOCK) WHERE SdlReservationTypes.IsComplimentary=" + DatabaseHandler.SQLBoolean(true) + " AND SdlReservationTypes.IsActive=" + DatabaseHandler.SQLBoolean(true) + "))," + "(SELECT SUM(maxBN) FROM (SELECT (SELECT MaxPax FROM SdlProductTypes (NOLOCK) WHERE ProductTypeID = (SELECT p.ProductTypeID FROM SdlProducts AS p (NOLOCK) WHERE p.ProductID = subR.ProductID)) AS maxBN " +
											" FROM SdReservations AS subR (NOLOCK) WHERE ((subR.DateDepart>@Date AND subR.DateArrival<=@Date)" + " OR (subR.DateDepart=@Date AND subR.DateArrival=@Date)) AND subR.IsActive=" + DatabaseHandler.SQLBoolean(true) + " AND subR.VenueID=" + BelraBex.SdlCache.ActiveVenue.VenueID + " AND subR.NoShow="
							 + DatabaseHandler.SQLBoolean(false) + " AND subR.ReservationStatusID<>" + ((int)BelraBex.SdlDBEnums.ReservationStatus.CANCELLED)
							 + pResWhereStr.Replace("SdReservations.", "subR.");

						mQry += " AND subR.ReservationTypeID IN (SELECT SdlReservationTypes.ReservationTypeID FROM SdlReservationTypes (NOLOCK) WHERE SdlReservationTypes.IsComplimentary=" + DatabaseHandler.SQLBoolean(true) + " AND SdlReservationTypes.IsActive=" + DatabaseHandler.SQLBoolean(true) + ")) AS bedsData)";
					}

					// A reservation occupies @Date if it arrived on or before it and departs after
					// it, or if it arrives and departs on that same day.
					mQry += " FROM SdReservations (NOLOCK) "
						 + "WHERE ((SdReservations.DateDepart>@Date AND SdReservations.DateArrival<=@Date)" + " OR (SdReservations.DateDepart=@Date AND SdReservations.DateArrival=@Date)) AND SdReservations.VenueID=" + BelraBex.SdlCache.ActiveVenue.VenueID + " AND SdReservations.IsActive=" + DatabaseHandler.SQLBoolean(true) + " AND SdReservations.ReservationStatusID<>" + ((int)BelraBex.SdlDBEnums.ReservationStatus.CANCELLED)
						 + " AND SdReservations.NoShow=" + DatabaseHandler.SQLBoolean(false) + pResWhereStr;

					// The main counts then keep only non-complimentary types, so complimentary
					// stays are neither counted as occupancy nor left in capacity.
					if (!pOccGraphStruct.Complimentary)
					{
						mQry += " AND SdReservations.ReservationTypeID IN (SELECT SdlReservationTypes.ReservationTypeID FROM SdlReservationTypes (NOLOCK) WHERE SdlReservationTypes.IsComplimentary=" + DatabaseHandler.SQLBoolean(false) + " AND SdlReservationTypes.IsActive=" + DatabaseHandler.SQLBoolean(true) + ")";
					}
					// Every grouped column is fixed by the WHERE, so this yields at most one row;
					// with no matching reservation it yields none and the day keeps its zero
					// defaults.
					mQry += " GROUP BY SdReservations.IsActive,SdReservations.VenueID";

					List<BelraBex.Structs.DBParam> dbParams = new List<BelraBex.Structs.DBParam>();
					BelraBex.Structs.DBParam param = new BelraBex.Structs.DBParam();
					param.Name = "@Date";
					param.DBType = DbType.DateTime;


					// Midnight of day mI, since mCurrentTime comes from pStartDate.Date.
					param.Value = mCurrentTime.AddDays(mI);
					dbParams.Add(param);

					DataTable dt = HelperClass.GetDataSetTable(HelperClass.GetDataSet2(mQry, dbParams));
					DataTable dtAccValue = HelperClass.GetDataSetTable(HelperClass.GetDataSet2(mAccValueQry, dbParams));

					// Defaults for a day with no rows; capacity starts at the full totals and
					// stays there if no paying reservation matches that night.
					mItemArray[mCount].mRooms = mItemArray[mCount].mAdults = mItemArray[mCount].mChild1 = mItemArray[mCount].mChild2 = mItemArray[mCount].mChild3 = 0;
					mItemArray[mCount].mAccValue = 0;
					mItemArray[mCount].mMaxRooms = mMaxRooms;
					mItemArray[mCount].mMaxPax = mMaxPax;

					if (dt.Rows.Count > 0)
					{
						foreach (DataRow dr in dt.Rows)
						{
							// A value that SQLObjectGetId maps to -1 is read as 0.
							mItemArray[mCount].mRooms = (Utils.SQLObjectGetId(dr[0]) == -1 ? 0 : Convert.ToInt32(dr[0]));
							mItemArray[mCount].mAdults = (Utils.SQLObjectGetId(dr[1]) == -1 ? 0 : Convert.ToInt32(dr[1]));
							mItemArray[mCount].mChild1 = (Utils.SQLObjectGetId(dr[2]) == -1 ? 0 : Convert.ToInt32(dr[2]));
							mItemArray[mCount].mChild2 = (Utils.SQLObjectGetId(dr[3]) == -1 ? 0 : Convert.ToInt32(dr[3]));
							mItemArray[mCount].mChild3 = (Utils.SQLObjectGetId(dr[4]) == -1 ? 0 : Convert.ToInt32(dr[4]));
							// Example: 20 rooms and 2 complimentary stays give mMaxRooms 18. When
							// Complimentary is true, columns 5 and 6 are not in the query and the
							// ternary keeps them from being read.
							mItemArray[mCount].mMaxRooms = mMaxRooms - (pOccGraphStruct.Complimentary ? 0 : (Utils.SQLObjectGetId(dr[5]) == -1 ? 0 : Convert.ToInt32(dr[5])));
							mItemArray[mCount].mMaxPax = mMaxPax - (pOccGraphStruct.Complimentary ? 0 : (Utils.SQLObjectGetId(dr[6]) == -1 ? 0 : Convert.ToInt32(dr[6])));
						}
					}

					// A SUM with no GROUP BY returns one row even with no matching transactions;
					// its value is read through SQLObjectGetDecimal.
					if (dtAccValue.Rows.Count > 0)
					{
						foreach (DataRow dr in dtAccValue.Rows)
						{
							mItemArray[mCount].mAccValue = Utils.SQLObjectGetDecimal(dr[0]);
						}
					}
					// mCount moves in step with mI.
					mCount++;
				}

				// Both branches fill the totals; only the full run writes the sheet and charts,
				// and printGraph must follow printOccDetails because it uses the row that method
				// stopped on.
				if (mViewOnly)
				{
					viewOccDetails(mItemArray, pProductTypes, pOccGraphStruct);
				}
				else
				{
					viewOccDetails(mItemArray, pProductTypes, pOccGraphStruct);
					printOccDetails(mItemArray);
					printGraph();
				}
			}
			catch (Exception Ex)
			{
				// Any failure is rethrown as a new Exception with the same message and the
				// original as its inner exception.
				throw new Exception(Ex.Message, Ex);
			}
		}

		/// <summary>
		/// Returns conditions that each start with AND, to be appended after the fixed WHERE of the
		/// reservation queries, or an empty string when nothing is selected.
		/// </summary>
		private string getResSQLString(List<BelraBex.Structs.TypeStruct> pProductTypes, OccGraphStruct pOccGraphStruct)
		{
			string mwhere = "";

			if (pOccGraphStruct.Nationality > -1)
			{
				mwhere = mwhere + " AND SdReservations.ContactID IN (SELECT ContactID " + "FROM " + BelraBex.SdlCache.GetSharedTableName("SdContacts") + " (NOLOCK) " + "LEFT OUTER JOIN " + BelraBex.SdlCache.GetSharedTableName("SlCountries") + " (NOLOCK) ON " + BelraBex.SdlCache.GetSharedTableName("SdContacts") + ".CountryID = " + BelraBex.SdlCache.GetSharedTableName("SlCountries") + ".CountryID " +
					 "WHERE " + BelraBex.SdlCache.GetSharedTableName("SdContacts") + ".CountryID = " + pOccGraphStruct.Nationality.ToString() + " )";
			}

			if (pOccGraphStruct.Type > -1)
			{
				mwhere = mwhere + " AND SdReservations.ReservationTypeID = " + pOccGraphStruct.Type.ToString();
			}

			if (pOccGraphStruct.ReservationStatus > -1)
			{
				mwhere = mwhere + " AND SdReservations.ReservationStatusID = " + pOccGraphStruct.ReservationStatus.ToString();
			}

			if (pOccGraphStruct.ResText1 > -1)
			{
				mwhere = mwhere + " AND SdReservations.ContactID IN " + "(SELECT ContactID " + "FROM " + BelraBex.SdlCache.GetSharedTableName("SdContacts") + " (NOLOCK) " + "LEFT OUTER JOIN SdlMarketCategories (NOLOCK) ON " + BelraBex.SdlCache.GetSharedTableName("SdContacts") + ".MarketCategoryID = SdlMarketCategories.MarketCategoryID " +
					 "WHERE " + BelraBex.SdlCache.GetSharedTableName("SdContacts") + ".MarketCategoryID= " + pOccGraphStruct.ResText1.ToString() + " )";
			}

			if (pOccGraphStruct.BusSource > -1)
			{
				mwhere = mwhere + " AND SdReservations.ReferalID = " + pOccGraphStruct.BusSource.ToString();
			}

			// Above -1 filters on the account, below -1 asks for no account, and exactly -1 adds
			// nothing.
			if (pOccGraphStruct.BookedBy > -1)
			{
				mwhere = mwhere + " AND SdReservations.Other_AccountID = " + pOccGraphStruct.BookedBy.ToString();
			}
			else if (pOccGraphStruct.BookedBy < -1)
			{
				mwhere = mwhere + " AND SdReservations.Other_AccountID IS NULL";
			}

			if (pOccGraphStruct.PayResp > -1)
			{
				mwhere = mwhere + " AND SdReservations.Agent_AccountID = " + pOccGraphStruct.PayResp.ToString();
			}
			else if (pOccGraphStruct.PayResp < -1)
			{
				mwhere = mwhere + " AND SdReservations.Agent_AccountID IS NULL";
			}

			// A single Room overrides the type list; otherwise, and always when Product is false,
			// the types form one bracketed OR group.
			if (pOccGraphStruct.Product)
			{
				if (pOccGraphStruct.Room > -1)
				{
					mwhere = mwhere + " AND SdReservations.ProductID = " + pOccGraphStruct.Room.ToString();
				}
				else
				{
					// Example: types 3 and 5 give ' AND (SdReservations.ProductID IN (... = 3) OR
					// SdReservations.ProductID IN (... = 5))'; an empty list adds nothing and
					// leaves products unrestricted.
					for (int i = 0; i < pProductTypes.Count; i++)
					{
						if (i == 0)
						{
							mwhere = mwhere + " AND (SdReservations.ProductID IN (SELECT ProductID From SdlProducts (NOLOCK) WHERE ProductTypeID = " + pProductTypes[i].TypeID.ToString() + ")";
						}
						else
						{
							mwhere = mwhere + " OR SdReservations.ProductID IN (SELECT ProductID From SdlProducts (NOLOCK) WHERE ProductTypeID = " + pProductTypes[i].TypeID.ToString() + ")";
						}

						if (i == pProductTypes.Count - 1)
						{
							mwhere += ")"; // need to close sql brackets
						}
					}
				}
			}
			else
			{
				for (int i = 0; i < pProductTypes.Count; i++)
				{
					if (i == 0)
					{
						mwhere = mwhere + " AND (SdReservations.ProductID IN (SELECT ProductID From SdlProducts (NOLOCK) WHERE ProductTypeID = " + pProductTypes[i].TypeID.ToString() + ")";
					}
					else
					{
						mwhere = mwhere + " OR SdReservations.ProductID IN (SELECT ProductID From SdlProducts (NOLOCK) WHERE ProductTypeID = " + pProductTypes[i].TypeID.ToString() + ")";
					}

					if (i == pProductTypes.Count - 1)
					{
						mwhere += ")"; // need to close sql brackets
					}
				}
			}
			return mwhere;
		}

		/// <summary>
		/// Transaction-side filter: unlike the reservation filter it starts with a no-show
		/// exclusion and targets the transaction's own ProductID; the other criteria are added in
		/// getOccInfo.
		/// </summary>
		private string getTransSQLString(List<BelraBex.Structs.TypeStruct> pProductTypes, OccGraphStruct pOccGraphStruct)
		{
			string mwhere = "";

			mwhere = mwhere + " AND ReservationID IN (SELECT ReservationID FROM SdReservations (NOLOCK) WHERE NoShow=" + DatabaseHandler.SQLBoolean(false) + ")";

			if (pOccGraphStruct.Product)
			{
				if (pOccGraphStruct.Room > -1)
				{
					mwhere = mwhere + " AND ProductID = " + pOccGraphStruct.Room.ToString();
				}
				else
				{
					for (int i = 0; i < pProductTypes.Count; i++)
					{
						if (i == 0)
						{
							mwhere = mwhere + " AND (ProductID IN (SELECT ProductID From SdlProducts (NOLOCK) WHERE ProductTypeID = " + pProductTypes[i].TypeID.ToString() + ")";
						}
						else
						{
							mwhere = mwhere + " OR ProductID IN (SELECT ProductID From SdlProducts (NOLOCK) WHERE ProductTypeID = " + pProductTypes[i].TypeID.ToString() + ")";
						}

						if (i == pProductTypes.Count - 1)
						{
							mwhere += ")"; // need to close sql brackets
						}
					}
				}
			}
			else
			{
				for (int i = 0; i < pProductTypes.Count; i++)
				{
					if (i == 0)
					{
						mwhere = mwhere + " AND (ProductID IN (SELECT ProductID From SdlProducts (NOLOCK) WHERE ProductTypeID = " + pProductTypes[i].TypeID.ToString() + ")";
					}
					else
					{
						mwhere = mwhere + " OR ProductID IN (SELECT ProductID From SdlProducts (NOLOCK) WHERE ProductTypeID = " + pProductTypes[i].TypeID.ToString() + ")";
					}

					if (i == pProductTypes.Count - 1)
					{
						mwhere += ")"; // need to close sql brackets
					}
				}
			}
			return mwhere;
		}

		/// <summary>
		/// Counts rooms and their bed capacity from the cached products rather than the database,
		/// keeping active, non-hidden accommodation products that pass the product selection in the
		/// criteria.
		/// </summary>
		private void getTotalRooms(out int totalRooms, out int totalMaxPax, List<BelraBex.Structs.TypeStruct> pProductTypes, OccGraphStruct pOccGraphStruct)
		{
			totalRooms = 0;
			totalMaxPax = 0;

			if (BelraBex.SdlCache.Products != null)
			{
				foreach (BelraBex.SdhProduct P in BelraBex.SdlCache.Products)
				{
					if (P.IsActive)
					{
						if (BelraBex.SdlCache.IsAccommodation(P.ProductID) && !P.IsHidden)
						{
							if (pOccGraphStruct.Product)
							{
								if (pOccGraphStruct.Room > -1)
								{
									if (P.ProductID != pOccGraphStruct.Room)
									{
										continue;
									}
								}
								// Without a single room, the product types limit the rooms as they
								// limit the queries; an empty list sets no limit.
								else if (pProductTypes.Count > 0 && pProductTypes.Find(PT => PT.TypeID == P.ProductTypeID).TypeID <= 0)
								{
									continue;
								}
							}
							else
							{
								// Only products whose type matches a positive TypeID in the list
								// are counted.
								var mPT = pProductTypes.Find(PT => PT.TypeID == P.ProductTypeID);
								if (mPT.TypeID <= 0)
								{
									continue;
								}
							}
							totalRooms++;

							// Adds the MaxPax of the first active matching product type; a room
							// whose type is inactive or absent still counts as a room but adds no
							// beds.
							foreach (BelraBex.SdhProductType productType in BelraBex.SdlCache.ProductTypes)
							{
								if (productType.ProductTypeID == P.ProductTypeID && productType.IsActive)
								{
									totalMaxPax += productType.MaxPax;
									break;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Sums the day array into the struct. Percentages divide by the summed nightly capacity,
		/// not TotalRooms times days, so nights with complimentary stays lower the base.
		/// </summary>
		private void viewOccDetails(OccItem[] pItemArray, List<BelraBex.Structs.TypeStruct> pProductTypes, OccGraphStruct pOccGraphStruct)
		{
			int mAdults = 0, mChildren = 0, mChild1 = 0, mChild2 = 0, mChild3 = 0;
			int mRooms = 0, mBeds = 0;
			decimal mOccPC = 0, mAccVal = 0;
			int mMaxRoomNights = 0;
			int mMaxBedNights = 0;
			int mTotalR = 0, mTotalB = 0;

			// Totals are recomputed here only to report TotalRooms and TotalBeds.
			getTotalRooms(out mTotalR, out mTotalB, pProductTypes, pOccGraphStruct);

			for (int mI = 0; mI < pItemArray.Length; mI++)
			{
				mAdults += pItemArray[mI].mAdults;
				mChild1 += pItemArray[mI].mChild1;
				mChild2 += pItemArray[mI].mChild2;
				mChild3 += pItemArray[mI].mChild3;
				mRooms += pItemArray[mI].mRooms;
				mBeds += pItemArray[mI].mAdults + pItemArray[mI].mChild1 + pItemArray[mI].mChild2 + pItemArray[mI].mChild3;
				mAccVal += pItemArray[mI].mAccValue;
				mMaxRoomNights += pItemArray[mI].mMaxRooms;
				mMaxBedNights += pItemArray[mI].mMaxPax;
				mChildren += pItemArray[mI].mChild1 + pItemArray[mI].mChild2 + pItemArray[mI].mChild3;
			}
			pOccGraphStruct.AdultNight = mAdults;
			pOccGraphStruct.ChildrenNight = mChildren;
			pOccGraphStruct.AccValue = mAccVal;
			pOccGraphStruct.RoomNights = mRooms;
			pOccGraphStruct.BedNights = mBeds;
			pOccGraphStruct.TotalRooms = mTotalR;
			pOccGraphStruct.TotalBeds = mTotalB;

			if (mTotalR > 0)
			{
				// Example: 3 nights with capacity 10 each give 30, and 6 + 9 + 0 occupied rooms
				// give 100 * 15 / 30 = 50. A zero base is replaced by 1 so there is no division by
				// zero.
				mOccPC = (100m * mRooms) / (mMaxRoomNights == 0 ? 1 : mMaxRoomNights);
				pOccGraphStruct.RoomOcc = mOccPC;
			}
			else
			{
				pOccGraphStruct.RoomOcc = 0.00m;
			}

			if (mTotalB > 0)
			{
				mOccPC = (100m * mBeds) / (mMaxBedNights == 0 ? 1 : mMaxBedNights);
				pOccGraphStruct.BedOcc = mOccPC;
			}
			else
			{
				pOccGraphStruct.BedOcc = 0.00m;
			}

			// pOccGraphStruct is a copy, so this field is how the totals reach CalcOccupancyGraph.
			mRefreshCalculateViewData = pOccGraphStruct;
		}

		/// <summary>
		/// Writes the header block at the top, then the table from row 47 so the rows above it stay
		/// free for the charts, and finally a totals row.
		/// </summary>
		private void printOccDetails(OccItem[] pItemArray)
		{
			int mAdults = 0, mChildren = 0, mChild1 = 0, mChild2 = 0, mChild3 = 0;
			int mRooms = 0, mBeds = 0;
			decimal mAccVal = 0;
			double mMaxRoomNights = 0;
			double mMaxBedNights = 0;

			// View Page Setup
			mExcelView.setPageOrientation(true);

			// Venue
			mExcelView.setRowFontBold(mRow);
			mExcelView.setCellValue(mRow, mCol, BelraBex.SdlCache.ActiveVenue.Name);
			mRow++;

			mExcelView.setRowFontBold(mRow);
			mExcelView.setCellValue(mRow, mCol, "Occupancy for " + mStartDate.Date.ToString("dd/MM/yyyy") + " to " + mEndDate.Date.ToString("dd/MM/yyyy"));
			mRow++;

			// Date
			mExcelView.setRowFontBold(mRow);
			mExcelView.setCellValue(mRow, mCol, "Generated on " + DateTime.Now.ToString("dd/MM/yyyy  HH:mm:ss"));
			mRow++;

			// Description
			mExcelView.setCellValue(mRow++, mCol, "Occupancy Graph for user specified criteria.");

			mRow++;

			mCol = 1;
			// A header on row 47 puts the first data row at 48, the start row printGraph passes to
			// the charts.
			mRow = 47;

			// Table Header
			mExcelView.setRowFontBold(mRow);
			mExcelView.setCellValue(mRow, mCol, "Date");
			mExcelView.setColFormat(mCol, "dd/MM/yyyy");
			mExcelView.setColFontSize(mCol, 8);
			mExcelView.setColAlignment(mCol, System.Windows.Forms.HorizontalAlignment.Left);
			mExcelView.setColWidth(mCol++, 20);

			mExcelView.setCellValue(mRow, mCol, "Room Nights");
			mExcelView.setColFormat(mCol, "0");
			mExcelView.setColFontSize(mCol, 8);
			mExcelView.setColAlignment(mCol, System.Windows.Forms.HorizontalAlignment.Right);
			mExcelView.setColWidth(mCol++, 16);

			// Hidden column C holds the free rooms per night; printGraph charts B and C together
			// as a 100% stacked line.
			mExcelView.setColWidthHidden(mCol);
			mExcelView.setColFormat(mCol++, "0");

			mExcelView.setCellValue(mRow, mCol, "Bed Nights");
			mExcelView.setColFormat(mCol, "0");
			mExcelView.setColFontSize(mCol, 8);
			mExcelView.setColAlignment(mCol, System.Windows.Forms.HorizontalAlignment.Right);
			mExcelView.setColWidth(mCol++, 16);

			// Hidden column E holds the free beds per night and is charted with D.
			mExcelView.setColWidthHidden(mCol);
			mExcelView.setColFormat(mCol++, "0");

			mExcelView.setCellValue(mRow, mCol, "Adults Per Night");
			mExcelView.setColFormat(mCol, "0");
			mExcelView.setColFontSize(mCol, 8);
			mExcelView.setColAlignment(mCol, System.Windows.Forms.HorizontalAlignment.Right);
			mExcelView.setColWidth(mCol++, 16);

			// Child band headings come from the venue and are set as text cells.
			mExcelView.setCellFormatText(mRow, mCol);
			mExcelView.setCellValue(mRow, mCol, BelraBex.SdlCache.ActiveVenue.Child1Text);
			mExcelView.setColFontSize(mCol, 8);
			mExcelView.setColAlignment(mCol, System.Windows.Forms.HorizontalAlignment.Right);
			mExcelView.setColWidth(mCol++, 17);


			mExcelView.setCellFormatText(mRow, mCol);
			mExcelView.setCellValue(mRow, mCol, BelraBex.SdlCache.ActiveVenue.Child2Text);
			mExcelView.setColFontSize(mCol, 8);
			mExcelView.setColAlignment(mCol, System.Windows.Forms.HorizontalAlignment.Right);
			mExcelView.setColWidth(mCol++, 17);

			mExcelView.setCellFormatText(mRow, mCol);
			mExcelView.setCellValue(mRow, mCol, BelraBex.SdlCache.ActiveVenue.Child3Text);
			mExcelView.setColFontSize(mCol, 8);
			mExcelView.setColAlignment(mCol, System.Windows.Forms.HorizontalAlignment.Right);
			mExcelView.setColWidth(mCol++, 17);

			mExcelView.setCellValue(mRow, mCol, "Room Nights %");
			mExcelView.setColFormat(mCol, "0.00");
			mExcelView.setColFontSize(mCol, 8);
			mExcelView.setColAlignment(mCol, System.Windows.Forms.HorizontalAlignment.Right);
			mExcelView.setColWidth(mCol++, 12);

			mExcelView.setCellValue(mRow, mCol, "Bed Nights %");
			mExcelView.setColFormat(mCol, "0.00");
			mExcelView.setColFontSize(mCol, 8);
			mExcelView.setColAlignment(mCol, System.Windows.Forms.HorizontalAlignment.Right);
			mExcelView.setColWidth(mCol++, 10);

			mExcelView.setCellValue(mRow++, mCol, "Acc Value");
			mExcelView.setColFormat(mCol, mExcelView.getCurrencyFormat());
			mExcelView.setColFontSize(mCol, 8);
			mExcelView.setColAlignment(mCol, System.Windows.Forms.HorizontalAlignment.Right);
			mExcelView.setColWidth(mCol++, 16);

			for (int mI = 0; mI < pItemArray.Length; mI++)
			{
				mCol = 1;

				// Data
				mExcelView.setCellValue(mRow, mCol++, mStartDate.AddDays(mI).ToString("dd/MM/yyyy"));
				mExcelView.setCellValue(mRow, mCol++, pItemArray[mI].mRooms);
				// The night's remaining room capacity, which feeds the hidden column.
				mExcelView.setCellValue(mRow, mCol++, pItemArray[mI].mMaxRooms - pItemArray[mI].mRooms);
				mExcelView.setCellValue(mRow, mCol++, pItemArray[mI].mAdults + pItemArray[mI].mChild1 + pItemArray[mI].mChild2 + pItemArray[mI].mChild3);
				mExcelView.setCellValue(mRow, mCol++, pItemArray[mI].mMaxPax - (pItemArray[mI].mAdults + pItemArray[mI].mChild1 + pItemArray[mI].mChild2 + pItemArray[mI].mChild3));
				mExcelView.setCellValue(mRow, mCol++, pItemArray[mI].mAdults);
				mExcelView.setCellValue(mRow, mCol++, pItemArray[mI].mChild1);
				mExcelView.setCellValue(mRow, mCol++, pItemArray[mI].mChild2);
				mExcelView.setCellValue(mRow, mCol++, pItemArray[mI].mChild3);
				// Percentages are computed in double and written as strings; a night with zero
				// capacity divides by 1.
				mExcelView.setCellValue(mRow, mCol++, ((double)pItemArray[mI].mRooms / ((pItemArray[mI].mMaxRooms == 0 ? 1 : pItemArray[mI].mMaxRooms)) * 100).ToString("0.00"));
				mExcelView.setCellValue(mRow, mCol++, ((double)(pItemArray[mI].mAdults + pItemArray[mI].mChild1 + pItemArray[mI].mChild2 + pItemArray[mI].mChild3) / ((pItemArray[mI].mMaxPax == 0 ? 1 : pItemArray[mI].mMaxPax)) * 100).ToString("0.00"));
				mExcelView.setCellValue(mRow++, mCol, pItemArray[mI].mAccValue.ToString("0.00"));

				mAdults += pItemArray[mI].mAdults;
				mChildren += pItemArray[mI].mChild1 + pItemArray[mI].mChild2 + pItemArray[mI].mChild3;
				mRooms += pItemArray[mI].mRooms;
				mBeds += pItemArray[mI].mAdults + pItemArray[mI].mChild1 + pItemArray[mI].mChild2 + pItemArray[mI].mChild3;
				mAccVal += pItemArray[mI].mAccValue;
				mChild1 += pItemArray[mI].mChild1;
				mChild2 += pItemArray[mI].mChild2;
				mChild3 += pItemArray[mI].mChild3;
				mMaxRoomNights += pItemArray[mI].mMaxRooms;
				mMaxBedNights += pItemArray[mI].mMaxPax;
			}

			mCol = 1;

			// Total
			mExcelView.setRowFontBold(mRow);
			mExcelView.setCellValue(mRow, mCol++, "Grand Totals");
			mExcelView.setCellValue(mRow, mCol++, mRooms);
			// Hidden columns get no total.
			mCol++;
			mExcelView.setCellValue(mRow, mCol++, mBeds);
			mCol++;
			mExcelView.setCellValue(mRow, mCol++, mAdults);
			mExcelView.setCellValue(mRow, mCol++, mChild1);
			mExcelView.setCellValue(mRow, mCol++, mChild2);
			mExcelView.setCellValue(mRow, mCol++, mChild3);
			// mRooms is an int but mMaxRoomNights is a double, so this is real division: 15 / 30 *
			// 100 gives 50.00.
			mExcelView.setCellValue(mRow, mCol++, (mRooms / (mMaxRoomNights == 0 ? 1 : mMaxRoomNights) * 100).ToString("0.00"));
			mExcelView.setCellValue(mRow, mCol++, (mBeds / (mMaxBedNights == 0 ? 1 : mMaxBedNights) * 100).ToString("0.00"));
			mExcelView.setCellValue(mRow++, mCol, mAccVal.ToString("0.00"));
		}

		private void printGraph()
		{
			// mRow sits one past the totals row, so mRow - 2 is the last day's row. Example: 3
			// days fill rows 48 to 50, totals go on 51, mRow is 52, and the charts span 48 to 50.
			string mLastRow = System.Convert.ToString(mRow - 2);
			// The room chart uses columns A, B and C and sits on the left; the bed chart uses A, D
			// and E and sits beside it.
			mExcelView.CreateChart(5, 60, 650, 450, "48", mLastRow, "A", "B", "C", "Room Occupancy for " + mStartDate.ToString("dd MMMM yyyy") + " - " + mEndDate.ToString("dd MMMM yyyy"), ExcelApplication.ChartTypes.xlLineStacked100);
			mExcelView.CreateChart(650, 60, 650, 450, "48", mLastRow, "A", "D", "E", "Bed Occupancy for " + mStartDate.ToString("dd MMMM yyyy") + " - " + mEndDate.ToString("dd MMMM yyyy"), ExcelApplication.ChartTypes.xlLineStacked100);
		}

		/// <summary>
		/// Meant to be called after construction; returns the workbook as bytes.
		/// </summary>
		public byte[] GetBytes()
		{
			return mExcelView.GetAsStreamBytes();
		}
	}
}
