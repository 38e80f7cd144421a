using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using InfoCenter;
using MySqlConnector;
using Xunit;

namespace InfoCenter.Tests
{
    /// <summary>All tests share one UI thread's worth of WinForms state: none runs in parallel.</summary>
    [CollectionDefinition("UI", DisableParallelization = true)]
    public class UICollection
    {
    }

    /// <summary>
    /// The host's part for a test: a form with an InfoCenter control embedded through the static calls the native
    /// host makes, and native strings passed as the host passes them.
    /// </summary>
    public sealed unsafe class Dashboard : IDisposable
    {
        public readonly Form Form = new Form { Width = 900, Height = 700 };
        public readonly InfoCenterControlWrapper* W;
        public readonly infoCenterControl Control;
        private readonly List<IntPtr> m_Strings = new List<IntPtr>();

        public Dashboard()
        {
            Telerik.WinControls.ScriptedDialogs.Scripted = true;
            Form.Show();
            W = InfoCenterControl.query_control_wrapper(Form.Handle);
            InfoCenterControl.set_parent(W, Form.Handle);
            Control = (infoCenterControl)GCHandle.FromIntPtr(W->pControl->hControl).Target;
            Form.Controls.Add(Control);
            InfoCenterControl.show_control(W);
            InfoCenterControl.resize_control(W, 880, 660);
            InfoCenterControl.set_connection_string(W, S(Db.OleDbConnectionString));
            Application.DoEvents();
        }

        /// <summary>A native, zero-terminated UTF-8 copy of s, freed with the dashboard.</summary>
        public sbyte* S(string s)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(s + "\0");
            IntPtr p = Marshal.AllocHGlobal(bytes.Length);
            Marshal.Copy(bytes, 0, p, bytes.Length);
            m_Strings.Add(p);
            return (sbyte*)p;
        }

        /// <summary>The panel that add_data_control opened last.</summary>
        public InfoCenterControlBase Panel(string strType, string strActionID)
        {
            InfoCenterControl.add_data_control(W, S(strType), S(strActionID));
            Application.DoEvents();
            return Control.query_data_control(strActionID) ?? CurrentPanel;
        }

        public InfoCenterControlBase CurrentPanel =>
            (InfoCenterControlBase)typeof(infoCenterControl).GetField("m_CurrentPanel",
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Control);

        public void Dispose()
        {
            Form.Dispose();
            foreach (IntPtr p in m_Strings)
                Marshal.FreeHGlobal(p);
        }
    }

    /// <summary>The MariaDB that stands in for SQL Server (started by .ci/mariadb.sh).</summary>
    public static class Db
    {
        public const string OleDbConnectionString = "Provider=SQLOLEDB;Data Source=127.0.0.1,3306;Initial Catalog=dbo;User ID=app;Password=app_pw";
        public const string ConnectionString = "Server=127.0.0.1;Port=3306;Database=dbo;User ID=app;Password=app_pw;SslMode=None";

        /// <summary>Runs each statement; values as ? parameters.</summary>
        public static void Exec(string strSql, params object[] values)
        {
            using (var connection = new MySqlConnection(ConnectionString))
            using (var command = new MySqlCommand(strSql, connection))
            {
                foreach (object value in values)
                    command.Parameters.Add(new MySqlParameter { Value = value });
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        public static object Scalar(string strSql, params object[] values)
        {
            using (var connection = new MySqlConnection(ConnectionString))
            using (var command = new MySqlCommand(strSql, connection))
            {
                foreach (object value in values)
                    command.Parameters.Add(new MySqlParameter { Value = value });
                connection.Open();
                return command.ExecuteScalar();
            }
        }

        /// <summary>A small sales table for the panels' SQL, made anew under the given name.</summary>
        public static void Sales(string strTable)
        {
            Exec("DROP TABLE IF EXISTS [" + strTable + "]");
            Exec("CREATE TABLE [" + strTable + "] ([Region] VARCHAR(20), [Product] VARCHAR(20), [Month] INT, [Amount] DECIMAL(10,2))");
            Exec("INSERT INTO [" + strTable + "] VALUES ('North','A',1,10),('North','B',1,20),('South','A',1,30),('South','B',2,40),('West','A',2,50)");
        }
    }

    public static class TempFile
    {
        public static string Named(string strExtension) => Path.Combine(Path.GetTempPath(), "ictest-" + Guid.NewGuid().ToString("N") + strExtension);
    }
}
