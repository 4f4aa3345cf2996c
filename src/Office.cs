using System;
using System.Reflection;
using ClosedXML.Excel;

///<summary>Create, modify and view Microsoft desktop document applications
///</summary>

namespace TORLATIX.Office
{
    /// <summary>
    /// Provides Assembly information and management for Excel/Access/Outlook
    /// </summary>
    public static class Office
    {

        /// <summary>Returns assembly information, including Name, Path and Version Number</summary>
        /// <returns>A 3-element array of strings: Name, Path and Version Number</returns>
        [System.ComponentModel.ReadOnly(true)]
        public static string[] AssemblyInfo
        {
            get
            {
                return new string[] {
                    Assembly.GetExecutingAssembly().GetName().Name,
                    Assembly.GetExecutingAssembly().Location,
                    Assembly.GetExecutingAssembly().GetName().Version.ToString()
                };
            }
        }

        /// <summary>Returns the type of this object.</summary>
        /// <returns>The type of this object</returns>
        public static Type GetType()
        {
            return typeof(Office);
        }

        /// <summary>Shared OfficeLib instance</summary>
        internal static OfficeLib OfficeLib = new OfficeLib();

    } // Office

    public class OfficeLib
    {

        public bool ExportToExcel(System.Data.DataSet dataSet, string filePath)
        {
            try
            {
                ClosedXML.Excel.XLWorkbook wb = new ClosedXML.Excel.XLWorkbook();
                // Each DataTable in the set becomes its own worksheet in the workbook.
                wb.Worksheets.Add(dataSet);
                wb.SaveAs(filePath);
                return true;
            }
            catch (Exception e) {
                ;
            }
            // Any failure, such as a locked or invalid path, is swallowed and reported only as
            // false.
            return false;
        } // ExportToExcel

        public bool ExportToExcel(System.Data.DataTable dataTable, string filePath)
        {
            try
            {
                ClosedXML.Excel.XLWorkbook wb = new ClosedXML.Excel.XLWorkbook();
                wb.Worksheets.Add(dataTable);
                wb.SaveAs(filePath);
                return true;
            }
            catch (Exception e) {
                ;
            }
            return false;
        } // ExportToExcel

        public System.Data.DataTable ImportFromExcel(string filePath, string sheetName)
        {

            System.Data.DataTable tbl = new System.Data.DataTable();
            // Unlike the export methods, errors here are not caught; a missing file or sheet name
            // throws to the caller.
            using (var wb = new ClosedXML.Excel.XLWorkbook(filePath))
            {
                var ws1 = wb.Worksheet(sheetName);
                // An entirely empty sheet has no used cells and gives an empty table.
                if (ws1.FirstCellUsed() == null)
                {
                    return tbl;
                }
                // The range spans from the first to the last used cell, so leading blank rows and
                // columns are skipped.
                var rngData = ws1.Range(ws1.FirstCellUsed(), ws1.LastCellUsed());
                int colCount = rngData.ColumnCount();
                int rowCount = rngData.RowCount();

                tbl.Clear();

                for (int i = 1; i <= colCount; i++)
                {
                    ClosedXML.Excel.IXLCell currentCell = rngData.Cell(1, i);
                    // The first row of the range supplies column names; duplicate header texts make
                    // Columns.Add throw.
                    tbl.Columns.Add(currentCell.Value.ToString());
                }

                int rw = 0;
                foreach (ClosedXML.Excel.IXLRangeRow rangeRow in rngData.Rows())
                {
                    // Row 0 is the header already consumed above, so only later rows become data.
                    if (rw != 0)
                    {
                        object[] cellInfo = new object[colCount];
                        for (int j = 1; j <= colCount; j++)
                        {
                            // Cells are stored as objects because every column was added untyped, so
                            // typed values are not converted.
                            cellInfo[j - 1] = rangeRow.Cell(j).Value;
                        }
                        tbl.Rows.Add(cellInfo);
                    }
                    rw++;
                }
            }
            return tbl;

        } // ImportFromExcel

    } // OfficeLib

    /// <summary>
    /// TORLATIX's Outlook connection class - Contains methods for working with outlook
    /// </summary>
    public class OutlookConnection : IDisposable
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public OutlookConnection()
        {
        }

        /// <summary>
        /// Outlook connection Dispose class - Disposes object from the memory
        /// </summary>
        public void Dispose()
        {
        }

        public Type GetType()
        {
            return typeof(OutlookConnection);
        }
    } // OutlookConnection

    /// <summary>
    /// Contains methods for communicating with the Microsoft Office Word library
    /// </summary>
    public class WordConnection : IDisposable
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public WordConnection()
        {
        }

        /// <summary>
        /// Disposes an instantiated word object from memory
        /// </summary>
        public void Dispose()
        {
        }

        public Type GetType()
        {
            return typeof(WordConnection);
        }
    } // WordConnection

} // TORLATIX.Office
