/*
 * Adds helpers on DataGridView for the printer lists: checking and reading the selected row,
 * selecting the row for a given printer, and rebinding the grid to freshly built rows. The
 * RefreshDataSource overloads wrap a row list in a new BindingSource and set it as the grid's
 * source. After that, the Select overloads can mark the row whose bound item's PrinterID matches.
 * Every method throws ArgumentNullException when the grid is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Collections;
using FENROREX.Fiskalizator.Common;

namespace FENROREX.Fiskalizator
{
    public static class DataGridViewExtensions
    {
        public static bool IsRowSelected(this DataGridView dataGridView)
        {
            if (dataGridView == null)
            {
                throw new ArgumentNullException("dataGridView");
            }

            return dataGridView.SelectedRows.Count > 0;
        }

        public static T CurrentlySelectedPrinter<T>(this DataGridView dataGridView)
        {
            if (dataGridView == null)
            {
                throw new ArgumentNullException("dataGridView");
            }

            // When nothing is selected, the result is default(T), which is null for reference
            // types, rather than an exception.
            if (!dataGridView.IsRowSelected())
            {
                return default(T);
            }

            // Only the first entry of SelectedRows is used when several rows are selected.
            DataGridViewRow row = dataGridView.SelectedRows.Cast<DataGridViewRow>().First();
            // The direct cast throws InvalidCastException if the row is bound to an item that is
            // not a T.
            T data = (T)row.DataBoundItem;
            if (data == null)
            {
                return default(T);
            }

            return data;
        }

        public static void Select(this DataGridView dataGridView, PrinterSettings printer)
        {
            if (dataGridView == null)
            {
                throw new ArgumentNullException("dataGridView");
            }
            if (printer == null)
            {
                throw new ArgumentNullException("printer");
            }

            // Every row bound to a PrinterRowView is either selected or cleared, so a previous
            // selection of another printer is removed; rows bound to other types keep their state.
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                PrinterRowView rowData = row.DataBoundItem as PrinterRowView;
                if (rowData != null)
                {
                    row.Selected = rowData.PrinterID == printer.PrinterID;
                }
            }
        }

        public static void RefreshDataSource(this DataGridView dataGridView, Printers printers, IList<PrinterRowView> dataSource)
        {
            if (dataGridView == null)
            {
                throw new ArgumentNullException("dataGridView");
            }
            if (printers == null)
            {
                throw new ArgumentNullException("editedPrinters");
            }

            // The rows bound are those in dataSource, and printers is only checked for null; the
            // new BindingSource replaces whatever the grid was bound to before.
            var bindingSource = new BindingSource { DataSource = dataSource };
            dataGridView.DataSource = bindingSource;
            // Passing true signals that the schema may have changed, so the grid rereads its
            // columns as well as the values.
            bindingSource.ResetBindings(true);
        }

        public static void RefreshDataSource(this DataGridView dataGridView, DocumentPrinters printers)
        {
            if (dataGridView == null)
            {
                throw new ArgumentNullException("dataGridView");
            }
            if (printers == null)
            {
                throw new ArgumentNullException("editedPrinters");
            }

            // Rows come from DocumentPrintersDataSource, ordered by numeric printer ID, using the
            // HTTP service address from Config.
            var bindingSource = new BindingSource { DataSource = DocumentPrintersDataSource.CreateDataSource(printers, Config.HTTPServiceIP) };
            dataGridView.DataSource = bindingSource;
            bindingSource.ResetBindings(true);
        }

        public static void RefreshDataSource(this DataGridView dataGridView, Printers printers, DocumentPrinters documentPrinters)
        {
            if (dataGridView == null)
            {
                throw new ArgumentNullException("dataGridView");
            }
            if (printers == null || documentPrinters == null)
            {
                throw new ArgumentNullException("editedPrinters");
            }

            // Combines both printer collections through PrintersAllDataSource; if either one is
            // null, the same exception is raised.
            var bindingSource = new BindingSource { DataSource = PrintersAllDataSource.CreateDataSource(printers, documentPrinters, Config.HTTPServiceIP) };
            dataGridView.DataSource = bindingSource;
            bindingSource.ResetBindings(true);
        }

        public static void Select(this DataGridView dataGridView, DocumentPrinterSettings printer)
        {
            if (dataGridView == null)
            {
                throw new ArgumentNullException("dataGridView");
            }
            if (printer == null)
            {
                throw new ArgumentNullException("printer");
            }

            // Same selection pass as the PrinterSettings overload, but it matches rows bound to
            // DocumentPrinterRowView.
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                DocumentPrinterRowView rowData = row.DataBoundItem as DocumentPrinterRowView;
                if (rowData != null)
                {
                    row.Selected = rowData.PrinterID == printer.PrinterID;
                }
            }
        }
    }
}
