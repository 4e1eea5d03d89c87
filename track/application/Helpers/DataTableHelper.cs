using System.Data;

namespace track.application.Helpers
{
    public static class DataTableHelper
    {
        /// <summary>A copy of the rows that match a DataView row filter.</summary>
        public static DataTable FilterTable(DataTable table, string filter)
        {
            return new DataView(table, filter, "", DataViewRowState.CurrentRows).ToTable();
        }
    }
}
