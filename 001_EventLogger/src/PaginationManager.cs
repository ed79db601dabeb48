/*
 * Pages the rows of a BindingSource into a DataGridView, 100 at a time. All labels, buttons, the
 * binding source and the grid must be assigned before InitializeEvents or any page change, because
 * the CurrentPage setter uses each of them. Setting CurrentPage is the single path that validates
 * the page, updates the label, button states and page count, and rebinds the grid to a new list
 * copied from that page's rows.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace EventLogger
{
    public class PaginationManager
    {
        private const int entriesPerPage = 100;
        private int _currentPage = 1;

        public int CurrentPage
        {
            get { return _currentPage; }
            set
            {
                // Page 1 is always accepted, so an empty list still shows its labels.
                if (value < 1 || (value > 1 && (value - 1) * entriesPerPage >= BindingSource.Count))
                    return;
                _currentPage = value;
                CurrentPageLabel.Text = _currentPage.ToString();
                RefreshPreviousPageButton();
                RefreshNextPageButton();
                RefreshAllPagesValue();
                DgEvents.DataSource = GetDataToShow(_currentPage);
                DgEvents.Refresh();
            }
        }

        public Label CurrentPageLabel { get; set; }
        public Label AllPagesLabelValue { get; set; }
        public Button FirstPageButton { get; set; }
        public Button LastPageButton { get; set; }
        public Button PreviousPageButton { get; set; }
        public Button NextPageButton { get; set; }
        public BindingSource BindingSource { get; set; }
        public DataGridView DgEvents { get; set; }

        public void InitializeEvents()
        {
            FirstPageButton.Click += FirstPageButton_Click;
            NextPageButton.Click += NextPageButton_Click;
            PreviousPageButton.Click += PreviousPageButton_Click;
            LastPageButton.Click += LastPageButton_Click;
        }

        private void PreviousPageButton_Click(object sender, EventArgs e)
        {
            // Moving before the first or past the last page is silently ignored by the setter.
            CurrentPage -= 1;
        }

        private void NextPageButton_Click(object sender, EventArgs e)
        {
            CurrentPage += 1;
        }
        private void LastPageButton_Click(object sender, EventArgs e)
        {
            // The last page is read back from the label filled by the previous page change; for an
            // empty source the label is "0", and 0 is rejected.
            CurrentPage = Convert.ToInt32(AllPagesLabelValue.Text);
        }

        private void FirstPageButton_Click(object sender, EventArgs e)
        {
            CurrentPage = 1;
        }

        private void RefreshAllPagesValue()
        {
            // Rounds up, so 250 rows give 3 pages, 200 rows give 2 and 0 rows give 0.
            AllPagesLabelValue.Text = Math.Ceiling(BindingSource.Count/(double)entriesPerPage).ToString();
        }

        private void RefreshNextPageButton()
        {
            // With 250 rows, page 2 enables Next and Last because 200 < 250, and page 3 disables
            // them because 300 ≥ 250.
            NextPageButton.Enabled = LastPageButton.Enabled = (_currentPage*entriesPerPage) < BindingSource.Count;
        }
        private void RefreshPreviousPageButton()
        {
              PreviousPageButton.Enabled =FirstPageButton.Enabled =(_currentPage != 1) ;
        }

        private List<object> GetDataToShow(int currentPage)
        {
            var data = new List<object>();

            // Page 3 of 250 rows copies indexes 200 to 249; the Count check stops a partial last
            // page.
            for (int idx = entriesPerPage*(currentPage-1); idx < currentPage*entriesPerPage && idx<BindingSource.Count; idx++)
                data.Add(BindingSource[idx]);
            
            return  data;
        }
    }
}
