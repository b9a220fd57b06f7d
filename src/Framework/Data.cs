// Welririx data access: the SQLite database of the site, search criteria and the pager
// that the grids read from.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;
using Welririx.Core;

namespace Welririx.Core.Data
{
    public enum ComparisonOperator { Equals, NotEquals, GreaterThan, GreaterThanEqual, LessThan, LessThanEqual, IsNull, IsNotNull, Like }

    public enum OrderByDirection { Ascend, Descend }

    /// <summary>
    /// One criterion: the column named by its common id ("Table.Column"), an operator and a value.
    /// </summary>
    public class IDOperativeByCommonID
    {
        /// <summary>
        /// A common id must be two word-character parts joined by a dot, since CommonID is written
        /// into the SQL unquoted: "CollectionsAccount.Balance" passes, while "Balance" throws
        /// ArgumentException.
        /// </summary>
        private static readonly Regex s_objCommonID = new Regex(@"^\w+\.\w+$");
        /// <summary>
        /// Indexed by the enum's ordinal, so this array must list the operators in
        /// ComparisonOperator's declared order: GreaterThanEqual is 3, which gives "&gt;=".
        /// </summary>
        private static readonly string[] s_asOperators = { "=", "<>", ">", ">=", "<", "<=", "IS NULL", "IS NOT NULL", "LIKE" };

        public string ProductFamily { get; private set; }
        public string CommonID { get; private set; }
        public ComparisonOperator Operator { get; private set; }
        public object Value { get; private set; }

        public IDOperativeByCommonID(string p_sProductFamily, string p_sCommonID, ComparisonOperator p_eOperator, object p_objValue)
        {
            if (!s_objCommonID.IsMatch(p_sCommonID)) throw new ArgumentException("Not a common id: " + p_sCommonID);
            ProductFamily = p_sProductFamily;
            CommonID = p_sCommonID;
            Operator = p_eOperator;
            Value = p_objValue;
        }

        /// <summary>
        /// The SQL condition, its value added to the command as a parameter.
        /// </summary>
        public string ToSql(SqliteCommand p_objCommand)
        {
            // The null tests take no parameter, so Value is ignored for them.
            if (Operator == ComparisonOperator.IsNull || Operator == ComparisonOperator.IsNotNull)
                return CommonID + " " + s_asOperators[(int)Operator];
            // Naming from the current parameter count gives each criterion on the command a
            // distinct name: three criteria get @p0, @p1 and @p2.
            string l_sName = "@p" + p_objCommand.Parameters.Count;
            p_objCommand.Parameters.AddWithValue(l_sName, Db.ToDbValue(Value));
            return CommonID + " " + s_asOperators[(int)Operator] + " " + l_sName;
        }
    }

    /// <summary>
    /// The criteria of a search, all of which must hold.
    /// </summary>
    public class DBOperativeCollection : List<IDOperativeByCommonID>
    {
        public string ToWhereClause(SqliteCommand p_objCommand)
        {
            // No criteria gives an empty string, so the select runs unfiltered; otherwise the
            // clause starts with a space and joins the criteria with AND.
            return Count == 0 ? NullDefault.StringDefault : " WHERE " + string.Join(" AND ", ConvertAll(o => o.ToSql(p_objCommand)));
        }
    }

    /// <summary>
    /// The site's SQLite database (its file is the DatabaseFile setting; the schema is applied when the file is new).
    /// </summary>
    public static class Db
    {
        /// <summary>
        /// Dates are stored as text in this year-first format with the invariant culture, so
        /// comparing the text orders them as dates.
        /// </summary>
        private const string _DATEFormat = "yyyy-MM-dd HH:mm:ss";
        /// <summary>
        /// The lock serializes the file-exists check with schema creation, so two threads opening a
        /// new file do not both apply the schema.
        /// </summary>
        private static readonly object s_objLock = new object();

        public static SqliteConnection Open()
        {
            string l_sFile = Site.MapPath(Site.Setting("DatabaseFile"));
            lock (s_objLock)
            {
                // The check must come before Open, because opening creates the file.
                bool l_bNew = !File.Exists(l_sFile);
                SqliteConnection l_objConnection = new SqliteConnection("Data Source=" + l_sFile + ";DateTimeFormat=ISO8601;BusyTimeout=5000");
                l_objConnection.Open();
                if (l_bNew) Execute(l_objConnection, File.ReadAllText(Site.MapPath("Schema.sql")));
                return l_objConnection;
            }
        }

        public static object ToDbValue(object p_objValue)
        {
            // DateTime.MinValue, the not-set date, is stored as NULL; decimals go in as doubles
            // and enums as their int values.
            if (p_objValue is DateTime && (DateTime)p_objValue == NullDefault.DateTimeDefault) return DBNull.Value;
            if (p_objValue is DateTime) return ((DateTime)p_objValue).ToString(_DATEFormat, CultureInfo.InvariantCulture);
            if (p_objValue is decimal) return Convert.ToDouble(p_objValue);
            if (p_objValue is Enum) return Convert.ToInt32(p_objValue);
            return p_objValue ?? DBNull.Value;
        }

