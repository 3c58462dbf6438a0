// Small working replacement for the ExcelDataReader.DataSet package, which no registry here
// serves. It turns the real ExcelDataReader's rows into a DataSet. Only the members that
// src/PDAImport.cs calls.
using System.Data;

namespace ExcelDataReader
{
    public class ExcelDataSetConfiguration
    {
        public Func<IExcelDataReader, ExcelDataTableConfiguration> ConfigureDataTable { get; set; }
    }

    public class ExcelDataTableConfiguration
    {
        /// <summary>
        /// When set, the sheet's first row gives the column names instead of being a data row.
        /// </summary>
        public bool UseHeaderRow { get; set; }
    }

    public static class ExcelDataReaderExtensions
    {
        /// <summary>
        /// One DataTable per sheet, named after the sheet. Cell values stay as the reader gives
        /// them (a numeric cell stays a double); an empty cell is DBNull.
        /// </summary>
        public static DataSet AsDataSet(this IExcelDataReader self, ExcelDataSetConfiguration configuration)
        {
            DataSet result = new DataSet();
            do
            {
                ExcelDataTableConfiguration tableConfiguration = configuration.ConfigureDataTable?.Invoke(self) ?? new ExcelDataTableConfiguration();
                DataTable table = new DataTable(self.Name);
                bool first = true;
                while (self.Read())
                {
                    if (first)
                    {
                        for (int i = 0; i < self.FieldCount; i++)
                        {
                            string header = tableConfiguration.UseHeaderRow ? Convert.ToString(self.GetValue(i)) : null;
                            table.Columns.Add(string.IsNullOrEmpty(header) ? "Column" + i : header, typeof(object));
                        }
                        first = false;
                        if (tableConfiguration.UseHeaderRow)
                        {
                            continue;
                        }
                    }
                    DataRow row = table.NewRow();
                    for (int i = 0; i < self.FieldCount; i++)
                    {
                        row[i] = self.GetValue(i) ?? DBNull.Value;
                    }
                    table.Rows.Add(row);
                }
                result.Tables.Add(table);
            } while (self.NextResult());
            return result;
        }
    }
}
