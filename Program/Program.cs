/*
 * Runs one command-line job per call against the cash-up, report and occupancy code of BelraBex
 * and TorteBex, printing results to a writer and returning 0 or 1 as the exit code. Run dispatches
 * on the first argument. The plain commands each go to one private method. Every report except
 * occupancy goes through report, which builds a Report from the middle arguments and saves it to
 * the path given last. Parsing is strict: date, byDate and period raise FormatException on bad
 * input, and Run catches that and index errors in one place to print the usage line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BelraBex;
using TorteBex;
using TorteBex.Key_Statistics;

namespace ProgramStart
{
    /// <summary>
    /// The start of the program: each job is one command (see README.md).
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Printed by Run, with exit code 1, when a command is unknown or its arguments are
        /// missing, malformed or out of range, so keep it in step with the cases of Run and report.
        /// </summary>
        private const string Usage = "usage: Program.exe "
                                   + "cashup-users"
                                   + " | cashup <activeUserId> <cashOnHand> <userId>..."
                                   + " | cashup-history [<cashUpId> [<userId>]]"
                                   + " | cashup-list <userId> <cashUpId> detail|summary"
                                   + " | cashup-details <userId> <cashUpId> <heading> [consolidated]"
                                   + " | cash-on-hand"
                                   + " | cashup-view <userId> <cashUpId> [consolidated]"
                                   + " | report cashup <userId> <cashUpId> [consolidated] <out.xlsx>"
                                   + " | report day-end <reconId> summarised|detailed <out.xlsx>"
                                   + " | report occupancy <start> <end> <out.xlsx>"
                                   + " | occupancy <start> <end>"
                                   + " | report in-house <date> <out.xlsx>"
                                   + " | report by-product-type <start> <end> <mainCategory true|false> <out.xlsx>"
                                   + " | report by-product <start> <end> <out.xlsx>"
                                   + " | report transactions-log <start> <end> <accountId> <out.xlsx>"
                                   + " | report month-end <monthEndId> <out.xlsx>"
                                   + " | report invoices|cancelled-invoices <start> <end> <byDate 0|1|2> <out.xlsx>"
                                   + " | report credit-notes <start> <end> <out.xlsx>"
                                   + " | report contacts <start> <end> <venueId> [<field>=<value>...] <out.xlsx>"
                                   + " | report deposits <closeNo> <closeDate> <openingBalance> <previousCloseDate> <out.xlsx>"
                                   + " | report cancelled-functions <start> <end> <out.xlsx>"
                                   + " | report function-forecast <start> <end> <outOfService true|false> <status> <out.xlsx>"
                                   + " | report in-house-balances <out.xlsx>"
                                   + " | report newly-created <start> <end> <out.xlsx>"
                                   + " | report no-shows <start> <end> <out.xlsx>"
                                   + " | report outstanding-balances <start> <end> <status> <out.xlsx>";

        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the thread that calls
        /// Application.Run, which cashup-view does from this thread.
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            // The process exit code is whatever Run returns, and the console is the writer for
            // every command.
            return Run(args, Console.Out);
        }

        /// <summary>
        /// Runs the command of pArgs and writes what it shows to pOut. Wrong or missing arguments
        /// print the usage line and give 1.
        /// </summary>
        public static int Run(string[] pArgs, TextWriter pOut)
        {
            // The filter catches only the parsing and indexing exceptions, so any other exception
            // type propagates out of Run. A FormatException thrown inside a command also ends in
            // the usage line.
            try
            {
                // With no arguments the empty string matches no case and falls through to the
                // usage line. A missing later argument makes pArgs[n] throw
                // IndexOutOfRangeException, which ends the same way.
                switch (pArgs.Length > 0 ? pArgs[0] : "")
                {
                    case "cashup-users":
                        return cashupUsers(pOut);
                    case "cashup":
                        // Example: cashup 5 100.50 7 8 gives active user 5, cash on hand 100.50
                        // and user ids 7 and 8. The invariant culture reads '.' as the decimal
                        // point.
                        return cashup(int.Parse(pArgs[1]), decimal.Parse(pArgs[2], CultureInfo.InvariantCulture), pArgs.Skip(3).Select(int.Parse).ToList(), pOut);
                    case "cashup-history":
                        // A missing cash-up id or user id becomes -1 and is passed on as such.
                        return cashupHistory(pArgs.Length > 1 ? int.Parse(pArgs[1]) : -1, pArgs.Length > 2 ? int.Parse(pArgs[2]) : -1, pOut);
                    case "cashup-list":
                        // Any word other than detail or summary leaves the switch through break,
                        // which prints the usage line.
                        if (pArgs[3] != "detail" && pArgs[3] != "summary") break;
                        return cashupList(int.Parse(pArgs[1]), int.Parse(pArgs[2]), pArgs[3] == "detail", pOut);
                    case "cashup-details":
                        return cashupDetails(int.Parse(pArgs[1]), int.Parse(pArgs[2]), pArgs[3], pArgs.Length > 4 && pArgs[4] == "consolidated", pOut);
                    // This guarded case must stay ahead of the plain report case. When report has
                    // no second argument it throws IndexOutOfRangeException, which prints usage.
                    case "report" when pArgs[1] == "occupancy":
                        // The occupancy graph hands back the workbook's bytes, not a Report.
                        var _graph = period(pArgs[2], pArgs[3]);
                        // period rejects an end before the start before the graph is built. The
                        // bytes are written straight to pArgs[4], replacing any file there.
                        File.WriteAllBytes(pArgs[4], new OccupancyGraph(_graph.Start, _graph.End, occupancyFilters()).GetBytes());
                        pOut.WriteLine("Saved " + pArgs[4]);
                        return 0;
                    case "occupancy":
                        // Uses the same period checks as the occupancy report, but prints figures
                        // instead of saving a workbook.
                        var _figures = period(pArgs[1], pArgs[2]);
                        return occupancy(_figures.Start, _figures.End, pOut);
                    case "report":
                        // The middle arguments are those between the report name and the output
                        // path. For report no-shows <start> <end> out.xlsx the length is 5, so
                        // Skip(2).Take(2) passes the two dates and the last argument is the path.
                        report(pArgs[1], pArgs.Skip(2).Take(pArgs.Length - 3).ToArray()).SaveAs(pArgs[pArgs.Length - 1]);
                        pOut.WriteLine("Saved " + pArgs[pArgs.Length - 1]);
                        return 0;
                    case "cash-on-hand":
                        // Each row prints its notes value left-aligned in ten columns, followed by
                        // its coins value.
                        foreach (Cashup.CashOnHandModel _row in Cashup.PopulateCashOnHand())
                        {
                            pOut.WriteLine("{0,-10}{1}", _row.NotesValue, _row.CoinsValue);
                        }
                        return 0;
                    case "cashup-view":
                        // Nothing is written to pOut, and the command returns only after the
                        // window closes.
                        return cashupView(int.Parse(pArgs[1]), int.Parse(pArgs[2]), pArgs.Length > 3 && pArgs[3] == "consolidated");
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentOutOfRangeException)
            {
            }
            // Reached after a break, an unmatched command or a caught parsing error.
            pOut.WriteLine(Usage);
            return 1;
        }

        /// <summary>
        /// Builds the report pName from its arguments (the path of the .xlsx is not among them).
        /// </summary>
        private static Report report(string pName, string[] pArgs)
        {
            // Each case parses only the arguments its report needs and ignores extra ones. An
            // unknown name or a break falls to the FormatException at the end, which Run turns
            // into the usage line.
            switch (pName)
            {
                case "cashup":
                    // The flag and both ids also go to LoadCashUpTransNew, whose content the view
                    // is built from, so the view and its data describe the same cash-up.
                    bool _consolidated = pArgs.Length > 2 && pArgs[2] == "consolidated";
                    return new TorteBex.Cashup.CashUpNewReport().CashupReportNewView(int.Parse(pArgs[0]), int.Parse(pArgs[1]), _consolidated,
                                                                                     Cashup.LoadCashUpTransNew(int.Parse(pArgs[0]), int.Parse(pArgs[1]), _consolidated));
                case "day-end":
                    if (pArgs[1] != "summarised" && pArgs[1] != "detailed") break;
                    // summarised gives true and detailed gives false; the word was checked just
                    // above.
                    return new TorteBex.Day_End.DayEnd().doDayEnd(int.Parse(pArgs[0]), pArgs[1] == "summarised");
                case "in-house":
                    return new TorteBex.Transactions.InHouseReservation().InHouseReport(date(pArgs[0]));
                case "by-product-type":
                    return new TorteBex.Transactions.SummarisedByProdType().GetSummarisedByProdTypeReport(date(pArgs[0]), date(pArgs[1]), bool.Parse(pArgs[2]));
                case "by-product":
                    return new TorteBex.Transactions.SummarisedByProduct().GetSummarisedByProductReport(date(pArgs[0]), date(pArgs[1]));
                case "transactions-log":
                    return new TorteBex.Transactions.TransactionsLog().GetTransactionLogReport(date(pArgs[0]), date(pArgs[1]), int.Parse(pArgs[2]));
                case "month-end":
                    return new TorteBex.Month_End.ExportSelected().doExportMonthEnd(int.Parse(pArgs[0]));
                case "invoices":
                    return new TorteBex.Invoices.InvoiceDetails().GetInvoiceDetailsReport(date(pArgs[0]), date(pArgs[1]), byDate(pArgs[2]));
                case "cancelled-invoices":
                    return new TorteBex.Invoices.CancelledInvoiceDetails().GetCancelledInvoiceDetailsReport(date(pArgs[0]), date(pArgs[1]), byDate(pArgs[2]));
                case "credit-notes":
                    return new TorteBex.Invoices.CreditNoteDetails().GetCreditNotesDetailsReport(date(pArgs[0]), date(pArgs[1]));
                case "contacts":
                    // Each <field>=<value> sets that field of the report's filter model, e.g. CustomerCheckBox=true or CountryID=3.
                    object _filter = new TorteBex.Contact_And_Accounts.Contacts.ContactReportModel();
                    // The first three arguments are start, end and venue id, so only the rest are
                    // field assignments. Split('=') on CountryID=3 gives CountryID and 3, while a
                    // value holding a second '=' gives three parts and is rejected below.
                    foreach (string[] _pair in pArgs.Skip(3).Select(P => P.Split('=')))
                    {
                        // GetField matches public fields by exact, case-sensitive name and returns
                        // null for an unknown name.
                        System.Reflection.FieldInfo _field = _filter.GetType().GetField(_pair[0]);
                        if (_field == null || _pair.Length != 2) throw new FormatException();
                        // A bool field takes true or false; every other field is given an int.
                        _field.SetValue(_filter, _field.FieldType == typeof(bool) ? bool.Parse(_pair[1]) : (object)int.Parse(_pair[1]));
                    }
                    // Because the filter is held as object, SetValue changes the one boxed
                    // instance if the model is a value type, and that instance is the one cast
                    // back here.
                    return new TorteBex.Contact_And_Accounts.Contacts().GetContactsReport(date(pArgs[0]), date(pArgs[1]), int.Parse(pArgs[2]),
                                                                                          (TorteBex.Contact_And_Accounts.Contacts.ContactReportModel)_filter);
                case "deposits":
                    return new TorteBex.Accounting_Close_and_Post.DepositsReceivedAndApplied().DepositsReceivedAndAppliedReport(int.Parse(pArgs[0]), date(pArgs[1]),
                                                                                          decimal.Parse(pArgs[2], CultureInfo.InvariantCulture), date(pArgs[3]));
                case "cancelled-functions":
                    return new TorteBex.Conference.CancelledFunctions().GetCancelledFunctionsReport(date(pArgs[0]), date(pArgs[1]));
                case "function-forecast":
                    return new TorteBex.Conference.FunctionForecast().FunctionForecastReport(date(pArgs[0]), date(pArgs[1]), bool.Parse(pArgs[2]), int.Parse(pArgs[3]));
                case "in-house-balances":
                    return new TorteBex.Reservations.InHouseGuestBalance().InHouseGuestBalanceReport();
                case "newly-created":
                    return new TorteBex.Reservations.NewlyCreated().NewlyCreatedReport(date(pArgs[0]), date(pArgs[1]));
                case "no-shows":
                    return new TorteBex.Reservations.NoShows().NoShowsReport(date(pArgs[0]), date(pArgs[1]));
                case "outstanding-balances":
                    return new TorteBex.Reservations.OutstandingBalances().OutstandingBalancesReport(date(pArgs[0]), date(pArgs[1]), int.Parse(pArgs[2]));
            }
            throw new FormatException();
        }

        private static DateTime date(string pText)
        {
            // Only the exact yyyy-MM-dd form is accepted, so a one-digit month or day, or a time
            // part, throws FormatException and leads to the usage line.
            return DateTime.ParseExact(pText, "yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The invoice date a period applies to: 0 effective, 1 created, 2 cancelled.
        /// </summary>
        private static int byDate(string pText)
        {
            int _byDate = int.Parse(pText);
            // Values outside 0 to 2 are treated like unparsable text, so Run prints the usage
            // line.
            if (_byDate < 0 || _byDate > 2) throw new FormatException();
            return _byDate;
        }

        /// <summary>
        /// The days pStart to pEnd; an end before the start is a wrong argument.
        /// </summary>
        private static (DateTime Start, DateTime End) period(string pStart, string pEnd)
        {
            DateTime _start = date(pStart), _end = date(pEnd);
            // An end equal to the start is allowed and gives a one-day period.
            if (_end < _start) throw new FormatException();
            return (_start, _end);
        }

        /// <summary>
        /// The occupancy graph's filters with none set: every room, every reservation.
        /// </summary>
        private static OccupancyGraph.OccGraphStruct occupancyFilters()
        {
            // Used by both the occupancy workbook and the occupancy figures, so both apply the
            // same filters.
            return new OccupancyGraph.OccGraphStruct
            {
                Product = true, Room = -1, ProductTypes = new List<BelraBex.Structs.TypeStruct>(), Type = -1, BusSource = -1, Nationality = -1,
                ReservationStatus = -1, BookedBy = -1, PayResp = -1, ResText1 = -1
            };
        }

        /// <summary>
        /// The occupancy figures of the period (CalcOccupancyGraph).
        /// </summary>
        private static int occupancy(DateTime pStart, DateTime pEnd, TextWriter pOut)
        {
            OccupancyGraph.OccGraphStruct _filters = occupancyFilters();
            // The filters go to the constructor and again to CalcOccupancyGraph with the same
            // period. The returned value carries the totals printed below.
            OccupancyGraph.OccGraphStruct _occ = new OccupancyGraph(pStart, pEnd, _filters).CalcOccupancyGraph(pStart, pEnd, _filters);
            pOut.WriteLine(string.Format(CultureInfo.InvariantCulture, "Rooms {0}, beds {1}", _occ.TotalRooms, _occ.TotalBeds));
            pOut.WriteLine(string.Format(CultureInfo.InvariantCulture, "Room nights {0}, bed nights {1} (adults {2}, children {3})", _occ.RoomNights, _occ.BedNights, _occ.AdultNight, _occ.ChildrenNight));
            // The invariant culture fixes '.' as the decimal point, and values are rounded to two
            // places, so 83.3333 prints as 83.33.
            pOut.WriteLine(string.Format(CultureInfo.InvariantCulture, "Room occupancy {0:0.00} %, bed occupancy {1:0.00} %", _occ.RoomOcc, _occ.BedOcc));
            pOut.WriteLine(string.Format(CultureInfo.InvariantCulture, "Accommodation value {0:0.00}", _occ.AccValue));
            return 0;
        }

        private static int cashupUsers(TextWriter pOut)
        {
            pOut.WriteLine("Outstanding cash-ups: " + (Cashup.AnyOutstandingCashups() ? "yes" : "no"));
            foreach (Cashup.UsersModel _user in Cashup.LoadCashUpUsers())
            {
                // Each user line shows id, name, whether the cash-up button would be enabled, and
                // the text doCashUp returns with newlines removed so it stays on one line.
                pOut.WriteLine("{0} {1}: cash-up {2}; {3}", _user.UserID, _user.Username,
                               Cashup.CashupButtonEnabled(_user.UserID) ? "enabled" : "disabled",
                               Cashup.doCashUp(_user.UserID).MessageText.Replace("\n", ""));
            }
            return 0;
        }

        /// <summary>
        /// Cashes up the users after showing the confirmation text; two or more cash-ups are
        /// consolidated into one.
        /// </summary>
        private static int cashup(int pActiveUserID, decimal pCashOnHand, List<int> pUserIDs, TextWriter pOut)
        {
            // A cashup with no user ids is a wrong argument.
            if (pUserIDs.Count == 0) throw new FormatException();
            // One user goes through the single-user form: an empty list, true, and that user's id.
            // Several users go as a list of selected UsersModel entries, with false and -1 in
            // place of a single user.
            BelraBex.Structs.CashUpResponseStruct _confirm = pUserIDs.Count == 1
                ? Cashup.CashupButtonMessage(new List<Cashup.UsersModel>(), true, pActiveUserID, pUserIDs[0])
                : Cashup.CashupButtonMessage(pUserIDs.Select(U => new Cashup.UsersModel { UserID = U, UserSelected = true }).ToList(), false, pActiveUserID, -1);
            // An empty message means nothing goes ahead. An empty UserIDs list is read as no work;
            // a non-empty one as the active user not being allowed to cash up the others. Either
            // returns 1.
            if (string.IsNullOrEmpty(_confirm.MessageText))
            {
                pOut.WriteLine(_confirm.UserIDs.Count == 0 ? "Nothing to cash up." : "The active user may not cash up other users.");
                return 1;
            }
            pOut.WriteLine(_confirm.MessageText);

            List<int> _cashUpIDs = new List<int>();
            // The users come from the confirmation, not from pUserIDs, and each call gets the full
            // confirmed list as well as the one user.
            foreach (int _userID in _confirm.UserIDs)
            {
                BelraBex.Structs.ResponseStruct _response = Cashup.CashupButton(_confirm.UserIDs, pActiveUserID, _userID, pCashOnHand);
                // A failed cash-up that has no message is reported as nothing to cash up.
                pOut.WriteLine(SdlCache.UserDisplayName(_userID) + ": " + (_response.Result ? _response.MessageText + ", cash-up " + _response.ID : "not cashed up: " + (string.IsNullOrEmpty(_response.MessageText) ? "nothing to cash up" : _response.MessageText)));
                if (_response.Result) _cashUpIDs.Add(_response.ID);
            }
            // Consolidation needs at least two successes. With three confirmed users of whom two
            // succeed, those two are linked under one new consolidated id; a single success is
            // left alone.
            if (_cashUpIDs.Count > 1)
            {
                int _consID = Cashup.getNewConsID();
                _cashUpIDs.ForEach(C => Cashup.addConsolidatedID(_consID, C, pActiveUserID));
                // Lists only cash-ups for which HasCashupNumber holds, each with the id
                // GetConsCashUpID gives, and names the user GetUserID reports for the consolidated
                // id.
                pOut.WriteLine("Consolidated cash-up " + _consID + " of cash-ups " + string.Join(", ", _cashUpIDs.Where(Cashup.HasCashupNumber).Select(C => C + " (in " + Cashup.GetConsCashUpID(C) + ")"))
                               + " by " + SdlCache.UserDisplayName(Cashup.GetUserID(_consID, true)));
            }
            // Returns 0 only when every confirmed user was cashed up, so the three-user example
            // above gives 1.
            return _cashUpIDs.Count == _confirm.UserIDs.Count ? 0 : 1;
        }

        private static int cashupHistory(int pCashUpID, int pUserID, TextWriter pOut)
        {
            // The user is looked up in the list the search combo box is loaded from.
            Cashup.SearchUserComboModel _user = Cashup.loadCashupSearchUserComboBox().FirstOrDefault(U => U.ID == pUserID);
            // A user whose Description is null counts as a wrong argument and prints usage.
            if (_user.Description == null) throw new FormatException();
            // The cash-up id and its date are added only when a positive cash-up id was given.
            pOut.WriteLine("User: " + _user.Description + (pCashUpID > 0 ? "; cash-up " + pCashUpID + " of " + Cashup.GetCashUpDate(pCashUpID, false).ToString("yyyy-MM-dd HH:mm") : ""));
            foreach (Cashup.HistoryCashupModel _row in Cashup.LoadHistoryCashups(false, pCashUpID, pUserID))
            {
                pOut.WriteLine(_row.CashupText + "  " + _row.UserName);
            }
            return 0;
        }

        private static int cashupList(int pUserID, int pCashUpID, bool pDetail, TextWriter pOut)
        {
            // detail and summary are passed as opposite flags, so exactly one of them is set.
            foreach (Cashup.TransactionModel _row in Cashup.LoadCashupTransactions(pUserID, pCashUpID, false, pDetail, !pDetail))
            {
                // Rows with a UserLabel print that label alone. The rest print aligned columns of
                // product, description, quantity and amount to two decimals.
                pOut.WriteLine(_row.UserLabel != null ? _row.UserLabel : string.Format(CultureInfo.InvariantCulture, "{0,-12}{1,-28}{2,5}{3,12:0.00}", _row.Product, _row.Description, _row.Qty, _row.Amount));
            }
            return 0;
        }

        /// <summary>
        /// The headings of the cash-up with their totals, then the rows of pHeading.
        /// </summary>
        private static int cashupDetails(int pUserID, int pCashUpID, string pHeading, bool pConsolidated, TextWriter pOut)
        {
            Cashup.CashUpContentModel _model = Cashup.LoadCashUpTransNew(pUserID, pCashUpID, pConsolidated);
            foreach (Cashup.CashUpHeadingModel _heading in _model.HeaderRows)
            {
                pOut.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0,-22}{1,12:0.00}", _heading.Header, _heading.Row.Amount));
            }
            // pHeading may match either the tag's description or the heading text listed above.
            Cashup.CashUpHeadingModel _selected = _model.HeaderRows.FirstOrDefault(H => H.Tag.Description == pHeading || H.Header == pHeading);
            // A selection whose Header is null counts as a wrong argument.
            if (_selected.Header == null) throw new FormatException();
            pOut.WriteLine("-- " + pHeading);
            foreach (Cashup.TransCashupItem _row in Cashup.PrintCashupTransSubItemData(_selected.Tag))
            {
                // CaptDate is trimmed to fit its column. The forex amount appears only when
                // non-zero, right after the currency symbol.
                pOut.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0,-24}{1,-20}{2,-16}{3,-16}{4,-16}{5,12:0.00} {6}{7}", _row.CaptDate.Trim(), _row.ProductName, _row.DescriptionComments,
                                             _row.Guest, _row.UserName, _row.Amount, _row.ForexCurrSymbol, _row.ForexAmount != 0 ? _row.ForexAmount.ToString("0.00", CultureInfo.InvariantCulture) : ""));
            }
            return 0;
        }

        /// <summary>
        /// Opens the cash-up window on the cash-up.
        /// </summary>
        private static int cashupView(int pUserID, int pCashUpID, bool pConsolidated)
        {
            SharedUtils.SolberexCashUp _form = new SharedUtils.SolberexCashUp();
            // The cash-up is loaded into the window before it runs, and Application.Run blocks
            // until the window is closed.
            _form.PrintCashUpDisplay(pUserID, pCashUpID, pConsolidated);
            Application.Run(_form);
            return 0;
        }
    }
}
