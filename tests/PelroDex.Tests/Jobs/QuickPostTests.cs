/*
 * Posts labor, parts, other charges, test items and meter readings through the quick-post screens,
 * opened from the menu, the Dashboard, a task or a work order. The helpers hold the shared steps:
 * AddFromMenu signs in and opens a blank record, Pick drives a lookup, SaveRefused expects an
 * incomplete save to be rejected, and Pushed waits for the queue before finding the one matching
 * server row. AddFromMenu hands back a live Session, so each caller must dispose it, as the using
 * blocks do. Because Pushed uses Single, every match must pick out exactly one row, which is why
 * the predicates filter on the values each test typed.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace PelroDex.Tests.Jobs
{
    /// <summary>
    /// Quick posting (J7-J9a, J21, J22): each job from the menu or the Dashboard, a harmless
    /// mistake its screen refuses, then the record as the server holds it after the queue pushed it.
    /// </summary>
    public class QuickPostTests
    {
        /// <summary>
        /// Signs in, opens the menu item whose row reads title and adds a record with its +.
        /// </summary>
        static Session AddFromMenu(string title)
        {
            // The Session is created here, and ownership passes to the caller together with the
            // server it started.
            var s = new Session();
            s.SignIn();
            s.OpenMenu(title);
            s.Do("tap add_white.png");
            return s;
        }

        /// <summary>
        /// Opens a lookup, searches the server when asked to, and picks a row.
        /// </summary>
        static void Pick(Session s, string field, int row, string search = null)
        {
            // A lookup ignores a tap within 100 ms of the last one it handled.
            Thread.Sleep(150);
            s.Do("tap " + field);
            if (search != null)
            {
                s.Do("type SearchEntry " + search);
                // The empty command lets the phone run once so the server's results are listed
                // before a row is chosen.
                s.Do("");
            }
            // With no search, the row is taken from the lookup's unfiltered list.
            s.Do("row " + row);
        }

        /// <summary>
        /// Item type Equipment, then the air handler AHU-07 found on the server.
        /// </summary>
        static void PickAirHandler(Session s)
        {
            // The item type is chosen before the equipment lookup is opened.
            Pick(s, "ddlItemType", 2);
            Pick(s, "equipmentLookup", 2, "AHU");
        }

        /// <summary>
        /// Saves the empty record: the screen says what is missing and stays open.
        /// </summary>
        static void SaveRefused(Session s)
        {
            Assert.Contains("ALERT: Error Saving", s.Do("tap Save"));
            s.Do("answer OK");
        }

        /// <summary>
        /// Returns the single row in table that match accepts; Single throws on zero or several
        /// matches.
        /// </summary>
        static JObject Pushed(Session s, string table, System.Func<JObject, bool> match)
        {
            // Synced waits up to 30 seconds, so a queue that has not drained by then fails here
            // rather than in the row lookup.
            Assert.True(s.Synced());
            return s.ServerRows(table).Cast<JObject>().Single(match);
        }

        [Fact]
        public void LaborFromTheDashboardClosesTheTask()
        {
            using (var s = new Session())
            {
                s.SignIn();
                // Row 2 of the Dashboard leads to the labor list searched below.
                s.Do("row 2");
                // The server search wants a date range first; up to now it brings the seed's labor.
                Assert.Contains("ALERT: No Criteria", s.Do("tap Search on Server"));
                s.Do("answer OK");
                s.Do("tap lv");
                // Opening the To date and backing out leaves a date in the field, which is enough
                // criteria for the second server search.
                s.Do("tap txtToDateSearch");
                s.Do("back");
                s.Do("tap Search on Server");
                // WaitFor keeps the phone running until the server's reply has filled the list.
                Assert.True(s.WaitFor(() => s.Do("show").Contains("WO-000090")));
                s.Do("tap add_white.png");
                SaveRefused(s);
                // Choosing the work order fills the task and time type checked next.
                Pick(s, "txtWONumber", 2);
                var screen = s.Do("show");
                Assert.Contains("txtTask: HVAC-FLT", screen);
                Assert.Contains("txtTimeType: Regular", screen);
                s.Do("type txtHours 2.5");
                s.Do("tap chkCloseTask");
                s.Do("tap Save");

                // Matching on 2.5 hours picks out the posting made here among the seed's labor
                // rows.
                var labor = Pushed(s, "f_workorderLabor", r => (double?)r["fwor_hours"] == 2.5);
                Assert.Equal(10081, (long)labor["fwor_woTask_fk"]);
                // The close flag arrives on the server as the string "1".
                Assert.Equal("1", (string)labor["fwor_closeTask"]);
                var task = s.ServerRows("f_workOrderTask").Single(t => (long)t["woTask_pk"] == 10081);
                // Pushing the close flag leaves task 10081 with a completion date on the server.
                Assert.NotNull((string)task["woTask_completionDate"]);
            }
        }

        [Fact]
        public void LaborFromTheTaskButtonAndItsTimer()
        {
            using (var s = new Session())
            {
                s.SignIn();
                s.Do("row 1");
                // The list fills in the background, so the test waits for the number to appear
                // before reading row positions from it.
                Assert.True(s.WaitFor(() => s.Do("show").Contains("WO-000101")));
                // The regex takes the leading number of the list line that holds WO-000101; for a
                // line "2. … WO-000101" it opens row 2.
                s.Do("row " + Regex.Match(s.Do("show"), @"(\d+)\. [^\n]*WO-000101").Groups[1].Value);
                s.Do("tap _Tasks");
                s.Do("row 1");
                // The 150 ms pauses keep these button taps as far apart as Pick keeps lookup taps.
                Thread.Sleep(150);
                s.Do("tap btnChargeLabor");
                s.Do("type txtHours 1.5");
                s.Do("tap Save");
                Thread.Sleep(150);
                s.Do("tap btnTimer");
                Thread.Sleep(150);
                // Starting the timer and stopping it at once gives 0 hours, so a value is typed
                // over that result before Save.
                s.Do("tap btnTimer");
                Assert.Contains("txtHours: 0", s.Do("show"));
                s.Do("type txtHours 0.25");
                s.Do("tap Save");

                // Both postings must reach the same task; each predicate names both the hours and
                // the task so that Single finds one row.
                Pushed(s, "f_workorderLabor", r => (double?)r["fwor_hours"] == 1.5 && (long?)r["fwor_woTask_fk"] == 10081);
                Pushed(s, "f_workorderLabor", r => (double?)r["fwor_hours"] == 0.25 && (long?)r["fwor_woTask_fk"] == 10081);
            }
        }

        [Fact]
        public void LaborFromTheWorkOrderSaveAndAddKeepsTheTaskForTheNextWorker()
        {
            using (var s = new Session())
            {
                s.SignIn();
                WorkOrderTests.OpenWorkOrder(s, "WO-000101");
                s.Do("tap _Labor");
                s.Do("type txtHours 1.5");
                // The screen's own Save and Add, beside the framework's one.
                s.Do("tap btnSaveAndAdd");
                var next = s.Do("show");
                Assert.Contains("txtTask: HVAC-FLT", next);
                // The follow-up entry keeps the task but clears the technician, ready for another
                // worker.
                Assert.Contains("txtTechnician:  (read only)", next);

                var labor = Pushed(s, "f_workorderLabor", r => (double?)r["fwor_hours"] == 1.5);
                Assert.Equal(10081, (long)labor["fwor_woTask_fk"]);
                // The pushed first entry still carries technician 10065 even though the follow-up
                // screen shows none.
                Assert.Equal(10065, (long)labor["fwor_wk_fk"]);
            }
        }

        [Fact]
        public void SerialisedPartPostsOneWithItsSerialNumber()
        {
            using (var s = AddFromMenu("Materials"))
            {
                // The first refusal comes with nothing chosen yet.
                SaveRefused(s);
                Pick(s, "txtWONumber", 2);
                Pick(s, "txtPartCode", 2, "PMP");
                Assert.Contains("txtQuantity: 1 (read only)", s.Do("show"));
                // The second refusal comes with work order and part set, because the serial is
                // still missing.
                SaveRefused(s);
                s.Do("type txtSerial PMP-SN-0001");
                s.Do("tap Save");

                var part = Pushed(s, "f_WorkOrderPart", r => (string)r["ser_serialNumber"] == "PMP-SN-0001");
                Assert.Equal(1, (double)part["f_quantity"]);
                Assert.Equal("PMP-100", (string)part["inv_record_code"]);
                Assert.Equal(10001, (long)part["f_cst_fk"]);
            }
        }

        [Fact]
        public void OtherChargeWithVendorChargeTypeAndComment()
        {
            using (var s = AddFromMenu("Other Charges"))
            {
                SaveRefused(s);
                Pick(s, "txtWONumber", 2);
                // The search "Acme" finds the supplier that the server row later names as "Acme
                // Supply".
                Pick(s, "txtSupplier", 2, "Acme");
                Pick(s, "txtChargeType", 2);
                s.Do("type txtQuantity 3");
                s.Do("type txtUnitCost 12.5");
                // Row 2 of the comment actions supplies text that begins with "Replaced".
                Pick(s, "txtCommentAction", 2);
                s.Do("tap Save");

                var charge = Pushed(s, "f_WorkOrderCharge", r => (string)r["ex_company"] == "Acme Supply");
                Assert.Equal(10037, (long)charge["ex_cht_fk"]);
                // The product is checked rather than the two fields: 3 × 12.5 = 37.5.
                Assert.Equal(37.5, (double)charge["ex_quantity"] * (double)charge["ex_unitCost"]);
                Assert.StartsWith("Replaced", (string)charge["ex_comment"]);
            }
        }

        [Fact]
        public void TestItemNeedsAnItem()
        {
            using (var s = AddFromMenu("Test Items"))
            {
                Pick(s, "txtWONumber", 2);
                // A work order alone is refused; an item must be chosen as well.
                SaveRefused(s);
                PickAirHandler(s);
                s.Do("tap Save");

                // Item 10070 is the one chosen through PickAirHandler, linked to work order 10080.
                var link = Pushed(s, "f_WorkOrderItemLink", r => (long?)r["wolnk_item_fk"] == 10070);
                Assert.Equal(10080, (long)link["wolnk_wo_fk"]);
            }
        }

        [Fact]
        public void MeterReadingOnEquipment()
        {
            using (var s = AddFromMenu("Meter Readings"))
            {
                SaveRefused(s);
                PickAirHandler(s);
                Pick(s, "txtMeter", 2);
                // Choosing the meter shows its last reading before a new one is typed.
                Assert.Contains("txtCurrentReading: 1520", s.Do("show"));
                s.Do("type txtReading 1600");
                s.Do("tap Save");

                var reading = Pushed(s, "f_meterReading", r => (double?)r["meterReading_value"] == 1600);
                Assert.Equal(10078, (long)reading["meter_pk"]);
            }
        }

        [Fact]
        public void UtilityMeterReadingOnARoute()
        {
            using (var s = AddFromMenu("Utility Meters"))
            {
                SaveRefused(s);
                Pick(s, "txtUtility", 2);
                Pick(s, "txtRoute", 2, "Science");
                Thread.Sleep(150);
                // The tap is done by hand rather than through Pick, so the listed meters can be
                // checked before a row is taken.
                s.Do("tap txtMeter");
                s.Do("type SearchEntry EM");
                // Of the two electric meters only the one on the route is offered.
                Assert.DoesNotContain("EM-200", s.Do("") + s.Do("show"));
                // Row 2 is then the meter on the route, 10079 in the pushed reading.
                s.Do("row 2");
                s.Do("type txtReading 48300");
                s.Do("tap Save");

                var reading = Pushed(s, "f_meterReading", r => (double?)r["meterReading_value"] == 48300);
                Assert.Equal(10079, (long)reading["meterReading_umeter_fk"]);
                Assert.Equal(10065, (long)reading["meterReading_wk_fk"]);
            }
        }
    }
}
