/*
 * End-to-end sync tests: each signs in through a Session, saves labor records directly through the
 * business-object layer, then drives screens and the background queue to see whether records are
 * held, pushed, failed or cleared. Each test disposes its Session, which stops its server. Checks
 * read the phone database through Local and the server's data file through ServerRows, matching
 * labor rows by hours because keys change on push.
 */
using System.Linq;
using EvriDor;
using EvriDor.DataModel;
using PelroDex.DataModel;
using Server;
using Xunit;

namespace PelroDex.Tests.Jobs
{
    public class SyncTests
    {
        /// <summary>
        /// Saves a labor record locally for the given work order and task; the tests then expect
        /// the background queue to push it.
        /// </summary>
        static MIVATIXWorkOrderLabor SaveLabor(long woId, long taskId, double hours)
        {
            var labor = MIVATIXBusinessObject.CreateBusinessObject<MIVATIXWorkOrderLabor>();
            labor.FworWoId = woId;
            labor.FworWotaskId = taskId;
            labor.FworHours = hours;
            labor.SaveBusinessObject();
            return labor;
        }

        /// <summary>
        /// Returns null once the record is deleted or rekeyed away from this id.
        /// </summary>
        static MIVATIXWorkOrderLabor Local(long id)
        {
            return MIVATIXUtility.SharedDbConnection.QueryForRecords<MIVATIXWorkOrderLabor>().FirstOrDefault(l => l.Id == id);
        }


        [Fact]
        public void PausedRecordIsListedThenPushedAndRekeyed()
        {
            using (var s = new Session())
            {
                s.SignIn();
                // This first opening pauses syncing so the record stays unpushed; the second
                // opening further down resumes it.
                s.OpenMenu("Pause / Resume Sync");
                var labor = SaveLabor(10080, 10081, 2.5);
                var localKey = labor.Id;
                // An unpushed record carries a local key of zero or below.
                Assert.True(localKey <= 0);

                // Row 3 of the home screen opens the Data Manager, which must list the paused
                // record.
                s.Do("row 3");
                var manager = s.Do("show");
                Assert.Contains("Labor", manager);
                s.Do("back");
                var home = s.Do("show");
                Assert.Contains("Unpushed Records | 1", home);
                Assert.DoesNotContain(s.ServerRows("f_workorderLabor"), r => (double?)r["fwor_hours"] == 2.5);

                s.OpenMenu("Pause / Resume Sync");
                Assert.True(s.Synced());
                Assert.True(s.WaitFor(() => s.Do("show").Contains("Unpushed Records | 0")));
                // The server now holds exactly one matching row, and its fwor_pk has replaced the
                // old local key.
                var row = s.ServerRows("f_workorderLabor").Single(r => (double?)r["fwor_hours"] == 2.5);
                var pushed = Local((long)row["fwor_pk"]);
                Assert.NotNull(pushed);
                Assert.Equal(MIVATIXBusinessObject.SyncStatusUnmodified, pushed.SyncStatus);
                Assert.Null(Local(localKey));
            }
        }

        [Fact]
        public void DataErrorMarksTheRecordAndShowsOnItsScreen()
        {
            using (var s = new Session())
            {
                s.SignIn();
                var labor = SaveLabor(10099, 10100, 1.5);

                // The test expects the server to reject work order 10099 with a data error
                // mentioning closed, leaving nothing on the server.
                Assert.True(s.WaitFor(() => Local(labor.Id)?.SyncErrorCode == MIVATIXBusinessObject.SyncErrorCodeServer));
                Assert.Contains("closed", Local(labor.Id).SyncErrorMessage);
                Assert.DoesNotContain(s.ServerRows("f_workorderLabor"), r => (double?)r["fwor_hours"] == 1.5);
                s.Do("row 3");
                // Row 1 opens the failed record, whose screen shows the error edit status in
                // brackets.
                s.Do("row 1");
                Assert.Contains("[" + MIVATIXBusinessObject.EditStatusError + "]", s.Do("show"));

                // The Data Manager's Clear deletes the failed record.
                s.Do("back");
                s.Do("tap Clear");
                // Clear asks for confirmation and then reports the result, so both dialogs are
                // answered.
                s.Do("answer " + MIVATIXUtility.YES_BUTTON_TITLE);
                s.Do("answer " + MIVATIXUtility.OK_BUTTON_TITLE);
                Assert.Contains("No records currently need to be pushed", s.Do("show"));
                Assert.Null(Local(labor.Id));
            }
        }

        [Fact]
        public void ConnectionErrorLeavesTheRecordPendingUntilTheServerIsBack()
        {
            using (var s = new Session())
            {
                s.SignIn();
                s.Server.Stop();
                var labor = SaveLabor(10080, 10081, 3.5);

                // Runs the phone for 8 seconds with a condition that never holds, giving the queue
                // time to fail; the record must stay Added with no error code.
                s.WaitFor(() => false, 8);
                Assert.Equal(MIVATIXBusinessObject.SyncStatusAdded, Local(labor.Id).SyncStatus);
                Assert.Null(Local(labor.Id).SyncErrorCode);

                // A new server on the same port and data file plays the returning server; finally
                // stops it because Dispose stops only the first one.
                var again = StandInServer.Start(s.Server.Port, s.Server.DataFile);
                try
                {
                    Assert.True(s.Synced());
                    Assert.Contains(s.ServerRows("f_workorderLabor"), r => (double?)r["fwor_hours"] == 3.5);
                }
                finally
                {
                    again.Stop();
                }
            }
        }

        [Fact]
        public void ReloadStaticDataFromTheMenuLoadsAgain()
        {
            using (var s = new Session())
            {
                s.SignIn();
                // Emptying shifts makes the reload observable: the wait ends once they are back.
                MIVATIXUtility.SharedDbConnection.DeleteAll<MIVATIXShifts>();
                s.OpenMenu("Reload Static Data");

                Assert.True(s.WaitFor(() => MIVATIXUtility.SharedDbConnection.QueryForRecords<MIVATIXShifts>().Count > 0));
            }
        }

        [Fact]
        public void AReloadWithTheServerDownKeepsAnUnpushedListingLayout()
        {
            using (var s = new Session())
            {
                // Reordering a listing column leaves a config record needing a push, which the
                // failed reload must keep.
                AboutAndListingTests.MoveTheSecondWorkOrderColumnUp(s);
                s.Do("back");
                s.Server.Stop();
                s.OpenMenu("Reload Static Data");

                s.WaitFor(() => false, 5);
                Assert.Contains(MIVATIXUtility.SharedDbConnection.QueryForRecords<MIVATIXMobileUserConfig>(), c => c.NeedsPushing);
            }
        }

        [Fact]
        public void LogOutClearsTheSignInAndShowsTheLoginScreen()
        {
            using (var s = new Session())
            {
                s.SignIn();
                s.OpenMenu("Log Out");

                Assert.Contains("MIVATIXLoginScreen", s.Do("show"));
                Assert.Empty(MIVATIXUtility.SharedDbConnection.QueryForRecords<MIVATIXWorkOrder>());
                // After a restart on the same phone folder the login screen still shows, so the
                // sign-in was not kept.
                s.Restart();
                Assert.Contains("MIVATIXLoginScreen", s.Do("show"));
            }
        }
    }
}
