/*
 * Tests of the generated data classes for IC_Actions and IC_SubActions, opened through the OleDb
 * connection type found in InfoCenter's assembly. The tests insert an action, find it by its key
 * and update it. They check that a failing insert throws that assembly's OleDbException and leaves
 * no row behind. They also check that the selection queries pick the row that fits the station,
 * user and groups. Each test deletes its own rows first, so reruns start from the same data.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Xunit;
using Actions = InfoCenter.DatabaseClasses.IC_ACTIONS;
using Panels = InfoCenter.DatabaseClasses.IC_SUBACTIONS;

namespace InfoCenter.Tests
{
    [Collection("UI")]
    public class DatabaseTests
    {
        /// <summary>The OleDb stand-in compiled into InfoCenter (its types shadow System.Data's).</summary>
        private static Type OleDb(string strType) => typeof(infoCenterControl).Assembly.GetType("System.Data.OleDb." + strType);

        /// <summary>
        /// Returns an open connection; the caller disposes it.
        /// </summary>
        private static DbConnection Open()
        {
            var connection = (DbConnection)Activator.CreateInstance(OleDb("OleDbConnection"), Db.OleDbConnectionString);
            connection.Open();
            return connection;
        }

        [Fact]
        public void AnActionIsInsertedFoundByItsKeyAndUpdated()
        {
            Db.Exec("DELETE FROM [IC_Actions] WHERE [Name] = 'DashDbAct'");
            using (var connection = Open())
            {
                Assert.True(new Actions.Database(connection, new Actions.Dto { Name = "DashDbAct", ButtonText = "Before", Prio = 3, Station = "DashST" }).Insert());
                // Only the row whose Station is DashST matches the key given here.
                var found = Actions.Database.PrimaryKeySelect(connection, "DashDbAct", false, null, "DashST");
                Assert.Equal(3, found.Prio);
                // A null key value matches only NULL.
                Assert.Null(Actions.Database.PrimaryKeySelect(connection, "DashDbAct", false, null, null));

                found.ButtonText = "After";
                // Update writes the changed ButtonText back to the row found by its key.
                Assert.True(new Actions.Database(connection, found).Update());
                Assert.Equal("After", Actions.Database.PrimaryKeySelect(connection, "DashDbAct", false, null, "DashST").ButtonText);
            }
        }

        [Fact]
        public void AFailedInsertThrowsOleDbExceptionAndKeepsNothing()
        {
            using (var connection = Open())
                // Name is NOT NULL.
                Assert.IsType(OleDb("OleDbException"), Assert.ThrowsAny<Exception>(() => new Panels.Database(connection, new Panels.Dto { ActionName = "DashDbFail" }).Insert()));
            // COUNT(*) may come back as another integer type, so it is converted before comparing.
            Assert.Equal(0L, Convert.ToInt64(Db.Scalar("SELECT COUNT(*) FROM [IC_SubActions] WHERE [ActionName] = 'DashDbFail'")));
        }

        [Fact]
        public void TheSelectionQueriesOfTheIniPickTheBestRowForStationUserAndGroups()
        {
            Db.Exec("DELETE FROM [IC_Actions] WHERE [Name] = 'DashDbBest'");
            Db.Exec("DELETE FROM [IC_SubActions] WHERE [ActionName] = 'DashDbBest'");
            // One action row each with no station, this station, another station, and a disabled
            // row for DashST2.
            Db.Exec("INSERT INTO [IC_Actions] ([Name],[ButtonText],[Station],[IsDisabled]) VALUES ('DashDbBest','any',NULL,0),('DashDbBest','this','DashST',0),('DashDbBest','other','DashOther',0),('DashDbBest','disabled','DashST2',1)");
            // Sub-actions with no user or group at priorities 2 and 1, one for DashGroup at 0, and
            // one for a group the user is not in.
            Db.Exec("INSERT INTO [IC_SubActions] ([Name],[ActionName],[Prio],[UserOrGroup]) VALUES ('DashP2','DashDbBest',2,NULL),('DashP1','DashDbBest',1,NULL),('DashPG','DashDbBest',0,'DashGroup'),('DashPX','DashDbBest',0,'DashOtherGroup')");
            using (var d = new Dashboard())
            using (var connection = Open())
            {
                var groups = new List<string> { "DashGroup" };
                // The row for the exact station wins over the row with no station.
                Assert.Equal("this", Actions.Database.GetInfocenterSelectResult(d.Control, connection, 30, "DashDbBest", "DashST", "u", groups, "'DashGroup'", "").ButtonText);
                // DashST2's only row is disabled, so the row with no station is chosen.
                Assert.Equal("any", Actions.Database.GetInfocenterSelectResult(d.Control, connection, 30, "DashDbBest", "DashST2", "u", groups, "'DashGroup'", "").ButtonText);
                var panels = Panels.Database.GetInfocenterSelectResults(d.Control, connection, 30, "DashDbBest", "DashST", "u", groups, "'DashGroup'", "");
                // DashPX belongs to a group the user lacks and is left out. The others come in
                // priority order 0, 1, 2.
                Assert.Equal(new[] { "DashPG", "DashP1", "DashP2" }, panels.Select(p => p.Name));
            }
        }
    }
}
