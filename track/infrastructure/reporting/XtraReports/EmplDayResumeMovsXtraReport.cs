using System;
using System.Data;
using ClosedXML.Excel;
using track.application;

namespace track.infrastructure.reporting.XtraReports
{
    /// <summary>The employees' day resume of movements: the daily data and the schedule table of a period, exported as .xlsx.</summary>
    public class EmplDayResumeMovsXtraReport
    {
        private DataTable schedule;
        private DataTable data;
        private string title;

        public EmplDayResumeMovsXtraReport(ApplicationLogic logic)
        {
        }

        public void addData(DataTable schedule, DataTable data, DateTime startDate, DateTime endDate, string title, bool landscape)
        {
            this.schedule = schedule;
            this.data = data;
            this.title = (title + " " + startDate.ToString("yyyy-MM-dd") + " - " + endDate.ToString("yyyy-MM-dd")).Trim();
        }

        /// <summary>Writes the data and the schedule table on two sheets, under the title with the period.</summary>
        public void ExportToXlsx(string path)
        {
            using (var workbook = new XLWorkbook())
            {
                foreach (var (table, name) in new[] { (data, "Data"), (schedule, "Schedule") })
                {
                    var sheet = workbook.Worksheets.Add(name);
                    sheet.Cell(1, 1).Value = title;
                    sheet.Cell(3, 1).InsertTable(table, name);
                }
                workbook.SaveAs(path);
            }
        }
    }
}
