/*
 * Drives the app through Session commands (sign in, open menus, tap, type, answer alerts, back,
 * restart) and checks the rendered text: the About page with its preference and langstring lists,
 * the Work Orders listing's column order across a restart, row delete with its confirmation,
 * copying a field, discarding edits on back, and zooming from a field to its related record.
 */
using System;
using System.Linq;
using EvriDor;
using EvriDor.DataModel;
using PelroDex.Screens.About;
using Xunit;

namespace PelroDex.Tests.Jobs
{
    public class AboutAndListingTests
    {

        [Fact]
        public void AboutShowsTheSessionAndATestServerSeesThePreferences()
        {
            // The About page's in-house rule counts a login server whose address holds "5000".
            using (var s = TestServerSession())
            {
                s.SignIn();
                s.OpenMenu("About");
                var about = s.Do("show");
                Assert.Contains("Login ID:  ptech  -  Pat Smith", about);
                Assert.Contains("Client:  Demo", about);
                Assert.Contains("Application Version:  6.0.0", about);
                Assert.Contains("Build:  " + typeof(PelroDex.App).Assembly.GetName().Version, about);

                s.Do("tap Show Active Preferences");
                var prefs = s.Do("show");
                Assert.Contains("Allow Mod to Closed WOs | False", prefs);
                Assert.Contains("Materials Management | True", prefs);

                // The debug page's button stays hidden; its handler still opens it.
                s.Do("back");
                ((AboutPage)s.Phone.CurrentPage).DebugPage_Clicked(null, EventArgs.Empty);
                s.Do("");
                s.Do("tap Langstring List");
                Assert.Contains("txtPriority", s.Do("show"));
            }
        }

        static Session TestServerSession()
        {
            // Each candidate port contains "5000", so whichever one binds meets the About page's
            // rule; a port already in use makes Session throw HttpListenerException and the next
            // one is tried, and once all four fail the test stops with an error.
            foreach (var port in new[] { 15000, 25000, 35000, 45000 })
            {
                try
                {
                    return new Session(port: port);
                }
                catch (System.Net.HttpListenerException)
                {
                }
            }
            throw new InvalidOperationException("no free test server port");
        }

        /// <summary>
        /// Signs in and moves the second column of the Work Orders list to the top.
        /// </summary>
        internal static void MoveTheSecondWorkOrderColumnUp(Session s)
        {
            s.SignIn();
            s.OpenMenu("Work Orders");
            s.Do("tap Configure");
            // "row 2 Up" moves the second listing column one place up, which makes it the first.
            s.Do("row 2 Up");
            s.Do("tap Done");
        }

        [Fact]
        public void ListingConfigurationIsKeptAcrossARestart()
        {
            using (var s = new Session())
            {
                MoveTheSecondWorkOrderColumnUp(s);

                // After Restart the listing is reopened without configuring again; "Request Date"
                // as column 1 proves the moved order was kept, and Reset with OK brings "WO #"
                // back to the top.
                s.Restart();
                s.OpenMenu("Work Orders");
                s.Do("tap Configure");
                var config = s.Do("show");
                Assert.True(config.IndexOf("1. Request Date", StringComparison.Ordinal) >= 0, config);

                s.Do("tap Reset");
                s.Do("answer OK");
                Assert.Contains("1. WO #", s.Do("show"));
            }
        }
    

        [Fact]
        public void RowDeleteAsksFirstAndAFieldCopiesToTheClipboard()
        {
            using (var s = new Session())
            {
                s.SignIn();
                s.Do("tap Work Orders");
                // Delete on row 3 alerts first; Cancel must keep all three records and only OK
                // removes one, leaving two.
                Assert.Contains("ALERT: Delete Record", s.Do("row 3 Delete"));
                s.Do("answer Cancel");
                Assert.Contains("3 Records", s.Do("show"));
                s.Do("row 3 Delete");
                s.Do("answer OK");
                Assert.Contains("2 Records", s.Do("show"));

                // The first record's requestor phone, 555-0100 in the seed data, is put by the
                // copy_white button on the test phone's clipboard.
                s.Do("row 1");
                s.Do("tap txtRequestorPhone");
                s.Do("tap copy_white");
                Assert.Equal("555-0100", s.Phone.Platform.Clipboard);
            }
        }

        [Fact]
        public void BackAsksBeforeDroppingChanges()
        {
            using (var s = new Session())
            {
                s.SignIn();
                WorkOrderTests.OpenWorkOrder(s, "WO-000102");
                s.Do("type txtRequestor Sam Lee");
                // The edited requestor stays after Cancel; OK discards it, so the list still shows
                // one record and reopening it shows the unchanged Jane Doe.
                Assert.Contains("ALERT: Confirm - Are you sure you want to cancel your changes?", s.Do("back"));
                s.Do("answer Cancel");
                Assert.Contains("txtRequestor: Sam Lee", s.Do("show"));
                s.Do("back");
                s.Do("answer OK");
                Assert.Contains("1 Records", s.Do("show"));
                Assert.Contains("txtRequestor: Jane Doe", s.Do("row 1") + s.Do("show"));
            }
        }

        [Fact]
        public void FieldZoomOpensTheRelatedRecordReadOnly()
        {
            using (var s = new Session())
            {
                s.SignIn();
                s.OpenMenu("Custodial Inspections");
                s.Do("tap Refresh");
                s.Do("row 1");
                s.Do("tap Areas");
                s.Do("row 1");
                s.Do("tap Points");
                s.Do("row 1");
                s.Do("tap txtLocationID");
                // Zoom on the point's location field opens the area it refers to; the field shows
                // read only and the page offers Done but no Save.
                var area = s.Do("tap Zoom") + s.Do("show");
                Assert.Contains("txtArea: 215 (read only)", area);
                Assert.Contains("[Done]", area);
                Assert.DoesNotContain("[Save]", area);
            }
        }
    }
}
