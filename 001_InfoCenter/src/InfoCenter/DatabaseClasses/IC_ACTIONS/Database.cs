/*
 * Reads and writes rows of the IC_Actions table as Dto objects. The static methods only read.
 * PrimaryKeySelect looks up one row by its four key columns inside a throwaway transaction.
 * GetInfocenterSelectResult loads one action through the "SQLTemplate.LoadSingleAction" query
 * template, filtered by name, station, user, groups and device type. Both pass their DbDataReader
 * to GetDtos, which turns each row into a Dto and disposes the reader. An instance wraps one Dto
 * and, through the overrides, gives DatabaseBase the table name, the key values and one OleDb
 * parameter per column.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Data.OleDb;

namespace InfoCenter.DatabaseClasses.IC_ACTIONS
{
    /// <summary>
    /// Class provides methods as wrapper for database methods for database table IC_Actions 
    /// </summary>
    public class Database : DatabaseBase
    {
        /// <summary>
        /// The row this instance stands for, set once in the constructor and read by every
        /// override; if it is null, the overrides throw a NullReferenceException.
        /// </summary>
        private Dto dto;
        private const string TABLE_NAME = "IC_Actions";
        /// <summary>
        /// Column names used both to read reader fields in GetDtos and to name parameters in
        /// GetSqlParameterCollection, which lists them in this same order.
        /// </summary>
        public class ColumnNames
        {
            public const string Name = "Name";
            public const string IsStandard = "IsStandard";
            public const string IsDisabled = "IsDisabled";
            public const string GroupName = "GroupName";
            public const string ButtonText = "ButtonText";
            public const string Title = "Title";
            public const string Prio = "Prio";
            public const string ActionType = "ActionType";
            public const string Description = "Description";
            public const string Properties = "Properties";
            public const string DragAndDropFields = "DragAndDropFields";
            public const string DragAndDropInitialValues = "DragAndDropInitialValues";
            public const string HelpActionName = "HelpActionName";
            public const string Station = "Station";
            public const string UserOrGroup = "UserOrGroup";
            public const string DeviceType = "DeviceType";
            public const string Version = "Version";
        }
        /// <summary>
        /// Column that the InfoCenter select filters on and that the key dictionary uses for the
        /// name; it has the same value as ColumnNames.Name.
        /// </summary>
        private const string NAME_COLUMN_NAME = "Name";

        /// <summary>
        /// Passed to GetInfocenterSelectReader together with the element name and the query
        /// template key.
        /// </summary>
        private const string NAME_VALUE_PLACEHOLDER = "%name%";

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
            // Stays null unless exactly one row matches.
            Dto primaryKeySelectResult = null;
            Dictionary<string, object> primaryKeyDictionary = GetPrimaryKeyDictonary(name, isStandard, userOrGroup, station);

            // The key read runs inside a transaction that is rolled back below, so nothing done
            // under it is kept; the using block disposes the transaction even if reading throws.
            using (DbTransaction tempTransaction = connection.BeginTransaction())
            {
                List<Dto> resultDtoList = GetDtos(DatabaseBase.GetPrimaryKeyReader(connection, tempTransaction, TABLE_NAME, primaryKeyDictionary));
                // Zero rows and a duplicate key (two or more rows) both leave the result null
                // rather than picking one.
                if (null != resultDtoList && 1 == resultDtoList.Count)
                {
                    primaryKeySelectResult = resultDtoList[0];
                }
                tempTransaction.Rollback();
            }
            return primaryKeySelectResult;
        }

        /// <summary>
        /// Select an instance of type Action with the specified name from the database
        /// </summary>
        /// <param name="_base"></param>
        /// <param name="connection">The database connection</param>
        /// <param name="nCommandTimeout">The timeout duration in seconds</param>
        /// <param name="strElementname">The name of the action to select</param>
        /// <param name="strStation">The station of the current user</param>
        /// <param name="strUser">The current user</param>
        /// <param name="strUserGroupsSQLBetter">The groups which the user is in</param>
        /// <param name="strUserGroupsSQLOld">The groups which the user is in</param>
        /// <param name="strDeviceType">The device type</param>
        /// <returns></returns>
        public static Dto GetInfocenterSelectResult(InfoCenterBase _base, DbConnection connection, int nCommandTimeout, string strElementname, string strStation, string strUser, List<string> strUserGroupsSQLBetter, string strUserGroupsSQLOld, string strDeviceType)
        {
            // The template key selects the stored SQL for a single action; name, station, user,
            // both group forms and device type are all handed on to the base reader.
            List<Dto> resultDtoList = GetDtos(DatabaseBase.GetInfocenterSelectReader(_base, connection, nCommandTimeout, TABLE_NAME, NAME_COLUMN_NAME, "SQLTemplate.LoadSingleAction", NAME_VALUE_PLACEHOLDER, strElementname, strStation, strUser, strUserGroupsSQLBetter, strUserGroupsSQLOld, strDeviceType));
            Dto selectResult = null;
            // Only a single row counts as a result; for example, if the query returns two rows,
            // the caller gets null.
            if (null != resultDtoList && 1 == resultDtoList.Count)
            {
                selectResult = resultDtoList[0];
            }
            return selectResult;
        }

        /// <summary>
        /// Method to get sql parameter collection
        /// </summary>
        /// <returns>
        /// A collection of sql parameters
        /// </returns>
        protected override List<OleDbParameter> GetSqlParameterCollection()
        {
            // One parameter per column, key columns included, in the order ColumnNames declares;
            // the bool and int values go in as CLR values and the rest as strings.
            List<OleDbParameter> oleDbParameterCollection = new List<OleDbParameter>
            {
                DatabaseBase.GetOleDbParameter(ColumnNames.Name, dto.Name),
                DatabaseBase.GetOleDbParameter(ColumnNames.IsStandard, dto.IsStandard),
                DatabaseBase.GetOleDbParameter(ColumnNames.IsDisabled, dto.IsDisabled),
                DatabaseBase.GetOleDbParameter(ColumnNames.GroupName, dto.GroupName),
                DatabaseBase.GetOleDbParameter(ColumnNames.ButtonText, dto.ButtonText),
                DatabaseBase.GetOleDbParameter(ColumnNames.Title, dto.Title),
                DatabaseBase.GetOleDbParameter(ColumnNames.Prio, dto.Prio),
                DatabaseBase.GetOleDbParameter(ColumnNames.ActionType, dto.ActionType),
                DatabaseBase.GetOleDbParameter(ColumnNames.Description, dto.Description),
                DatabaseBase.GetOleDbParameter(ColumnNames.Properties, dto.Properties),
                DatabaseBase.GetOleDbParameter(ColumnNames.DragAndDropFields, dto.DragAndDropFields),
                DatabaseBase.GetOleDbParameter(ColumnNames.DragAndDropInitialValues, dto.DragAndDropInitialValues),
                DatabaseBase.GetOleDbParameter(ColumnNames.HelpActionName, dto.HelpActionName),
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
            // Takes the key from the wrapped dto, using the same four columns as PrimaryKeySelect,
            // so both address the same row.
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
            // Dictionary.Add throws on a repeated key; the four keys here are distinct, inserted
            // as Name, IsStandard, UserOrGroup, Station.
            Dictionary<string, object> primaryKeyDictionary = new Dictionary<string, object>();
            primaryKeyDictionary.Add(NAME_COLUMN_NAME, name);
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
            // GetDtos owns the reader: the using block disposes it on return or on an exception,
            // so callers must not use it afterwards.
            using (dataReader)
            {
                // With no rows the result is an empty list, never null.
                if (dataReader.HasRows)
                {
                    while (dataReader.Read())
                    {
                        dto = new Dto();
                        dto.Name = DatabaseBase.GetOopValue<string>(dataReader[ColumnNames.Name]);
                        // The two bool columns are cast directly, so a DBNull value there throws
                        // InvalidCastException, while string columns go through GetOopValue.
                        dto.IsStandard = (bool)dataReader[ColumnNames.IsStandard];
                        dto.IsDisabled = (bool)dataReader[ColumnNames.IsDisabled];
                        dto.GroupName = DatabaseBase.GetOopValue<string>(dataReader[ColumnNames.GroupName]);
                        dto.ButtonText = DatabaseBase.GetOopValue<string>(dataReader[ColumnNames.ButtonText]);
                        dto.Title = DatabaseBase.GetOopValue<string>(dataReader[ColumnNames.Title]);
                        // Prio goes through ToString and int.Parse, so any integer column type
                        // works: a stored 5 becomes "5" and then 5. DBNull gives "" and throws
                        // FormatException, and a value outside the int range throws
                        // OverflowException.
                        dto.Prio = int.Parse(dataReader[ColumnNames.Prio].ToString());
                        dto.ActionType = DatabaseBase.GetOopValue<string>(dataReader[ColumnNames.ActionType]);
                        dto.Description = DatabaseBase.GetOopValue<string>(dataReader[ColumnNames.Description]);
                        dto.Properties = DatabaseBase.GetOopValue<string>(dataReader[ColumnNames.Properties]);
                        dto.DragAndDropFields = DatabaseBase.GetOopValue<string>(dataReader[ColumnNames.DragAndDropFields]);
                        dto.DragAndDropInitialValues = DatabaseBase.GetOopValue<string>(dataReader[ColumnNames.DragAndDropInitialValues]);
                        dto.HelpActionName = DatabaseBase.GetOopValue<string>(dataReader[ColumnNames.HelpActionName]);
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
