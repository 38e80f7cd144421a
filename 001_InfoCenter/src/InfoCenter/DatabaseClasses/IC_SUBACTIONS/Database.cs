/*
 * Reads and writes rows of the IC_SubActions table as Dto objects, in the same pattern as the
 * IC_Actions wrapper. PrimaryKeySelect finds one row by Name, IsStandard, UserOrGroup and Station
 * inside a transaction that is rolled back. GetInfocenterSelectResults loads every sub-action of
 * one action through the "SQLTemplate.LoadPanels" template and filters by ActionName, with no
 * single-row check. GetDtos maps reader rows to Dtos and disposes the reader. An instance wraps
 * one Dto and gives DatabaseBase the table name, key values and column parameters.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Data.OleDb;

namespace InfoCenter.DatabaseClasses.IC_SUBACTIONS
{
    /// <summary>
    /// Class provides methods as wrapper for database methods for database table IC_SubActions 
    /// </summary>
    public class Database : DatabaseBase
    {
        /// <summary>
        /// The row this instance stands for, set in the constructor; every override reads it
        /// without a null check.
        /// </summary>
        private Dto dto;
        private const string TABLE_NAME = "IC_SubActions";
        /// <summary>
        /// Used both for reader field names in GetDtos and for parameter names, which
        /// GetSqlParameterCollection emits in this declaration order.
        /// </summary>
        public class ColumnNames
        {
            public const string Name = "Name";
            public const string IsStandard = "IsStandard";
            public const string IsDisabled = "IsDisabled";
            public const string Prio = "Prio";
            public const string SubActionType = "SubActionType";
            public const string Title = "Title";
            public const string Description = "Description";
            public const string Properties = "Properties";
            public const string ActionName = "ActionName";
            public const string Station = "Station";
            public const string UserOrGroup = "UserOrGroup";
            public const string DeviceType = "DeviceType";
            public const string Version = "Version";
        }

        /// <summary>
        /// The select filters on ActionName, the owning action, while the key dictionary uses Name,
        /// so the two lookups use different columns.
        /// </summary>
        private const string NAME_COLUMN_NAME = "ActionName";

        /// <summary>
        /// Key of the SQL template used to load the sub-actions of one action.
        /// </summary>
        private const string INI_QUERY_VALUE_KEY = "SQLTemplate.LoadPanels";

        /// <summary>
        /// Handed to GetInfocenterSelectReader along with the action name.
        /// </summary>
        private const string NAME_VALUE_PLACEHOLDER = "%actionname%";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="connection">A database connection instance</param>
        /// <param name="dto">A data transfer object of type Dto</param>
        public Database(DbConnection connection, Dto dto) : base(connection)
        {
            this.dto = dto;
        }

        /// <summary>
        /// Method to get a dataset by primary key
        /// </summary>
        /// <param name="connection">A database connection instance</param>
        /// <param name="name"></param>
        /// <param name="isStandard"></param>
        /// <param name="userOrGroup"></param>
        /// <param name="station"></param>
        /// <returns>
        /// A dataset with the specified primary key
        /// </returns>
        public static Dto PrimaryKeySelect(DbConnection connection, string name, bool isStandard, string userOrGroup, string station)
        {
            // Remains null for zero or several matching rows.
            Dto primaryKeySelectResult = null;
            Dictionary<string, object> primaryKeyDictionary = GetPrimaryKeyDictonary(name, isStandard, userOrGroup, station);

            // The read happens inside a transaction that is always rolled back and then disposed
            // by the using block.
            using (DbTransaction tempTransaction = connection.BeginTransaction())
            {
                List<Dto> resultDtoList = GetDtos(DatabaseBase.GetPrimaryKeyReader(connection, tempTransaction, TABLE_NAME, primaryKeyDictionary));
                // A duplicate key (two or more rows) gives null, the same as no match.
                if (null != resultDtoList && 1 == resultDtoList.Count)
                {
                    primaryKeySelectResult = resultDtoList[0];
                }
                tempTransaction.Rollback();
            }
            return primaryKeySelectResult;
        }

        /// <summary>
        /// Returns every matching row, possibly an empty list but not null; unlike the IC_Actions
        /// single select, it has no count check.
        /// </summary>
        public static List<Dto> GetInfocenterSelectResults(InfoCenterBase _base, DbConnection connection, int nCommandTimeout, string strActionname, string strStation, string strUser, List<string> strUserGroupsSQLBetter, string strUserGroupsSQLOld, string strDeviceType)
        {
            return GetDtos(DatabaseBase.GetInfocenterSelectReader(_base, connection, nCommandTimeout, TABLE_NAME, NAME_COLUMN_NAME, INI_QUERY_VALUE_KEY, NAME_VALUE_PLACEHOLDER, strActionname, strStation, strUser, strUserGroupsSQLBetter, strUserGroupsSQLOld, strDeviceType));
        }

        /// <summary>
        /// Method to get sql parameter collection
        /// </summary>
        /// <returns>
        /// A collection of sql parameters
        /// </returns>
        protected override List<OleDbParameter> GetSqlParameterCollection()
        {
            // One parameter per column in ColumnNames order, with the key columns included.
            List<OleDbParameter> oleDbParameterCollection = new List<OleDbParameter>
            {
                DatabaseBase.GetOleDbParameter(ColumnNames.Name, dto.Name),
                DatabaseBase.GetOleDbParameter(ColumnNames.IsStandard, dto.IsStandard),
                DatabaseBase.GetOleDbParameter(ColumnNames.IsDisabled, dto.IsDisabled),
                DatabaseBase.GetOleDbParameter(ColumnNames.Prio, dto.Prio),
                DatabaseBase.GetOleDbParameter(ColumnNames.SubActionType, dto.SubActionType),
                DatabaseBase.GetOleDbParameter(ColumnNames.Title, dto.Title),
                DatabaseBase.GetOleDbParameter(ColumnNames.Description, dto.Description),
                DatabaseBase.GetOleDbParameter(ColumnNames.Properties, dto.Properties),
                DatabaseBase.GetOleDbParameter(ColumnNames.ActionName, dto.ActionName),
                DatabaseBase.GetOleDbParameter(ColumnNames.Station, dto.Station),
                DatabaseBase.GetOleDbParameter(ColumnNames.UserOrGroup, dto.UserOrGroup),
                DatabaseBase.GetOleDbParameter(ColumnNames.DeviceType, dto.DeviceType),
                DatabaseBase.GetOleDbParameter(ColumnNames.Version, dto.Version)
            };
            return oleDbParameterCollection;
        }

        /// <summary>
        /// Method to get primary key dictionary
        /// </summary>
        /// <returns></returns>
        protected override Dictionary<string, object> GetPrimareyKeys()
        {
            // Builds the key from the wrapped dto with the same columns as PrimaryKeySelect.
            return GetPrimaryKeyDictonary(dto.Name, dto.IsStandard, dto.UserOrGroup, dto.Station);
        }

        /// <summary>
        /// Method to get table name
        /// </summary>
        /// <returns></returns>
        protected override string GetTableName()
        {
            return TABLE_NAME;
        }

        /// <summary>
        /// Method to get primary key dictionary. Static version
        /// </summary>
        /// <param name="name"></param>
        /// <param name="isStandard"></param>
        /// <param name="userOrGroup"></param>
        /// <param name="station"></param>
        /// <returns></returns>
        private static Dictionary<string, object> GetPrimaryKeyDictonary(string name, bool isStandard, string userOrGroup, string station)
        {
            // The four key names are distinct, so the Add calls never throw for a repeated key.
            Dictionary<string, object> primaryKeyDictionary = new Dictionary<string, object>();
            primaryKeyDictionary.Add(ColumnNames.Name, name);
            primaryKeyDictionary.Add(ColumnNames.IsStandard, isStandard);
            primaryKeyDictionary.Add(ColumnNames.UserOrGroup, userOrGroup);
            primaryKeyDictionary.Add(ColumnNames.Station, station);
            return primaryKeyDictionary;
        }

        /// <summary>
        /// Method to convert database results to a list of dtos
        /// </summary>
        /// <param name="dataReader"></param>
        /// <returns></returns>
        private static List<Dto> GetDtos(DbDataReader dataReader)
        {
            Dto dto;
            List<Dto> dtoList = new List<Dto>();
            // The using block disposes the caller's reader, even if mapping a row throws.
            using (dataReader)
            {
                if (dataReader.HasRows)
                {
                    while (dataReader.Read())
                    {
                        dto = new Dto();
                        dto.Name = DatabaseBase.GetOopValue<string>(dataReader[ColumnNames.Name]);
                        // The bool columns are cast directly, so DBNull there throws
                        // InvalidCastException.
                        dto.IsStandard = (bool)dataReader[ColumnNames.IsStandard];
                        dto.IsDisabled = (bool)dataReader[ColumnNames.IsDisabled];
                        // DBNull in Prio becomes "" and int.Parse throws FormatException; a stored
                        // 3 of any integer type parses as 3.
                        dto.Prio = int.Parse(dataReader[ColumnNames.Prio].ToString());
                        dto.SubActionType = DatabaseBase.GetOopValue<string>(dataReader[ColumnNames.SubActionType]);
                        dto.Title = DatabaseBase.GetOopValue<string>(dataReader[ColumnNames.Title]);
                        dto.Description = DatabaseBase.GetOopValue<string>(dataReader[ColumnNames.Description]);
                        dto.Properties = DatabaseBase.GetOopValue<string>(dataReader[ColumnNames.Properties]);
                        dto.ActionName = DatabaseBase.GetOopValue<string>(dataReader[ColumnNames.ActionName]);
                        dto.Station = DatabaseBase.GetOopValue<string>(dataReader[ColumnNames.Station]);
                        dto.UserOrGroup = DatabaseBase.GetOopValue<string>(dataReader[ColumnNames.UserOrGroup]);
                        dto.DeviceType = DatabaseBase.GetOopValue<string>(dataReader[ColumnNames.DeviceType]);
                        dto.Version = DatabaseBase.GetOopValue<string>(dataReader[ColumnNames.Version]);
                        dtoList.Add(dto);
                        if (!dataReader.HasRows)
                        {
                            break;
                        }
                    }
                }
            }
            return dtoList;
        }
    }
}
