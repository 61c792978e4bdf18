using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SdlBase;

namespace SharedUtils
{
    /// <summary>
    /// Solberex Cash Up: the window that shows a cash-up by sections. Selecting a section's row
    /// shows its transactions under it, selecting it again folds them away.
    /// </summary>
    public partial class SolberexCashUp : FormTemplate
    {
        private Font mFontBold = new Font(FontFamily.GenericMonospace, 9, FontStyle.Bold);
        private Font mFont = new Font(FontFamily.GenericMonospace, 9);
        private ListView mListView = new ListView();

        /// <summary>
        /// The rows shown in the list view, in display order.
        /// </summary>
        private List<ListViewItem> mItems = new List<ListViewItem>();

        public SolberexCashUp()
        {
            InitializeComponent();

            mListView.Name = "mListView";
            mListView.Dock = DockStyle.Fill;
            mListView.View = View.Details;
            mListView.FullRowSelect = true;
            mListView.MultiSelect = false;
            string[] _columns = { "Capt Date", "Eff Date", "Bank Date", "Folio", "Table", "Invoice", "Name", "Description", "Amount", "Forex Amount", "Guest", "User Name", "Original User" };
            int[] _widths = { 160, 100, 80, 45, 60, 55, 110, 110, 80, 90, 100, 100, 100 };
            for (int i = 0; i < _columns.Length; i++)
            {
                mListView.Columns.Add(_columns[i], _widths[i]);
            }
            mListView.SelectedIndexChanged += mListView_SelectedIndexChanged;
            _reportPanel1.Controls.Add(mListView);
        }

        /// <summary>
        /// Shows pItems in the list view and keeps them in mItems.
        /// </summary>
        private void transactionListView(ListViewItem[] pItems)
        {
            mItems = new List<ListViewItem>(pItems);
            mListView.BeginUpdate();
            mListView.Items.Clear();
            mListView.Items.AddRange(pItems);
            mListView.EndUpdate();
        }

        /// <summary>
        /// A selected row with a tag opens or closes its section; rows without a tag are not sections.
        /// </summary>
        private void mListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (mListView.SelectedItems.Count == 0 || mListView.SelectedItems[0].Tag == null)
            {
                return;
            }

            ListViewItem _item = mListView.SelectedItems[0];
            // Cleared first, or the row would be selected again when the list is refilled.
            _item.Selected = false;
            List<ListViewItem> _items;
            printCashupData(_item, out _items);
            transactionListView(_items.ToArray());
        }
    }
}
