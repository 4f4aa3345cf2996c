using System;
using System.Data;
using System.Data.Common;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Access.Dao;
using TORLATIX.Core;

namespace TORLATIX.Office
{
    /// <summary>
    /// TORLATIX's Access Connection class - Contains direct methods for working with access databases
    /// </summary>
    public class AccessConnection : IDisposable, IDbConnection
    {
        /// <summary>
        /// Passed as the lookup key to Translation.Msg, so renaming the class does not change
        /// message lookups unless this string changes too.
        /// </summary>
        private const string CLASS_NAME = "TORLATIX.Office.AccessConnection";
        private _DBEngine m_jetEngine = null;
        private Database m_database = null;
        private string m_filePath = "";

        /// <summary>requires no arguments.
        /// 
        /// On a new one, go ahead and understand that you'll be wanting to 
        /// call Close on it when you're done.</summary>
        public AccessConnection()
        {
        }

        /// <summary>
        /// alternate constructor that optionally takes the file to connect to off the rip
        /// </summary>
        /// <param name="filePath">Path to Access File</param>
        public AccessConnection(string filePath)
        {
            m_filePath = filePath;
        }

        /// <summary>
        /// Creates a new MDB database
        /// </summary>
        /// <param name="filePath">Path to MDB file</param>
        /// <param name="accVersion">"ACC2003" or blank for MDB, "ACC2007" for ACCDB</param>
        /// <returns>True/False for success</returns>
        public bool CreateDatabase(string filePath, string accVersion)
        {
            try
            {
                if (!String.IsNullOrEmpty(filePath))
                {
                    m_filePath = filePath;
                }

                if (!String.IsNullOrEmpty(m_filePath))
                {
                    // Any file already at this path is deleted before the engine creates the new
                    // one, so calling this on an existing database discards it.
                    CoreLib.DeleteFile(m_filePath);

                    // The engine is reused when Open or an earlier call already made one, so
                    // Dispose releases the only engine held.
                    if (m_jetEngine == null)
                    {
                        m_jetEngine = new DBEngineClass();
                    }
                    Database db;

                    // Only the exact string "ACC2007" selects the dbVersion120 format; any other
                    // value, including null or blank, falls through to dbVersion40.
                    if (accVersion == "ACC2007")
                    {
                        db = m_jetEngine.CreateDatabase(m_filePath,
                            "",
                            DatabaseTypeEnum.dbVersion120);
                    }
                    else
                    {
                        db = m_jetEngine.CreateDatabase(m_filePath,
                        "",
                        DatabaseTypeEnum.dbVersion40);
                    }

                    // The created database is closed at once; Open must still be called before
                    // ExecuteSQL, which needs m_database.
                    db.Close();
                    return true;
                }
            }
            catch (Exception e)
            {
                ;
            }
            return false;
        }

        /// <summary>
        /// Opens an existing MDB database using the stored file path; throws AccessException when it
        /// can't be opened.
        /// </summary>
        public void Open()
        {
            if (!Open(""))
            {
                throw new AccessException(Translation.Msg(CLASS_NAME, "MsgOpenFailed", "Could not open the database"));
            }
        }

        /// <summary>
        /// Opens connection to an Access database - Only put this if you're certain it already exists.
        /// </summary>
        /// <param name="filePath">Path to Access file</param>
        /// <returns>True/False for success</returns>
        public bool Open(string filePath)
        {
            try
            {
                if (!String.IsNullOrEmpty(filePath))
                {
                    m_filePath = filePath;
                }

                // With both the argument and the stored path empty, nothing is opened and the
                // method returns false.
                if (!String.IsNullOrEmpty(m_filePath))
                {
                    // The engine is reused when CreateDatabase or an earlier Open already made
                    // one, so create-then-open shares one engine.
                    if (m_jetEngine == null)
                    {
                        m_jetEngine = new DBEngineClass();
                    }

                    // A database opened by an earlier call is closed before it is replaced.
                    Close();
                    m_database = m_jetEngine.OpenDatabase(m_filePath,
                        false, false, "");
                    return true;
                }
            }
            catch (Exception e) {
                ;
            }
            return false;
        }