        public static DateTime ToDateTime(object p_objValue)
        {
            string l_sValue = Converter.CastToString(p_objValue);
            // Null or empty text gives the not-set date; any other text must parse with the
            // invariant culture, or DateTime.Parse throws.
            return l_sValue.Length == 0 ? NullDefault.DateTimeDefault : DateTime.Parse(l_sValue, CultureInfo.InvariantCulture);
        }

        public static SqliteCommand Command(SqliteConnection p_objConnection, string p_sSql, params object[] p_aobjValues)
        {
            SqliteCommand l_objCommand = new SqliteCommand(p_sSql, p_objConnection);
            // Values are bound as @p0, @p1 and so on in argument order, matching the placeholders
            // in the SQL.
            for (int i = 0; i < p_aobjValues.Length; i++)
                l_objCommand.Parameters.AddWithValue("@p" + i, ToDbValue(p_aobjValues[i]));
            return l_objCommand;
        }

        public static int Execute(SqliteConnection p_objConnection, string p_sSql, params object[] p_aobjValues)
        {
            using (SqliteCommand l_objCommand = Command(p_objConnection, p_sSql, p_aobjValues)) return l_objCommand.ExecuteNonQuery();
        }

        public static int Execute(string p_sSql, params object[] p_aobjValues)
        {
            // Each call opens and closes its own connection, so Export's checkpoint updates run
            // outside any other connection.
            using (SqliteConnection l_objConnection = Open()) return Execute(l_objConnection, p_sSql, p_aobjValues);
        }

        /// <summary>
        /// Runs an insert and gives the key of the new row.
        /// </summary>
        public static int Insert(SqliteConnection p_objConnection, string p_sSql, params object[] p_aobjValues)
        {
            Execute(p_objConnection, p_sSql, p_aobjValues);
            // last_insert_rowid is per connection, so it must run on the connection that did the
            // insert; the rowid is narrowed to int.
            using (SqliteCommand l_objCommand = Command(p_objConnection, "SELECT last_insert_rowid()")) return Convert.ToInt32(l_objCommand.ExecuteScalar());
        }

        public static DataTable Query(SqliteCommand p_objCommand)
        {
            DataTable l_objTable = new DataTable();
            // Load can take constraints from the reader's schema; inside a DataSet with
            // EnforceConstraints off, they are not checked, for example on joined rows.
            new DataSet { EnforceConstraints = false }.Tables.Add(l_objTable);
            using (SqliteDataReader l_objReader = p_objCommand.ExecuteReader()) l_objTable.Load(l_objReader);
            return l_objTable;
        }

        public static DataTable Query(string p_sSql, params object[] p_aobjValues)
        {
            using (SqliteConnection l_objConnection = Open())
            using (SqliteCommand l_objCommand = Command(l_objConnection, p_sSql, p_aobjValues)) return Query(l_objCommand);
        }

        /// <summary>
        /// The rows of a select, narrowed by the criteria, in the given order.
        /// </summary>
        public static DataTable Query(string p_sSelect, DBOperativeCollection p_objOps, string p_sOrderBy)
        {
            using (SqliteConnection l_objConnection = Open())
            using (SqliteCommand l_objCommand = new SqliteCommand(NullDefault.StringDefault, l_objConnection))
            {
                // The WHERE clause is built first so its parameters land on this command; the
                // order clause is appended as given.
                l_objCommand.CommandText = p_sSelect + p_objOps.ToWhereClause(l_objCommand) + p_sOrderBy;
                return Query(l_objCommand);
            }
        }
    }
}

namespace Welririx.Core.Data.Paging
{
    public class PagerEventArgs : EventArgs { }

    public class SortField
    {
        public string Field { get; set; }
        public OrderByDirection Direction { get; set; }
    }

    /// <summary>
    /// A pager over a free-form select: its sort and the ORDER BY that the owner sets before each read.
    /// </summary>
    public class FreeFormPager
    {
        public SortField[] CurrentSort { get; set; }
        public string OrderBy { get; set; }
        public event EventHandler<PagerEventArgs> BeforePage;

        protected void OnBeforePage()
        {
            // Handlers run before every read so the owner can set OrderBy or CurrentSort.
            if (BeforePage != null) BeforePage(this, new PagerEventArgs());
        }
    }

    /// <summary>
    /// A pager that reads its rows into a DataTable.
    /// </summary>
    public class DataTablePager : FreeFormPager
    {
        private readonly string m_sSelect;
        private readonly DBOperativeCollection m_objOps;

        public DataTablePager(string p_sSelect, DBOperativeCollection p_objOps, string p_sOrderBy)
        {
            m_sSelect = p_sSelect;
            m_objOps = p_objOps;
            // The criteria list is kept by reference, so changes made to it after construction
            // apply to later reads.
            OrderBy = p_sOrderBy;
        }

        public DataTable GetData()
        {
            // Raising the event before the query lets an OrderBy set by a handler apply to this
            // read.
            OnBeforePage();
            return Db.Query(m_sSelect, m_objOps, OrderBy);
        }
    }
}
