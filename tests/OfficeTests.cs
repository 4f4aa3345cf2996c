/*
 * Tests OfficeLib's Excel round trip on workbooks written to new GUID-named temp files. A single
 * table, and a DataSet that becomes one sheet per table, are exported and then read back by sheet
 * name. Export to a path that can't be created returns false, and reading a missing sheet throws.
 * Office.AssemblyInfo is checked to list name, location and version in that order.
 */
using System;
using System.Data;
using System.IO;
using TORLATIX.Office;
using Xunit;

namespace TORLATIX.Office.Tests
{
    public class OfficeTests
    {
        private static string TempPath(string extension)
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);
        }

        /// <summary>
        /// Builds an Id column and one text column, numbering rows from 1: Table("Orders", "Item",
        /// "Pen", "Ink") gives the rows (1, Pen) and (2, Ink).
        /// </summary>
        private static DataTable Table(string name, string column, params string[] values)
        {
            DataTable table = new DataTable(name);
            table.Columns.Add("Id", typeof(int));
            table.Columns.Add(column);
            for (int i = 0; i < values.Length; i++)
            {
                table.Rows.Add(i + 1, values[i]);
            }
            return table;
        }

        [Fact]
        public void ExportedTableImportsBack()
        {
            string path = TempPath(".xlsx");
            OfficeLib lib = new OfficeLib();
            Assert.True(lib.ExportToExcel(Table("Customers", "Name", "Ann", "Bob"), path));

            DataTable read = lib.ImportFromExcel(path, "Customers");
            // The header row becomes the column names and is not counted among the rows.
            Assert.Equal(new[] { "Id", "Name" }, new[] { read.Columns[0].ColumnName, read.Columns[1].ColumnName });
            Assert.Equal(2, read.Rows.Count);
            // The value is compared as text, so the test does not depend on the type the import
            // gives the Id column.
            Assert.Equal("2", read.Rows[1][0].ToString());
            Assert.Equal("Bob", read.Rows[1][1].ToString());
        }

        [Fact]
        public void ExportedDataSetHasOneSheetPerTable()
        {
            string path = TempPath(".xlsx");
            DataSet set = new DataSet();
            set.Tables.Add(Table("Customers", "Name", "Ann"));
            set.Tables.Add(Table("Orders", "Item", "Pen", "Ink"));
            OfficeLib lib = new OfficeLib();
            Assert.True(lib.ExportToExcel(set, path));

            Assert.Equal("Ann", lib.ImportFromExcel(path, "Customers").Rows[0]["Name"].ToString());
            Assert.Equal("Ink", lib.ImportFromExcel(path, "Orders").Rows[1]["Item"].ToString());
        }

        [Fact]
        public void ExportFailureReturnsFalseAndMissingSheetThrows()
        {
            string file = TempPath(".txt");
            File.WriteAllText(file, "");
            OfficeLib lib = new OfficeLib();
            // A path inside an existing file can't be a directory, so the write fails and is
            // reported as false.
            Assert.False(lib.ExportToExcel(Table("Customers", "Name", "Ann"), Path.Combine(file, "out.xlsx")));

            string path = TempPath(".xlsx");
            lib.ExportToExcel(Table("Customers", "Name", "Ann"), path);
            Assert.ThrowsAny<Exception>(() => lib.ImportFromExcel(path, "Orders"));
        }

        [Fact]
        public void AssemblyInfoReportsNamePathAndVersion()
        {
            System.Reflection.Assembly assembly = typeof(OfficeLib).Assembly;
            Assert.Equal(new[] { "TORLATIX.Office", assembly.Location, assembly.GetName().Version.ToString() },
                TORLATIX.Office.Office.AssemblyInfo);
        }
    }
}
