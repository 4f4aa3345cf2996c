// Stand-in for Microsoft's DAO database engine, which is Windows COM and can't be had here.
// Each database is kept in a SQLite file through Mono.Data.Sqlite; only the members that
// TORLATIX.Office.AccessConnection calls are here. Relations are stored in the table
// MSysRelationships and the database format in MSysDatabase.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Microsoft.Office.Interop.Access.Dao
{
    public enum DatabaseTypeEnum
    {
        dbVersion40 = 64,
        dbVersion120 = 128
    }

    [Flags]
    public enum RelationAttributeEnum
    {
        dbRelationDontEnforce = 2,
        dbRelationUpdateCascade = 256,
        dbRelationDeleteCascade = 4096,
        dbRelationLeft = 16777216
    }

    public interface _DBEngine
    {
        Database CreateDatabase(string name, string locale, object option);
        Database OpenDatabase(string name, object options, object readOnly, object connect);
    }

    public class DBEngineClass : _DBEngine
    {
        /// <summary>
        /// locale is ignored here, whereas DAO's CreateDatabase uses it for the collation order of
        /// the new database.
        /// </summary>
        public Database CreateDatabase(string name, string locale, object option)
        {
            if (File.Exists(name))
            {
                throw new IOException("Database already exists: " + name);
            }
            Database db = new Database(name, false);
            db.Execute("CREATE TABLE MSysDatabase (Version TEXT)", null);
            db.Run("INSERT INTO MSysDatabase (Version) VALUES (@version)",
                "@version", (DatabaseTypeEnum)option == DatabaseTypeEnum.dbVersion120 ? "12.0" : "4.0");
            return db;
        }

        /// <summary>
        /// options, readOnly and connect are ignored here, unlike DAO's OpenDatabase, which can
        /// open a database exclusively or read-only through them.
        /// </summary>
        public Database OpenDatabase(string name, object options, object readOnly, object connect)
        {
            return new Database(name, true);
        }
    }

    public class Database
    {
        private readonly SqliteConnection m_connection;

        internal Database(string name, bool mustExist)
        {
            SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder();
            builder.DataSource = name;
            builder.FailIfMissing = mustExist;
            m_connection = new SqliteConnection(builder.ConnectionString);
            m_connection.Open();
            Name = name;
        }

        public string Name { get; private set; }

        public string Version
        {
            get { return (string)Command("SELECT Version FROM MSysDatabase").ExecuteScalar(); }
        }

        public TableDefs TableDefs
        {
            get { return new TableDefs(this); }
        }

        public Relations Relations
        {
            get { return new Relations(this); }
        }

        /// <summary>
        /// options is ignored, so dbFailOnError and the other execute flags have no effect here,
        /// unlike in DAO, and the query runs as SQLite SQL, not Jet SQL.
        /// </summary>
        public void Execute(string query, object options)
        {
            Run(query);
        }

        public Relation CreateRelation(string name, string table, string foreignTable, RelationAttributeEnum attributes)
        {
            return new Relation(name, table, foreignTable, attributes);
        }

        public void Close()
        {
            m_connection.Close();
        }

        /// <summary>Builds a command; the arguments alternate parameter names and values.</summary>
        internal SqliteCommand Command(string sql, params object[] parameters)
        {
            SqliteCommand command = new SqliteCommand(sql, m_connection);
            for (int i = 0; i < parameters.Length; i += 2)
            {
                command.Parameters.AddWithValue((string)parameters[i], parameters[i + 1]);
            }
            return command;
        }

        internal void Run(string sql, params object[] parameters)
        {
            using (SqliteCommand command = Command(sql, parameters))
            {
                command.ExecuteNonQuery();
            }
        }
    }

    public class TableDefs
    {
        private readonly Database m_database;

        internal TableDefs(Database database)
        {
            m_database = database;
        }

        public TableDef this[string name]
        {
            get
            {
                Fields fields = new Fields();
                using (SqliteCommand command = m_database.Command(
                    "SELECT name, type FROM pragma_table_info(@table)", "@table", name))
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // The declared type gives the field's type and size: TEXT(50) is TEXT of size 50.
                        Match type = Regex.Match(reader.GetString(1), @"^\s*([^(]*?)\s*(?:\(\s*(\d+))?");
                        fields.Append(new Field(reader.GetString(0), type.Groups[1].Value,
                            type.Groups[2].Success ? int.Parse(type.Groups[2].Value) : 0));
                    }
                }
                if (fields.Count == 0)
                {
                    throw new ArgumentException("Item not found in this collection: " + name);
                }
                return new TableDef(fields);
            }
        }
    }

    public class TableDef
    {
        internal TableDef(Fields fields)
        {
            Fields = fields;
        }

        public Fields Fields { get; private set; }
    }

    public class Fields
    {
        private readonly List<Field> m_fields = new List<Field>();

        internal int Count
        {
            get { return m_fields.Count; }
        }

        public Field this[string name]
        {
            get
            {
                Field field = m_fields.Find(f => String.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
                if (field == null)
                {
                    throw new ArgumentException("Item not found in this collection: " + name);
                }
                return field;
            }
        }

        public void Append(Field field)
        {
            m_fields.Add(field);
        }

        internal IEnumerable<Field> All
        {
            get { return m_fields; }
        }
    }

    public class Field
    {
        /// <summary>
        /// Type is a string such as TEXT here, while DAO's Field.Type is an integer data type code.
        /// </summary>
        internal Field(string name, string type, int size)
        {
            Name = name;
            Type = type;
            Size = size;
        }

        public string Name { get; private set; }

        public string Type { get; private set; }

        public int Size { get; private set; }

        public string ForeignName { get; set; }
    }

    public class Relation
    {
        internal Relation(string name, string table, string foreignTable, RelationAttributeEnum attributes)
        {
            Name = name;
            Table = table;
            ForeignTable = foreignTable;
            Attributes = attributes;
            Fields = new Fields();
        }

        internal string Name { get; private set; }

        internal string Table { get; private set; }

        internal string ForeignTable { get; private set; }

        internal RelationAttributeEnum Attributes { get; private set; }

        public Fields Fields { get; private set; }

        public Field CreateField(string name, string type, int size)
        {
            return new Field(name, type, size);
        }
    }

    public class Relations
    {
        private readonly Database m_database;

        internal Relations(Database database)
        {
            m_database = database;
        }

        /// <summary>Stores the relation, one row a field, in MSysRelationships.</summary>
        public void Append(Relation relation)
        {
            // Relations live only as rows in MSysRelationships here, so SQLite neither enforces
            // them nor cascades deletes, whereas DAO enforces referential integrity unless
            // dbRelationDontEnforce is set.
            m_database.Execute("CREATE TABLE IF NOT EXISTS MSysRelationships (Name TEXT, TableName TEXT, " +
                "ForeignTable TEXT, Field TEXT, ForeignField TEXT, Attributes INTEGER)", null);
            using (SqliteCommand command = m_database.Command(
                "SELECT COUNT(*) FROM MSysRelationships WHERE Name = @name", "@name", relation.Name))
            {
                if ((long)command.ExecuteScalar() > 0)
                {
                    throw new ArgumentException("Relation already exists: " + relation.Name);
                }
            }
            foreach (Field field in relation.Fields.All)
            {
                // Both ends must be fields of their tables: the lookups throw otherwise.
                Field[] ends = { m_database.TableDefs[relation.Table].Fields[field.Name],
                    m_database.TableDefs[relation.ForeignTable].Fields[field.ForeignName] };
                m_database.Run("INSERT INTO MSysRelationships VALUES (@name, @table, @foreignTable, " +
                    "@field, @foreignField, @attributes)", "@name", relation.Name, "@table", relation.Table,
                    "@foreignTable", relation.ForeignTable, "@field", field.Name,
                    "@foreignField", field.ForeignName, "@attributes", (int)relation.Attributes);
            }
        }
    }
}