        /// <summary>
        /// Executes a SQL statement in Access
        /// </summary>
        /// <param name="sqlText">SQL String to execute</param>
        /// <param name="option">
        /// Options to choose:
        ///     Add 1 to add a constraint
        ///     Add 4 to throw an AccessException on failure
        ///     Recommended remainders: 5: Constraint, Error handling | 1: Constraint only</param>
        /// <returns></returns>
        public int ExecuteSQL(string sqlText, int option)
        {
            try
            {
                if (!String.IsNullOrEmpty(sqlText) && m_database != null) {
                    // The constraint path is taken only when bit 1 is set and the text contains
                    // "FOREIGN KEY"; otherwise the text is run as plain SQL.
                    if ((option & 1) > 0 && sqlText.Contains("FOREIGN KEY")) //add constraint
                    {
                        // clean up the sqlText
                        string temp = sqlText.Replace("\n", " ").Replace("\r", " ").Replace("(", " ").Replace(")", " ").Replace("    ", " ").Replace("   ", " ").Replace("  ", " ");
                        // Token positions below assume one statement shape after parentheses and
                        // newlines become spaces, e.g. "ALTER TABLE Orders ADD CONSTRAINT FK_Cust
                        // FOREIGN KEY (CustId) REFERENCES Customers (Id)" gives arr[2]="Orders",
                        // arr[5]="FK_Cust", arr[8]="CustId", arr[10]="Customers", arr[11]="Id". A
                        // shorter statement throws IndexOutOfRange, caught below.
                        string[] arr = temp.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                        // get the parts
                        string strRelation = arr[5].Trim();
                        string strParentTable = arr[2].Trim();
                        string strParentField = arr[8].Trim();
                        string strChildTable = arr[10].Trim();
                        string strChildField = arr[11].Trim();

                        TableDef parent = m_database.TableDefs[strParentTable];
                        TableDef child = m_database.TableDefs[strChildTable];
                        // set relation attributes
                        RelationAttributeEnum rae = RelationAttributeEnum.dbRelationLeft;

                        // These flag checks run on the normalised text, so a phrase split over
                        // lines still matches, but only with single spaces and upper case.
                        if (temp.Contains("ON UPDATE CASCADE"))
                            rae |= RelationAttributeEnum.dbRelationUpdateCascade;
                        if (temp.Contains("ON DELETE CASCADE"))
                            rae |= RelationAttributeEnum.dbRelationDeleteCascade;
                        if (temp.Contains("NO CHECK"))
                            rae |= RelationAttributeEnum.dbRelationDontEnforce;
                        //actually create the relation
                        Relation rel =
                        m_database.CreateRelation(strRelation, strChildTable, strParentTable, rae);
                        // The relation field copies the child field's type and size from its
                        // TableDef, so that field must already exist in the named table.
                        rel.Fields.Append(rel.CreateField(strChildField,
                            child.Fields[strChildField].Type,
                        child.Fields[strChildField].Size));
                        rel.Fields[strChildField].ForeignName = strParentField;
                        m_database.Relations.Append(rel);
                    }
                    else
                    {
                        m_database.Execute(sqlText, false);
                    }
                    // Returns 1 on success; 0 means no database is open, the SQL was empty, or an
                    // error was swallowed because bits 4 and 8 were both clear.
                    return 1;
                }
            }
            catch (Exception e) {
                //error handling flag
                if ((option & 12) > 0) //error handling
                {
                    // Every failure is reported with the same "Duplicate Key" message whatever the
                    // real cause; the original exception is attached as the inner exception.
                    throw new AccessException(Translation.Msg(CLASS_NAME, "MsgDuplicateKey", "Duplicate Key"), e);
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns null; callers must use ExecuteSQL rather than IDbCommand.
        /// </summary>
        public IDbCommand CreateCommand()
        {
            return null;
        }

        /// <summary>
        /// Closes the connection to the Access Database
        /// </summary>
        public void Close()
        {
            try
            {
                if (m_database != null)
                {
                    m_database.Close();
                }
            }
            catch (Exception e) {
                ;
            }
        }

        /// <summary>
        /// Disposes the object from memory 
        /// </summary>
        public void Dispose()
        {
            // Close runs before the COM objects are released so the database is shut while its
            // handle is still valid.
            Close();
            try
            {
                if (m_database != null)
                {
                    Marshal.ReleaseComObject(m_database);
                }

                if (m_jetEngine != null)
                {
                    Marshal.ReleaseComObject(m_jetEngine);
                }
            }
            catch (Exception e) {
            }
            finally
            {
                // Cleared even if release throws, so a second Dispose will not release the same
                // object twice.
                m_database = null;
                m_jetEngine = null;
            }
        }

        public IDbTransaction BeginTransaction()
        {
            return null;
        }

        public IDbTransaction BeginTransaction(IsolationLevel il)
        {
            return null;
        }

        public void ChangeDatabase(string databaseName)
        {
        }

        public string ConnectionString
        {
            get
            {
                return "";
            }
            set
            {
            }
        }

        [System.ComponentModel.ReadOnly(true)]
        public int ConnectionTimeout
        {
            get
            {
                return 0;
            }
        }

        [System.ComponentModel.ReadOnly(true)]
        public string Database
        {
            get
            {
                if (m_database != null)
                {
                    return m_database.Name;
                }
                return "";
            }
        }

        [System.ComponentModel.ReadOnly(true)]
        public ConnectionState State
        {
            get
            {
                try
                {
                    // Reading Version on a closed DAO database throws, which the catch turns into
                    // Closed.
                    if (m_database != null && m_database.Version != "")
                    {
                        return ConnectionState.Open;
                    }
                }
                catch { } //no version, no DB = no connection.
                return ConnectionState.Closed;
            }
        }

        public Type GetType()
        {
            return typeof(AccessConnection);
        }
    } // AccessConnection
}
