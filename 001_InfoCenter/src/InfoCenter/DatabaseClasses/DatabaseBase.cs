/*
 * Builds and runs SQL against tables in the dbo schema, using the single connection given at
 * construction. A subclass supplies the table name, the column values and the key columns, and
 * Insert and Update turn these into INSERT or UPDATE text inside a transaction of their own. Every
 * table and column name is quoted by a SELECT QUOTENAME(?) round trip on the same connection and
 * transaction. Static helpers read a row by key and pick the best matching configuration rows for
 * a name, station, user, user groups and device type. All SQL uses positional ? markers, so
 * parameters must be added in the exact order of their markers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Text;

namespace InfoCenter.DatabaseClasses
{
    /// <summary>
    /// Base class for database insert/update methods.
    /// </summary>
    public abstract partial class DatabaseBase
    {
        /// <summary>
        /// Connection to DB.
        /// </summary>
        private DbConnection m_Connection;

        /// <summary>
        /// Gets the Table Name
        /// </summary>
        /// <returns></returns>
        protected abstract string GetTableName();

        /// <summary>
        /// Get all parameters of the insert SQL instruction
        /// </summary>
        /// <returns></returns>
        protected abstract List<System.Data.OleDb.OleDbParameter> GetSqlParameterCollection();

        /// <summary>
        /// Get primary keys or identification column of table
        /// </summary>
        /// <returns></returns>
        protected abstract Dictionary<string,object> GetPrimareyKeys();

        /// <summary>
        /// Insert dto into database
        /// </summary>
        /// <returns></returns>
        public bool Insert()
        {
            // Stays null if BeginTransaction itself throws, which is why the catch block calls
            // Rollback through a null check.
            DbTransaction transaction = null;

            try
            {
                // The connection must already be open. The same transaction is passed to every
                // name-quoting query below, because commands on a connection with a pending local
                // transaction must carry that transaction.
                transaction = m_Connection.BeginTransaction();
                DbCommand cmd = m_Connection.CreateCommand();
                cmd.Transaction = transaction;
                cmd.CommandType = CommandType.Text;
                // Each parameter's name doubles as its column name, and the list order fixes both
                // the column list and the order of the positional values.
                List<OleDbParameter> paramteres = GetSqlParameterCollection();

                cmd.Parameters.AddRange(paramteres.ToArray());

                StringBuilder strBuilderSQL = new StringBuilder();
                // Each quoted name costs one extra query. For example, a table T with columns A, B
                // and C takes 4 QUOTENAME calls and yields INSERT INTO [dbo].[T] ([A],[B],[C])
                // VALUES (?,?,?).
                strBuilderSQL
                    .Append("INSERT INTO [dbo].")
                    .Append(GetQuotedColumnOrTableName(GetTableName(), transaction))
                    .Append(" (");
                // With an empty list no statement runs, but the empty transaction is still
                // committed and true is returned.
                if (paramteres.Count > 0)
                {
                    strBuilderSQL.Append(GetQuotedColumnOrTableName(paramteres[0].ParameterName, transaction));
                    for (int i = 1; i < paramteres.Count; i++)
                    {
                        strBuilderSQL.Append("," + GetQuotedColumnOrTableName(paramteres[i].ParameterName, transaction));
                    }

					// One ? for the first column, then ",?" for each further column, so the marker
					// count always equals the parameter count.
					strBuilderSQL.Append(") VALUES (?");
                    for (int i = 1; i < paramteres.Count; i++)
                    {
                        strBuilderSQL.Append(",?");
                    }

                    strBuilderSQL.Append(")");

                    cmd.CommandText = strBuilderSQL.ToString();


                    cmd.ExecuteNonQuery();
                }
                transaction.Commit();
            }
            catch (Exception exc)
            {
                // Undoes any partial work and rethrows. Insert therefore never returns false;
                // every failure reaches the caller as an exception.
                transaction?.Rollback();
                throw exc;
            }
            return true;
        }

        /// <summary>
        /// Update dto.
        /// </summary>
        /// <returns></returns>
        public bool Update()
        {
            DbTransaction transaction = null;

            try
            {
                transaction = m_Connection.BeginTransaction();
                DbCommand cmd = m_Connection.CreateCommand();
                cmd.Transaction = transaction;
                cmd.CommandType = CommandType.Text;
                // The SET values are added to the command first. The key values added later by
                // SetPrimaryKeyConditions follow them, which matches the order of the ? markers in
                // the text.
                List<OleDbParameter> paramteres = GetSqlParameterCollection();
                cmd.Parameters.AddRange(paramteres.ToArray());

                StringBuilder strBuilderSQL = new StringBuilder();

                strBuilderSQL.Append("UPDATE [dbo].")
                             .Append(GetQuotedColumnOrTableName(GetTableName(), transaction))
                             .Append(" SET ");

                // With an empty list no statement runs, the keys are never read, the transaction
                // commits and true is returned.
                if (paramteres.Count > 0)
                {
                    for (int i = 0; i < paramteres.Count; i++)
                    {
                        // For columns A and B this yields "[A] = ?, [B] = ?".
                        strBuilderSQL.Append(GetQuotedColumnOrTableName(paramteres[i].ParameterName, transaction))
                                                     .Append(" = ?");
                        if (i < paramteres.Count - 1)
                        {
                            strBuilderSQL.Append(", ");
                        }
                    }
                    strBuilderSQL.Append(" WHERE ");

                    // Appends the key conditions and their parameters after the SET part, so the
                    // command holds the SET count plus one parameter per non-null key.
                    SetPrimaryKeyConditions(GetPrimareyKeys(), strBuilderSQL, cmd.Parameters, transaction);

                    cmd.CommandText = strBuilderSQL.ToString();
                    cmd.ExecuteNonQuery();
                }

                transaction.Commit();
            }
            catch (Exception exc)
            {
                // As in Insert, the transaction is rolled back and the exception rethrown, so true
                // is the only value Update can return.
                transaction?.Rollback();
                throw exc;
            }

            return true;
        }

        #region Constructor

        /// <summary>
        /// Initialize object. Connection is required.
        /// </summary>
        /// <param name="connection"></param>
        public DatabaseBase(DbConnection connection)
        {
            // Kept for the object's lifetime; this class neither opens nor closes the connection.
            m_Connection = connection;
        }
        #endregion

        #region Protected Static Methods

        /// <summary>
        /// Convert a DB value into a DTO property value.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <returns></returns>
        public static T GetOopValue<T>(object value) where T : class
        {
            // A plain null is not DBNull, so it passes through the cast as null. A value of
            // another type throws InvalidCastException.
            if (value != DBNull.Value)
                return (T)value;
            return null;
        }

        public static object GetOopValue(object value)
        {
            // The untyped variant maps DBNull to null and returns any other value unchanged.
            if (value != DBNull.Value)
                return (value);
            return null;
        }

        /// <summary>
        /// Converts a unquoted string to a SQL valide quoted column / table name.
        /// </summary>
        /// <param name="unquoted"></param>
        /// <param name="connection"></param>
        /// <returns></returns>
        private static string GetQuotedColumnOrTableName(string unquoted, DbConnection connection, DbTransaction transaction)
        {
            string quoted = null;
            // Without a transaction the command runs outside any transaction, so callers that hold
            // one must pass it.
            DbCommand command = connection.CreateCommand();

            // QUOTENAME wraps the name in square brackets and doubles any closing bracket. For
            // example, IC_Templates becomes [IC_Templates] and a]b becomes [a]]b].
            command.CommandText = @"SELECT QUOTENAME(?)";

            if (transaction != null)
            {
                command.Transaction = transaction;
            }

            System.Data.OleDb.OleDbParameter param = new System.Data.OleDb.OleDbParameter();
            param.Value = unquoted;
            command.Parameters.Add(param);

            // The result stays null if no row comes back or the column is DBNull.
            DbDataReader reader = command.ExecuteReader();
            if (reader.HasRows)
            {
                if (reader.Read())
                {
                    //GET THE QUOTED NAME
                    quoted = GetOopValue<string>(reader[0]);
                }
            }
            // The reader is closed before returning, because the callers reuse the connection at
            // once for their next command.
            reader.Close();
            return quoted;
        }

        /// <summary>
        /// Object function
        /// </summary>
        /// <param name="unquoted"></param>
        /// <param name="transaction"></param>
        /// <returns></returns>
        private string GetQuotedColumnOrTableName(string unquoted, DbTransaction transaction)
        {
            // Instance shortcut that supplies this object's own connection.
            return DatabaseBase.GetQuotedColumnOrTableName(unquoted, m_Connection, transaction);
        }

        /// <summary>
        /// Converts a unquoted string to a SQL valide quoted column / table name.
        /// </summary>
        /// <param name="unquoted"></param>
        /// <param name="connection"></param>
        /// <returns></returns>
        public static string GetQuotedColumnOrTableName(string unquoted, DbConnection connection)
        {
            // For callers working outside a transaction.
            return GetQuotedColumnOrTableName(unquoted, connection, null);
        }

        /// <summary>
        /// Return an DB parameter with given name and value
        /// </summary>
        /// <param name="columnName"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        protected static OleDbParameter GetOleDbParameter(string columnName, object value)
        {
            // With ? markers OLE DB binds by position. The name only labels the parameter and, in
            // Insert and Update, supplies the column name to quote.
            return new OleDbParameter(columnName, value);
        }

        /// <summary>
        /// Gets the specific table row given by table name and key value pair.
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="transaction"></param>
        /// <param name="tableName"></param>
        /// <param name="primareyKeys"></param>
        /// <returns></returns>
        protected static DbDataReader GetPrimaryKeyReader(DbConnection connection, DbTransaction transaction, string tableName, Dictionary<string, object> primareyKeys)
        {
            // The reader is returned open, and closing it is left to the caller.
            DbCommand command = connection.CreateCommand();
            command.Transaction = transaction;
            StringBuilder stringBuilder = new StringBuilder();

            stringBuilder.Append("SELECT * FROM [dbo].")
                         .Append(GetQuotedColumnOrTableName(tableName, connection, transaction))
                         .Append(" WHERE ");

            // Adding to the command's own collection keeps the key values in the same order as
            // their ? markers.
            SetPrimaryKeyConditions(primareyKeys, stringBuilder, command.Parameters, connection, transaction);

            command.CommandText = stringBuilder.ToString();
            return command.ExecuteReader();
        }

        /// <summary>
        /// Constructs the sql where part from a dictionary 'primaryKeys'.
        /// </summary>
        /// <param name="primaryKeys"></param>
        /// <param name="strBuilderSQL"></param>
        /// <param name="parameters"></param>
        /// <param name="transaction"></param>
        protected void SetPrimaryKeyConditions(Dictionary<string, object> primaryKeys, StringBuilder strBuilderSQL, DbParameterCollection parameters, DbTransaction transaction)
        {
            SetPrimaryKeyConditions(primaryKeys, strBuilderSQL, parameters, m_Connection, transaction);
        }

        /// <summary>
        /// Appends "[key] = ?" per key, or "[key] IS NULL" for a null value, joined by AND, and adds
        /// the values as parameters in the same order.
        /// </summary>
        protected static void SetPrimaryKeyConditions(Dictionary<string, object> primaryKeys, StringBuilder strBuilderSQL, DbParameterCollection parameters, DbConnection connection, DbTransaction transaction)
        {
            bool first = true;
            // The text and the parameters come from the same loop, so their orders match whatever
            // order the dictionary enumerates in.
            foreach (KeyValuePair<string, object> primaryKey in primaryKeys)
            {
                if (!first)
                {
                    strBuilderSQL.Append(" AND ");
                }
                first = false;
                strBuilderSQL.Append(GetQuotedColumnOrTableName(primaryKey.Key, connection, transaction));
                // A null cannot be compared with =, so it becomes IS NULL and adds no parameter.
                // For example, {Name:"X", Station:null} yields [Name] = ? AND [Station] IS NULL
                // with one parameter.
                if (primaryKey.Value == null)
                {
                    strBuilderSQL.Append(" IS NULL");
                }
                else
                {
                    strBuilderSQL.Append(" = ?");
                    parameters.Add(GetOleDbParameter(primaryKey.Key, primaryKey.Value));
                }
            }
        }
        #endregion

        /// <summary>
        /// Doubles single quotes so a value can be placed inside a SQL string literal.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSqlLiteral(string value)
        {
            // For example, O'Brien becomes O''Brien; null stays null.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Static function GetInfocenterSelectReader
        /// Gets the best matching rows of the given configuration table.
        /// </summary>
        /// <param name="_base"></param>
        /// <param name="connection"></param>
        /// <param name="nCommandTimeout"></param>
        /// <param name="tableName"></param>
        /// <param name="nameColumnName"></param>
        /// <param name="strIniQueryValueKey"></param>
        /// <param name="nameValuePlaceholder"></param>
        /// <param name="strElementname"></param>
        /// <param name="strStation"></param>
        /// <param name="strUser"></param>
        /// <param name="strUserGroupsSQLBetter"></param>
        /// <param name="strUserGroupsSQLOld"></param>
        /// <param name="strDeviceType"></param>
        /// <returns></returns>
        protected static DbDataReader GetInfocenterSelectReader(InfoCenterBase _base,
                                                                DbConnection connection,
                                                                int nCommandTimeout,
                                                                string tableName,
                                                                string nameColumnName,
                                                                string strIniQueryValueKey,
                                                                string nameValuePlaceholder,
                                                                string strElementname,
                                                                string strStation,
                                                                string strUser,
                                                                List<string> strUserGroupsSQLBetter,
                                                                string strUserGroupsSQLOld,
                                                                string strDeviceType)
        {
            // Holds either a query text read from the INFOCENTER section under
            // strIniQueryValueKey, or the default query built below.
            string strQuery = null;
            StringBuilder strbuilderBetterQuery;

            DbCommand command = connection.CreateCommand();

            strQuery = string.Empty;

            if (_base != null)
            {
                _base.IniQueryValue("INFOCENTER", strIniQueryValueKey, ref strQuery);
            }

            // A configured text that is blank or only whitespace counts as not configured and
            // leads to the built query.
            strQuery = strQuery.Trim();
            if (string.IsNullOrEmpty(strQuery))
            {
                // Better, but not 2000 compatible
                strbuilderBetterQuery = new StringBuilder();
                // Only tableName and nameColumnName are quoted here. The CTE keeps rows that match
                // the name, are not disabled, and whose Station, UserOrGroup and DeviceType are
                // each either null or empty (applying to anyone) or equal to the given value.
                strbuilderBetterQuery.Append("with A as(Select * from ").Append(GetQuotedColumnOrTableName(tableName, connection, null)).Append(" WITH(NOLOCK) WHERE ").Append(GetQuotedColumnOrTableName(nameColumnName, connection, null)).Append(" = ? and IsDisabled <> 1 ");
                strbuilderBetterQuery.Append("and (ISNULL(Station,'') = '' OR Station = ?) and (ISNULL(UserOrGroup,'') = '' ");
                strbuilderBetterQuery.Append("OR UserOrGroup = ?");
                // For groups G1, G2 and G3 this appends " OR UserOrGroup IN(?,?,? )) ". A null or
                // empty list just closes the user condition with ") ".
                if ((strUserGroupsSQLBetter != null) && (strUserGroupsSQLBetter.Count > 0))
                {
                    strbuilderBetterQuery.Append(" OR UserOrGroup IN(?");
                    for (int i = 1; i < (strUserGroupsSQLBetter.Count); i++)
                    {
                        strbuilderBetterQuery.Append(",?");
                    }
                    strbuilderBetterQuery.Append(" )) ");
                }
                else
                {
                    strbuilderBetterQuery.Append(") ");
                }

                strbuilderBetterQuery.Append("and (ISNULL(DeviceType,'') = '' OR DeviceType = ?)) ");
                strbuilderBetterQuery.Append("Select * from (Select ROW_NUMBER() OVER ");
                // Within each Name, ROW_NUMBER ranks the candidates and only RowNo 1 is kept. DESC
                // on DeviceType, Station and UserOrGroup puts a specific match before an empty or
                // null value, so the most specific row wins. Ties go to the lower Prio, then to
                // IsStandard false before true, then to the highest Version, which the hierarchyid
                // cast compares part by part as numbers, so 2.10 ranks above 2.9.
                strbuilderBetterQuery.Append("(PARTITION BY Name order by DeviceType DESC, Station DESC, UserOrGroup DESC, Prio ASC, IsStandard ASC, cast('/' + Version + '/' as HIERARCHYID) DESC) As RowNo,");
                strbuilderBetterQuery.Append("* From A WITH(NOLOCK)) B where B.RowNo=1 ");
                strbuilderBetterQuery.Append("order by DeviceType DESC, Station DESC, UserOrGroup DESC, Prio ASC, IsStandard ASC, cast('/' + Version + '/' as HIERARCHYID) DESC");
                strQuery = strbuilderBetterQuery.ToString();

                // These names are labels only. The order name, station, user, each group, device
                // type must match the ? markers above.
                command.Parameters.Add(new OleDbParameter("%name%", strElementname));
                command.Parameters.Add(new OleDbParameter("%station%", strStation));
                command.Parameters.Add(new OleDbParameter("%user%", strUser));
                if (strUserGroupsSQLBetter != null)
                {
                    for (int i = 0; (i < strUserGroupsSQLBetter.Count); i++)
                    {
                        command.Parameters.Add(new OleDbParameter("%usergroups%" + i, strUserGroupsSQLBetter[i]));
                    }
                }
                command.Parameters.Add(new OleDbParameter("%devicetype%", strDeviceType));

            }
            else
            {
                // The old one, not so good but no better possibilties
                strQuery = strQuery.Replace(nameValuePlaceholder, EscapeSqlLiteral(strElementname));
                // In a configured query the name goes in at the caller's own placeholder, while
                // station, user and device type replace fixed tokens with single quotes doubled.
                // %usergroups% is replaced by strUserGroupsSQLOld unchanged, and no parameters are
                // added.
                strQuery = strQuery.Replace("%station%", EscapeSqlLiteral(strStation));
                strQuery = strQuery.Replace("%user%", EscapeSqlLiteral(strUser));
                strQuery = strQuery.Replace("%usergroups%", strUserGroupsSQLOld);
                strQuery = strQuery.Replace("%devicetype%", EscapeSqlLiteral(strDeviceType));
            }


            command.CommandText = strQuery;

            // Any value below zero keeps the provider's default timeout; 0 is passed through,
            // which in ADO.NET means no limit.
            if (nCommandTimeout > -1)
            {
                command.CommandTimeout = nCommandTimeout;
            }
            // The reader is returned open, and closing it is left to the caller.
            return command.ExecuteReader();
        }
    }
}
