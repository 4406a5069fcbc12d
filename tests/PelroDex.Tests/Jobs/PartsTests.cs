/*
 * Posts part disbursements and PO receipts through the phone app, then checks the screen text and
 * the rows in the server's data file. Choose is the lookup helper the disbursement tests share: it
 * taps a field, types a search and picks row 2, so each caller relies on the search putting its
 * match in that row. Every test owns a fresh Session inside a using block, which stops the server
 * even when an assertion throws. Server rows are read only after Synced returns true, that is,
 * once no local record is left unsynchronized.
 */
using System;
using System.Linq;
using EvriDor;
using Newtonsoft.Json.Linq;
using PelroDex.DataModel;
using Xunit;

namespace PelroDex.Tests.Jobs
{
    public class PartsTests
    {
        /// <summary>
        /// The order of steps matters: the tap opens the lookup, SearchEntry then filters it, and
        /// row 2 is taken from that filtered list.
        /// </summary>
        static void Choose(Session s, string lookup, string search)
        {
            s.Do("tap " + lookup);
            s.Do("type SearchEntry " + search);
            s.Do("row 2");
        }

        [Fact]
        public void PartDisbursementTakesTheTaskNeedsASerialAndKeepsTheWorkOrder()
        {
            using (var s = new Session())
            {
                s.SignIn();
                s.OpenMenu("Part Disbursement");
                s.Do("tap add_white.png");
                // Choosing the work order fills the task and account that the asserts below read
                // back.
                Choose(s, "txtWONumber", "WO-000101");
                // Part PMP is serialised, so its quantity is fixed at 1 and shown read only.
                Choose(s, "txtPartCode", "PMP");
                var screen = s.Do("show");
                Assert.Contains("txtTask: HVAC-FLT", screen);
                Assert.Contains("txtQuantity: 1 (read only)", screen);
                Assert.Contains("txtAccount: MAINT-100", screen);
                // A serialised part is not saved without its serial number.
                Assert.Contains("Missing required data", s.Do("tap Save"));
                s.Do("answer OK");
                // The serial is typed only after OK closes the alert.
                s.Do("type txtSerial PMP-SN-0001");
                // Save and Add stores the pump entry and opens a new one that keeps the work
                // order, so the filter entry needs only a part code and quantity.
                s.Do("tap Save and Add");
                Choose(s, "txtPartCode", "FLT");
                s.Do("type txtQuantity 3");
                s.Do("tap Save");
                Assert.True(s.Synced());
                // Rows are read in server-file order, so the pump entry is expected first and the
                // filter entry second.
                var rows = s.ServerRows("f_partDisbursement").OfType<JObject>().ToList();
                // The filter entry has no serial, so its oh_serial_number casts to null.
                Assert.Equal(new[] { "PMP-SN-0001", null }, rows.Select(r => (string)r["oh_serial_number"]));
                Assert.Equal(new long[] { 1, 3 }, rows.Select(r => (long)r["oh_qty"]));
                // Both entries carry task 10081, which shows that Save and Add passed the work
                // order's task on to the second entry.
                Assert.All(rows, r => Assert.Equal(10081, (int)r["oh_woTask_fk"]));
                Assert.All(rows, r => Assert.Equal(5, (int)r["oh_move_type"]));

                // On the next load only the synced entry older than a day is cleared.
                var old = MIVATIXUtility.SharedDbConnection.QueryForRecords<MIVATIXPartDisbursement>().First(p => p.OhQty == 3);
                // Back-dating by two days puts only the quantity-3 filter entry past the one-day
                // limit; the pump entry keeps its fresh load date.
                old.DeviceLoadDate = DateTime.Now.AddDays(-2);
                MIVATIXUtility.SharedDbConnection.Update(old);
                // Leaving the screen and opening it again runs the load that clears old synced
                // entries.
                s.Do("back");
                s.OpenMenu("Part Disbursement");
                Assert.Contains("PMP-100", s.Do("show"));
                Assert.DoesNotContain("FLT-2020", s.Do("show"));
            }
        }

