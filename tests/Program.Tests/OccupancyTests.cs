/*
 * Checks the occupancy figures for 2 to 8 March 2026 in three ways. The saved workbook is read
 * back with ClosedXML for its table and with the Open XML SDK for its charts. The console command
 * is checked through its printed lines, and OccupancyGraph is called directly with filter structs.
 * The none helper builds a filter with Product on, an empty type list and -1 in every id field; a
 * test sets one or two fields and passes it to occupancy, which uses the same week for the
 * constructor and for CalcOccupancyGraph.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelraBex.Structs;
using ClosedXML.Excel;
using DocumentFormat.OpenXml.Packaging;
using TorteBex.Key_Statistics;
using Xunit;
using Charts = DocumentFormat.OpenXml.Drawing.Charts;

namespace Program.Tests
{
    /// <summary>
    /// The occupancy graph and figures (TorteBex.Key_Statistics.OccupancyGraph) over the week of 2 to
    /// 8 March 2026 of tests/Data/07-occupancy.sql: 4 rooms with 10 beds.
    /// </summary>
    public class OccupancyTests : TestDatabase
    {
        [Fact]
        public void WorkbookHoldsTheDaysTheirTotalsAndTwoStackedLineChartsOfThem()
        {
            string _path = Path.Combine(TempDir, "occupancy.xlsx");
            // Exit code 0 means the workbook was written to _path.
            Assert.Equal(0, Run("report occupancy 2026-03-02 2026-03-08 " + _path).Code);
            using (XLWorkbook _book = new XLWorkbook(_path))
            {
                IXLWorksheet _sheet = _book.Worksheet(1);
                Assert.Equal("Occupancy for 02/03/2026 to 08/03/2026", _sheet.Cell(2, 1).GetString());
                // The data table starts at row 47: rows 48 to 54 are the seven days and row 55
                // holds the grand totals.
                Assert.Equal("Date", _sheet.Cell(47, 1).GetString());
                // 4 March: two stays; the complimentary one takes its room and 2 beds off the capacity.
                Assert.Equal(new[] { "04/03/2026", "2", "1", "6", "2", "4", "1", "1", "0", "66.67", "75.00", "0.00" }, _sheet.Row(50).Cells(1, 12).Select(C => C.GetString()));
                // 42.31 and 45.45 are 11 of 26 room nights and 30 of 66 bed nights, the week's 28
                // and 70 less 2 and 4.
                Assert.Equal(new[] { "Grand Totals", "11", "", "30", "", "21", "4", "4", "1", "42.31", "45.45", "4000.00" }, _sheet.Row(55).Cells(1, 12).Select(C => C.GetString()));
                Assert.True(_sheet.Column(3).IsHidden && _sheet.Column(5).IsHidden);
            }
            using (SpreadsheetDocument _document = SpreadsheetDocument.Open(_path, false))
            {
                // The one worksheet's drawing holds the chart parts.
                List<Charts.ChartSpace> _charts = _document.WorkbookPart.WorksheetParts.Single().DrawingsPart.ChartParts.Select(P => P.ChartSpace).ToList();
                Assert.Equal(2, _charts.Count);
                Assert.All(_charts, C => Assert.Equal(Charts.GroupingValues.PercentStacked, C.Descendants<Charts.LineChart>().Single().Grouping.Val.Value));
                // PlotVisibleOnly is false, so the hidden columns C and E still feed the series.
                Assert.All(_charts, C => Assert.False(C.Descendants<Charts.PlotVisibleOnly>().Single().Val.Value));
                Assert.Equal(new[] { "Bed Occupancy for 02 March 2026 - 08 March 2026", "Room Occupancy for 02 March 2026 - 08 March 2026" },
                             _charts.Select(C => C.Descendants<Charts.Title>().Single().InnerText).OrderBy(T => T));
                // Each chart plots two of columns B to E over the seven day rows 48 to 54; the
                // formulas are sorted because the chart order is not fixed.
                Assert.Equal(new[] { "B", "C", "D", "E" }.Select(C => "'OccupancyGraph'!$" + C + "$48:$" + C + "$54"),
                             _charts.SelectMany(C => C.Descendants<Charts.Values>()).Select(V => V.Descendants<Charts.Formula>().Single().Text).OrderBy(F => F));
            }
        }

        [Fact]
        public void FiguresCountTheNightsAndValueOfTheStaysInHouse()
        {
            var _run = Run("occupancy 2026-03-02 2026-03-08");
            Assert.Equal(0, _run.Code);
            // Lines splits the printed output, one figure group a line.
            Assert.Equal(new[] { "Rooms 4, beds 10", "Room nights 11, bed nights 30 (adults 21, children 9)", "Room occupancy 42.31 %, bed occupancy 45.45 %", "Accommodation value 4000.00" },
                         Lines(_run.Output));
            // An end date before the start date gives exit code 1.
            Assert.Equal(1, Run("occupancy 2026-03-08 2026-03-02").Code);
        }

        [Fact]
        public void ARoomOrProductTypesLimitTheCapacityTheStaysAndTheValue()
        {
            OccupancyGraph.OccGraphStruct _filters = none();
            _filters.Room = 7003;
            OccupancyGraph.OccGraphStruct _suite = occupancy(_filters);
            // One room with 4 beds; 4 of its 7 nights give 57.14 %.
            Assert.Equal((1, 4, 4, 16, 1500m), (_suite.TotalRooms, _suite.TotalBeds, _suite.RoomNights, _suite.BedNights, _suite.AccValue));
            Assert.Equal(57.14m, Math.Round(_suite.RoomOcc, 2));

            _filters = none();
            // Product off with a type list limits the rooms to the chosen type.
            _filters.Product = false;
            _filters.ProductTypes.Add(new TypeStruct { TypeID = 1 });
            OccupancyGraph.OccGraphStruct _doubles = occupancy(_filters);
            // The closed room is not counted; 5 March has no counted stay, so its capacity stays whole.
            Assert.Equal((3, 6, 7, 14, 2500m), (_doubles.TotalRooms, _doubles.TotalBeds, _doubles.RoomNights, _doubles.BedNights, _doubles.AccValue));
            // 35 % is 7 of 20 room nights and 14 of 40 bed nights.
            Assert.Equal((35m, 35m), (_doubles.RoomOcc, _doubles.BedOcc));
            // With product selection on and no single room, the types limit the capacity as well.
            _filters = none();
            // Product stays on from none, with the same type added.
            _filters.ProductTypes.Add(new TypeStruct { TypeID = 1 });
            OccupancyGraph.OccGraphStruct _chosen = occupancy(_filters);
            Assert.Equal((3, 6, 7, 35m), (_chosen.TotalRooms, _chosen.TotalBeds, _chosen.RoomNights, _chosen.RoomOcc));
        }

        [Fact]
        public void ReservationFiltersApplyToStaysAndValueAndComplimentaryStaysMayCount()
        {
            OccupancyGraph.OccGraphStruct _filters = none();
            _filters.Type = 7001;
            // The two filters together narrow the stays further than either one.
            _filters.BookedBy = 7001;
            OccupancyGraph.OccGraphStruct _booked = occupancy(_filters);
            Assert.Equal((3, 6, 1600m), (_booked.RoomNights, _booked.BedNights, _booked.AccValue));

            _filters = none();
            _filters.Nationality = 7002;
            // -2 here, not the -1 that none uses for no filter.
            _filters.PayResp = -2;
            OccupancyGraph.OccGraphStruct _direct = occupancy(_filters);
            Assert.Equal((5, 18, 1500m), (_direct.RoomNights, _direct.BedNights, _direct.AccValue));

            _filters = none();
            _filters.Complimentary = true;
            OccupancyGraph.OccGraphStruct _all = occupancy(_filters);
            Assert.Equal((13, 32), (_all.RoomNights, _all.BedNights));
            // With complimentary stays counted the capacity is whole: 13 of 28 is 46.43 % and 32
            // of 70 is 45.71 %.
            Assert.Equal((46.43m, 45.71m), (Math.Round(_all.RoomOcc, 2), Math.Round(_all.BedOcc, 2)));
        }

        private static OccupancyGraph.OccGraphStruct none()
        {
            // Each test starts from this struct and changes only the fields it checks.
            return new OccupancyGraph.OccGraphStruct
            {
                Product = true, Room = -1, ProductTypes = new List<TypeStruct>(), Type = -1, BusSource = -1, Nationality = -1,
                ReservationStatus = -1, BookedBy = -1, PayResp = -1, ResText1 = -1
            };
        }

        private static OccupancyGraph.OccGraphStruct occupancy(OccupancyGraph.OccGraphStruct pFilters)
        {
            DateTime _start = new DateTime(2026, 3, 2), _end = new DateTime(2026, 3, 8);
            // The returned struct carries totals, nights, occupancy and value for the week.
            return new OccupancyGraph(_start, _end, pFilters).CalcOccupancyGraph(_start, _end, pFilters);
        }
    }
}
