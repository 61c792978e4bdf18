/*
 * Builds the cash-up window on a single-threaded apartment thread, fills it with
 * PrintCashUpDisplay and checks the list view's rows, whose column 8 holds the amounts. Selecting
 * a '+' heading opens its section, and selecting the '-' heading closes it again; the test follows
 * this through the item counts.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The cash-up window (cashup-view) on the seed data, under Xvfb.
    /// </summary>
    public class CashupViewTests : TestDatabase
    {
        [Fact]
        public void WindowShowsTheSectionTotalsAndSelectingASectionOpensAndClosesIt()
        {
            onStaThread(() =>
            {
                using (SharedUtils.SolberexCashUp _form = new SharedUtils.SolberexCashUp())
                {
                    // User 1's rows not yet cashed up.
                    _form.PrintCashUpDisplay(1, -1);
                    _form.Show();
                    ListView _list = (ListView)_form.Controls.Find("mListView", true)[0];
                    Func<string, ListViewItem> _row = T => _list.Items.Cast<ListViewItem>().First(I => I.Text == T);
                    // Anna's open sales 60 + 1000 + 20 and the 40 posted to reservation 2.
                    Assert.Equal("1120.00", _row("+ Sales").SubItems[8].Text);
                    Assert.Equal("-415.00", _row("Balance").SubItems[8].Text);
                    // 34 rows before any section is opened.
                    Assert.Equal(34, _list.Items.Count);

                    // Selecting the heading opens the section: its text turns to '- Sales' and its
                    // four rows follow it.
                    _row("+ Sales").Selected = true;
                    Assert.Equal("- Sales", _list.Items[1].Text);
                    Assert.Equal(new[] { "20.00", "1000.00", "60.00", "40.00" }, _list.Items.Cast<ListViewItem>().Skip(2).Take(4).Select(I => I.SubItems[8].Text));
                    // Selecting Revenue and then the first row changes nothing: 38 is the 34 plus
                    // the four open Sales rows.
                    _row("Revenue").Selected = true;
                    _list.Items[0].Selected = true;
                    Assert.Equal(38, _list.Items.Count);
                    _row("- Sales").Selected = true;
                    Assert.Equal(34, _list.Items.Count);
                    Assert.Equal("+ Sales", _list.Items[1].Text);
                }
                using (SharedUtils.SolberexCashUp _form = new SharedUtils.SolberexCashUp())
                {
                    // Cash-ups 1 and 2 consolidated: cash -40 and card -50.
                    _form.PrintCashUpDisplay(1, 1, true);
                    ListView _list = (ListView)_form.Controls.Find("mListView", true)[0];
                    // -90 is the cash -40 plus the card -50.
                    Assert.Equal("-90.00", _list.Items.Cast<ListViewItem>().First(I => I.Text == "Total").SubItems[8].Text);
                }
            });
        }

        /// <summary>
        /// Windows Forms wants a single-threaded apartment, which the test runner's threads are not.
        /// </summary>
        private static void onStaThread(Action pAction)
        {
            // An exception on the window's thread is kept and rethrown on the test thread after
            // Join, so a failed assertion still fails the test.
            Exception _error = null;
            Thread _thread = new Thread(() =>
            {
                try { pAction(); }
                catch (Exception e) { _error = e; }
            });
            // The apartment state can only be set before Start; setting it on a started thread
            // throws.
            _thread.SetApartmentState(ApartmentState.STA);
            _thread.Start();
            _thread.Join();
            if (_error != null) throw new Exception("On the window's thread", _error);
        }
    }
}