        [Fact]
        public void PartDisbursementOnATypedWorkOrderSaveAndAddKeepsTheFirstEntry()
        {
            using (var s = new Session())
            {
                s.SignIn();
                s.OpenMenu("Part Disbursement");
                s.Do("tap add_white.png");
                // A work order number typed, not chosen, leaves the entry without a work order id.
                s.Do("type txtWONumber WO-000101");
                s.Do("type txtTask HVAC-FLT");
                Choose(s, "txtPartCode", "FLT");
                s.Do("type txtQuantity 3");
                s.Do("tap Save and Add");
                Choose(s, "txtPartCode", "FLT");
                s.Do("type txtQuantity 2");
                s.Do("tap Save");
                // This reads the local database, not the server, because the test never waits for
                // Synced.
                var saved = MIVATIXUtility.SharedDbConnection.QueryForRecords<MIVATIXPartDisbursement>();
                // Sorting makes the check independent of the order in which records come back: 2
                // from the second entry, 3 from the first.
                Assert.Equal(new long?[] { 2, 3 }, saved.Select(p => p.OhQty).OrderBy(q => q));
                // Without an id, the typed number survives only as OhWoNo text on both entries.
                Assert.All(saved, p => Assert.Equal("WO-000101", p.OhWoNo));
            }
        }

        [Fact]
        public void POReceivingChecksQuantitiesTakesASerialPerUnitAndPushesTheBatch()
        {
            using (var s = new Session())
            {
                s.SignIn();
                s.OpenMenu("PO Receiving");
                s.Do("type Search PO-7002");
                // The PO is found by a server search, not in local data; row 1 then opens it.
                s.Do("tap Search on Server");
                s.Do("row 1");
                // A line that is not a product takes 1 at most; a product above its balance asks first.
                s.Do("row 3");
                // The limit alert appears as soon as 2 is typed, before any Save.
                Assert.Contains("You can only receive 1", s.Do("type qtyField 2"));
                s.Do("answer OK");
                s.Do("type qtyField 1");
                s.Do("tap Save");
                s.Do("row 1");
                Assert.Contains("exceeds the ordered qty", s.Do("type qtyField 6"));
                s.Do("answer Continue");
                s.Do("tap Save");
                s.Do("row 2");
                // Entries 7 and 8 take one serial for each of the two units received on the
                // serialised line.
                s.Do("type Entry 7 SN-A1");
                s.Do("type Entry 8 SN-A2");
                // This tap supplies the warranty date that the last assert expects on the first
                // serial.
                s.Do("tap calendar_add_filled");
                s.Do("tap Save");
                var batch = s.Do("show");
                // Passing the screen as the message prints the whole batch when the expected row
                // text is missing.
                Assert.True(batch.Contains("PMP-100 | _Description | Circulation pump | _Ordered | 2 | _Order Unit | _Quantity | 2"), batch);
                s.Do("tap Done");
                Assert.True(s.Synced());
                // Batch 208001 holds this receipt's lines; their quantities 6, 2 and 1 are the
                // amounts typed on rows 1, 2 and 3.
                var lines = s.ServerRows("f_ReceivingCountBatchDetail").OfType<JObject>().Where(r => (int)r["revd_revb_fk"] == 208001);
                Assert.Equal(new decimal[] { 6, 2, 1 }, lines.Select(r => (decimal)r["revd_quantity"]));
                // Detail 208003 is the serialised line, so its serial rows are exactly the two
                // typed.
                var serials = s.ServerRows("f_ReceivingCountSerialPart").OfType<JObject>().Where(r => (int)r["revds_revd_fk"] == 208003).ToList();
                Assert.Equal(new[] { "SN-A1", "SN-A2" }, serials.Select(r => (string)r["revds_serialNumber"]));
                Assert.Equal(JTokenType.Date, serials[0]["revds_warrantyDate"].Type);
            }
        }
    }
}
