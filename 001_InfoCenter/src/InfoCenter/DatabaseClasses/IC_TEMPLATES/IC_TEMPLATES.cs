/*
 * Maps one row of the IC_Templates table. Dto carries its sixteen column values in memory, and
 * Database hands them to the Insert and Update methods inherited from DatabaseBase. Database lists
 * the values under the names in ColumnNames, and that list order becomes the column order of the
 * INSERT and of the SET clause. A row is addressed by Name, UserOrGroup and Station together, so
 * Update rewrites every column, the three key columns included, of each row that matches those
 * three values.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.OleDb;

namespace InfoCenter.DatabaseClasses.IC_TEMPLATES
{
    /// <summary>
    /// A plain holder with no validation; any property may be left null or false.
    /// </summary>
    public class Dto : IDto
    {
        private string m_Name;
        /// <summary>
        /// The bool fields start as false, so a new Dto writes IsStandard, IsDisabled and ForceLoad
        /// as false unless they are set.
        /// </summary>
        private bool m_IsStandard;
        private bool m_IsDisabled;
        private bool m_ForceLoad;
        private string m_Text;
        private string m_Description;
        private string m_Theme;
        private string m_Template;
        /// <summary>
        /// In the default query of GetInfocenterSelectReader, a null or empty Station, UserOrGroup
        /// or DeviceType column matches any station, user or device type.
        /// </summary>
        private string m_Station;
        private string m_UserOrGroup;
        private string m_DeviceType;
        /// <summary>
        /// Kept as text. The default query of GetInfocenterSelectReader ranks it by casting '/' +
        /// Version + '/' to hierarchyid.
        /// </summary>
        private string m_Version;
        private string m_CreateUser;
        private string m_ModifyUser;
        /// <summary>
        /// ValueType holds any boxed value type, such as a DateTime, or null, and is handed to its
        /// parameter as that boxed object.
        /// </summary>
        private ValueType m_CreateTimeStamp;
        private ValueType m_ModifyTimeStamp;

        #region Getter / Setter
        /// <summary>
        /// description
        /// </summary>
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        /// <summary>
        /// description
        /// </summary>
        public bool IsStandard
        {
            get { return m_IsStandard; }
            set { m_IsStandard = value; }
        }

        /// <summary>
        /// description
        /// </summary>
        public bool IsDisabled
        {
            get { return m_IsDisabled; }
            set { m_IsDisabled = value; }
        }

        public bool ForceLoad
        {
            get
            {
                return m_ForceLoad;
            }
            set
            {
                m_ForceLoad = value;
            }
        }

        /// <summary>
        /// description
        /// </summary>
        public string Text
        {
            get { return m_Text; }
            set { m_Text = value; }
        }

        /// <summary>
        /// description
        /// </summary>
        public string Description
        {
            get { return m_Description; }
            set { m_Description = value; }
        }

        /// <summary>
        /// description
        /// </summary>
        public string Theme
        {
            get { return m_Theme; }
            set { m_Theme = value; }
        }

        /// <summary>
        /// description
        /// </summary>
        public string Template
        {
            get { return m_Template; }
            set { m_Template = value; }
        }

        /// <summary>
        /// description
        /// </summary>
        public string Station
        {
            get { return m_Station; }
            set { m_Station = value; }
        }

        /// <summary>
        /// description
        /// </summary>
        public string UserOrGroup
        {
            get { return m_UserOrGroup; }
            set { m_UserOrGroup = value; }
        }

        /// <summary>
        /// description
        /// </summary>
        public string DeviceType
        {
            get { return m_DeviceType; }
            set { m_DeviceType = value; }
        }

        /// <summary>
        /// description
        /// </summary>
        public string Version
        {
            get { return m_Version; }
            set { m_Version = value; }
        }

        /// <summary>
        /// CreateUser
        /// </summary>
        public string CreateUser
        {
            get { return m_CreateUser; }
            set { m_CreateUser = value; }
        }

        /// <summary>
        /// ModifyUser
        /// </summary>
        public string ModifyUser
        {
            get { return m_ModifyUser; }
            set { m_ModifyUser = value; }
        }

        /// <summary>
        /// CreateTimeStamp
        /// </summary>
        public ValueType CreateTimeStamp
        {
            get { return m_CreateTimeStamp; }
            set { m_CreateTimeStamp = value; }
        }

        /// <summary>
        /// ModifyTimeStamp
        /// </summary>
        public ValueType ModifyTimeStamp
        {
            get { return m_ModifyTimeStamp; }
            set { m_ModifyTimeStamp = value; }
        }

        #endregion
    }

    /// <summary>
    /// Represents the database layer
    /// </summary>
    public class Database : DatabaseBase
    {
        /// <summary>
        /// Read anew on each Insert or Update, so changes made to the DTO before the call are
        /// written.
        /// </summary>
        private Dto dto;
        /// <summary>
        /// DatabaseBase quotes this through QUOTENAME, so the statements target
        /// [dbo].[IC_Templates].
        /// </summary>
        private const string TABLE_NAME = "IC_Templates";
        public Database(DbConnection connection, Dto dto) : base(connection)
        {
            this.dto = dto;
        }

        /// <summary>
        /// Each call builds a fresh list from the current DTO values. With 16 entries, Insert names
        /// 16 columns with 16 markers, and Update sets all 16 columns.
        /// </summary>
        protected override List<System.Data.OleDb.OleDbParameter> GetSqlParameterCollection()
        {
            List<OleDbParameter> parameters = new List<OleDbParameter>();
            parameters.Add(GetOleDbParameter(ColumnNames.Name, dto.Name));
            parameters.Add(GetOleDbParameter(ColumnNames.IsStandard, dto.IsStandard));
            parameters.Add(GetOleDbParameter(ColumnNames.IsDisabled, dto.IsDisabled));
            parameters.Add(GetOleDbParameter(ColumnNames.ForceLoad, dto.ForceLoad));
            parameters.Add(GetOleDbParameter(ColumnNames.Text, dto.Text));
            parameters.Add(GetOleDbParameter(ColumnNames.Description, dto.Description));
            parameters.Add(GetOleDbParameter(ColumnNames.Theme, dto.Theme));
            parameters.Add(GetOleDbParameter(ColumnNames.Template, dto.Template));
            parameters.Add(GetOleDbParameter(ColumnNames.Station, dto.Station));
            parameters.Add(GetOleDbParameter(ColumnNames.UserOrGroup, dto.UserOrGroup));
            parameters.Add(GetOleDbParameter(ColumnNames.DeviceType, dto.DeviceType));
            parameters.Add(GetOleDbParameter(ColumnNames.Version, dto.Version));
            parameters.Add(GetOleDbParameter(ColumnNames.CreateUser, dto.CreateUser));
            parameters.Add(GetOleDbParameter(ColumnNames.ModifyUser, dto.ModifyUser));
            parameters.Add(GetOleDbParameter(ColumnNames.CreateTimeStamp, dto.CreateTimeStamp));
            parameters.Add(GetOleDbParameter(ColumnNames.ModifyTimeStamp, dto.ModifyTimeStamp));
            return parameters;
        }

        /// <summary>
        /// For Name "Sales", UserOrGroup null and Station "S1", Update ends with WHERE [Name] = ?
        /// AND [UserOrGroup] IS NULL AND [Station] = ?, giving 16 SET parameters plus 2 key
        /// parameters.
        /// </summary>
        protected override Dictionary<string, object> GetPrimareyKeys()
        {
            return GetPrimaryKeyDictonary(dto.Name, dto.UserOrGroup, dto.Station);
        }
        protected override string GetTableName()
        {
            return TABLE_NAME;
        }

        /// <summary>
        /// Dictionary.Add would throw on a duplicate key, but the three column names are distinct.
        /// Null arguments are kept and later become IS NULL conditions.
        /// </summary>
        private static Dictionary<string, object> GetPrimaryKeyDictonary(string name, string userOrGroup, string station)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add(ColumnNames.Name, name);
            dict.Add(ColumnNames.UserOrGroup, userOrGroup);
            dict.Add(ColumnNames.Station, station);
            return dict;
        }

        /// <summary>
        /// Column names of the table
        /// </summary>
        public class ColumnNames
        {
            /// <summary>
            /// Each string serves as both a parameter name and a column name and is quoted before
            /// use, so it must equal the table's real column name.
            /// </summary>
            public const string Name = "Name";
            public const string IsStandard = "IsStandard";
            public const string IsDisabled = "IsDisabled";
            public const string ForceLoad = "ForceLoad";
            public const string Text = "Text";
            public const string Description = "Description";
            public const string Theme = "Theme";
            public const string Template = "Template";
            public const string Station = "Station";
            public const string UserOrGroup = "UserOrGroup";
            public const string DeviceType = "DeviceType";
            public const string Version = "Version";
            public const string CreateUser = "CreateUser";
            public const string ModifyUser = "ModifyUser";
            public const string CreateTimeStamp = "CreateTimeStamp";
            public const string ModifyTimeStamp = "ModifyTimeStamp";
        }
    }
}
