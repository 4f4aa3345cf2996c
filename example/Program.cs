/*
 * Runs the library end to end: it builds an Access database through AccessConnection with two
 * tables, a foreign key and three rows, then rebuilds the same rows in an in-memory DataSet,
 * exports that to an Excel workbook with OfficeLib and prints the Customers sheet read back,
 * ending with Office.AssemblyInfo. The database and the workbook are separate outputs, since the
 * export reads the DataSet and not the database. Both files go to the folder given as the first
 * argument, else to the current directory.
 */
using System;
using System.Data;
using System.IO;
using TORLATIX.Office;

namespace TORLATIX.Office.Example
{
    /// <summary>
    /// Creates an Access database with a relation, exports two tables to Excel and reads one back
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string folder = args.Length > 0 ? args[0] : Directory.GetCurrentDirectory();
            // CreateDirectory does nothing when the folder already exists, so a rerun into the
            // same folder still works.
            Directory.CreateDirectory(folder);

            string mdb = Path.Combine(folder, "example.mdb");
            using (AccessConnection access = new AccessConnection())
            {
                Console.WriteLine("CreateDatabase " + mdb + ": " + access.CreateDatabase(mdb, ""));
                Console.WriteLine("Open: " + access.Open(mdb));
                string[] statements = {
                    "CREATE TABLE Customers (Id INTEGER PRIMARY KEY, Name TEXT(50))",
                    "CREATE TABLE Orders (Id INTEGER PRIMARY KEY, CustId INTEGER, Item TEXT(50))",
                    "ALTER TABLE Orders ADD CONSTRAINT FK_Cust FOREIGN KEY (CustId) REFERENCES Customers (Id) ON DELETE CASCADE",
                    "INSERT INTO Customers (Id, Name) VALUES (1, 'Ann')",
                    "INSERT INTO Customers (Id, Name) VALUES (2, 'Bob')",
                    "INSERT INTO Orders (Id, CustId, Item) VALUES (1, 2, 'Ink')"
                };
                foreach (string sql in statements)
                {
                    // The second argument is the failure mode: the tests show that 0 and 1 turn a
                    // failure into the result 0, while 4 and 5 make it throw AccessException.
                    Console.WriteLine(access.ExecuteSQL(sql, 5) + " <- " + sql);
                }
            }

            DataSet set = new DataSet();
            DataTable customers = set.Tables.Add("Customers");
            customers.Columns.Add("Id", typeof(int));
            customers.Columns.Add("Name");
            customers.Rows.Add(1, "Ann");
            customers.Rows.Add(2, "Bob");
            DataTable orders = set.Tables.Add("Orders");
            orders.Columns.Add("Id", typeof(int));
            orders.Columns.Add("CustId", typeof(int));
            orders.Columns.Add("Item");
            orders.Rows.Add(1, 2, "Ink");

            string xlsx = Path.Combine(folder, "example.xlsx");
            OfficeLib lib = new OfficeLib();
            Console.WriteLine("ExportToExcel " + xlsx + ": " + lib.ExportToExcel(set, xlsx));
            Console.WriteLine("Sheet Customers:");
            // Sheets are named after the DataSet tables, so "Customers" reads back the first
            // table.
            foreach (DataRow row in lib.ImportFromExcel(xlsx, "Customers").Rows)
            {
                Console.WriteLine("  " + String.Join(", ", row.ItemArray));
            }

            Console.WriteLine("AssemblyInfo: " + String.Join(" | ", Office.AssemblyInfo));
        }
    }
}
