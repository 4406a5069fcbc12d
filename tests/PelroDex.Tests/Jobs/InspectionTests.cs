/*
 * Runs general, room and custodial inspections through the app's screens, then reads the test
 * server's stored rows to check what was synced. Row fetches one stored row by key and id, while
 * PhotoSignAndComplete and InspectCustodialArea hold the step sequences several tests share.
 * Per-test changeSeed edits set up a not-applicable check, a bypass flag with another inspector, a
 * seven-digit id and a second area; one test stops the server, edits its data file and starts it
 * again so another technician appears to hold the checkout.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using EvriDor;
using Newtonsoft.Json.Linq;
using PelroDex.DataModel;
using Server;
using Xunit;

namespace PelroDex.Tests.Jobs
{
    /// <summary>
    /// General, room and custodial inspections from the menu, against the server stand-in.
    /// </summary>
    public class InspectionTests
    {
        /// <summary>
        /// Opens the menu item with this title (its row moves as the menu grows).
        /// </summary>

        static JObject Row(Session s, string table, string key, long id)
        {
            // Single throws unless exactly one row of the table has the id under that key, so a
            // missing or duplicated row fails the test here; rows without the key read as null and
            // never match.
            return s.ServerRows(table).OfType<JObject>().Single(r => r.Value<long?>(key) == id);
        }

        /// <summary>
        /// On a point's detail: adds a photo and saves; then signs the area and completes it.
        /// </summary>
        static void PhotoSignAndComplete(Session s, string photoButton, string typeNotes)
        {
            // typeNotes is a whole type command, field name then text, so each caller picks its
            // own notes field (txtInspComments or txtInspNotes).
            s.Do("tap Linked Photos");
            s.Do("tap " + photoButton);
            s.Do("photo");
            s.Do("tap Save");
            s.Do("tap _Take Signature");
            s.Do("sign");
            s.Do("tap Done");
            s.Do("tap Area");
            s.Do("type " + typeNotes);
            s.Do("tap _Complete Inspection");
            Assert.Contains("Final", s.Phone.Render());
            Assert.True(s.Synced());
        }

        static string OpenGeneralInspection(Session s)
        {
            s.SignIn();
            // The returned text joins the row-1 response with the rendered detail page so callers
            // can check both.
            Assert.Contains("Monthly safety inspection", s.OpenMenu("General Inspections"));
            return s.Do("row 1") + s.Phone.Render();
        }

        [Fact]
        public void GeneralInspectionIsCheckedOutFilledAndCheckedIn()
        {
            using (var s = new Session())
            {
                var identity = OpenGeneralInspection(s);
                Assert.Contains("txtInspWONumber: WO-000105", identity);
                Assert.Contains("[Check Out]", identity);

                s.Do("tap Check Out");
                // Check Out is verified on the server row: the flag is stored as the text "1", the
                // form Values.Inbound gives every bool, and the holder is user 7, the signed-in
                // Pat Smith.
                var inspection = Row(s, "f_GenInspectionResult", "GIN_PK", 10103);
                Assert.Equal("1", inspection.Value<string>("GIN_CheckedOut"));
                Assert.Equal(7, inspection.Value<long>("GIN_CheckedOutBy_fk"));
                Assert.Contains("txtCheckedOutTo: Pat Smith", s.Phone.Render());

                s.Do("tap _Checks");
                s.Do("type 2.Value 120");
                s.Do("type 2.Comment Filters dirty");
                s.Do("type Search ahu");
                var checks = s.Phone.Render();
                Assert.Contains("1 Found", checks);
                Assert.Contains("[Check In]", checks);

                s.Do("tap Check In");
                Assert.Contains("[Check Out]", s.Phone.Render());
                Assert.Equal("0", Row(s, "f_GenInspectionResult", "GIN_PK", 10103).Value<string>("GIN_CheckedOut"));
                // Check In must clear the flag back to "0" and send the answers typed into the
                // second check, 10107, so its value and comment appear on the server.
                var check = Row(s, "f_genInspectionCheckResults", "GCR_PK", 10107);
                Assert.Equal("120", check.Value<string>("GCR_VALUE"));
                Assert.Equal("Filters dirty", check.Value<string>("GCR_COMMENTS"));
            }
        }

        [Fact]
        public void CheckOutRefusedByTheServerIsRolledBack()
        {
            using (var s = new Session())
            {
                OpenGeneralInspection(s);

                // Meanwhile another technician checks the inspection out.
                s.Server.Stop();
                var data = JObject.Parse(File.ReadAllText(s.Server.DataFile));
                var row = data["tables"]["f_GenInspectionResult"].OfType<JObject>().Single(r => r.Value<long>("GIN_PK") == 10103);
                row["GIN_CheckedOut"] = "1";
                row["GIN_CheckedOutBy_fk"] = 8;
                row["CheckedOutBy"] = "Lee Jones";
                File.WriteAllText(s.Server.DataFile, data.ToString());
                var server = StandInServer.Start(s.Server.Port, s.Server.DataFile);
                try
                {
                    // The app's own checkout now fails; after OK the local row must be back as
                    // before checkout: flag off, no holder and sync status "0".
                    Assert.Contains("ALERT: Checkout Failed", s.Do("tap Check Out"));
                    s.Do("answer OK");

                    Assert.Contains("[Check Out]", s.Phone.Render());
                    var local = MIVATIXUtility.SharedDbConnection.FindById<MIVATIXGenInspectionResult>(10103L);
                    Assert.False(local.GinCheckedOut);
                    Assert.Null(local.GinCheckedOutById);
                    Assert.Equal("0", local.SyncStatus);

                    // Refresh shows the holder the server now has, and no Check Out.
                    s.Do("tap Refresh");
                    var refreshed = s.Phone.Render();
                    Assert.Contains("txtCheckedOutTo: Lee Jones", refreshed);
                    Assert.DoesNotContain("[Check Out]", refreshed);
                }
                finally
                {
                    server.Stop();
                }
            }
        }

        [Fact]
        public void ANotApplicableCheckLeavesTheNextUnansweredCheckRequired()
        {
            // Seed rows are addressed by tables, table name, then index, the layout Store.Read
            // loads; with the first check marked not applicable, the next check, left unanswered,
            // must keep CompletedAllGIRequiredChecks false for inspection 10103.
            using (var s = new Session(changeSeed: seed => seed["tables"]["f_genInspectionCheckResults"][0]["GCR_NotApplicable"] = "1"))
            {
                OpenGeneralInspection(s);
                var inspection = MIVATIXUtility.SharedDbConnection.FindById<MIVATIXGenInspectionResult>(10103L);
                Assert.False(new MIVATIXWorkOrderTask { GinId = 10103 }.CompletedAllGIRequiredChecks(inspection));
            }
        }

        [Fact]
        public void WithBypassCheckoutAnotherInspectorsCheckStaysLocked()
        {
            using (var s = new Session(changeSeed: seed =>
            {
                // The repair center's bypass flag is turned on and the second check result gets
                // inspector 8, not the signed-in user 7; with bypass on, that check must still not
                // count as checked out to the current user.
                seed["tables"]["f_repairCenter"][0]["rc_GIBypassCheckOut"] = "1";
                seed["tables"]["f_genInspectionCheckResults"][1]["GCR_InspectedBy_fk"] = 8;
            }))
            {
                OpenGeneralInspection(s);
                var check = MIVATIXUtility.SharedDbConnection.FindById<MIVATIXGenInspectionCheckResult>(10107L);
                Assert.True(check.ItemResult.SectionResult.InspectionResult.HasRcByPassCheckout);
                Assert.False(check.IsCheckedOutToMe);
            }
        }

        [Fact]
        public void FinishDateBeforeTheRequestDateStillMeetsTheCheckInGate()
        {
            using (var s = new Session())
            {
                OpenGeneralInspection(s);
                s.Do("tap Check Out");
                s.Do("tap finishDT");
                Assert.Contains("Finish date precedes the Request date", s.Do("type finishDT 2020-01-01 08:00"));
                // OK keeps the early date, but the checked-out inspection still refuses it.
                Assert.Contains("until the inspection has been checked in", s.Do("answer OK"));
                s.Do("answer OK");
                Assert.DoesNotContain("01/01/2020", s.Phone.Render());
            }
        }

        [Fact]
        public void FailedCheckRaisesACorrectiveWorkOrder()
        {
            using (var s = new Session())
            {
                OpenGeneralInspection(s);
                s.Do("tap Check Out");
                s.Do("tap _Checks");

                // Choosing row 2 in the first check's pass/fail picker opens the
                // ConvertToWorkOrder screen with the check's text; saving it creates the work
                // order and marks the check failed.
                s.Do("tap 1.txtPassFail");
                s.Do("row 2");
                var convert = s.Phone.Render();
                Assert.Contains("ConvertToWorkOrder", convert);
                Assert.Contains("Check: Guards in place", convert);
                s.Do("type txtRequest Guard missing on the fan");
                s.Do("tap Save");
                Assert.Contains("txtPassFail: Fail", s.Phone.Render());
                Assert.True(s.Synced());

                // The new work order is found on the server by its gcr_pk link to check 10106; the
                // check row must carry the same wo_number and GCR_Passed 0, and after Check In
                // that number is shown as the corrective work order.
                var wo = s.ServerRows("f_WorkOrder").OfType<JObject>().Single(w => w.Value<long?>("gcr_pk") == 10106);
                Assert.Equal("Guard missing on the fan", wo.Value<string>("wo_actionRequested"));
                var check = Row(s, "f_genInspectionCheckResults", "GCR_PK", 10106);
                Assert.Equal(wo.Value<string>("wo_number"), check.Value<string>("wo_number"));
                Assert.Equal(0, check.Value<int>("GCR_Passed"));

                s.Do("tap Check In");
                Assert.Contains("Corrective Work Order #: " + wo.Value<string>("wo_number"), s.Phone.Render());
            }
        }

        [Fact]
        public void RoomInspectionAreaIsRatedSignedAndCompleted()
        {
            using (var s = new Session())
            {
                s.SignIn();
                s.OpenMenu("Room Inspections");
                s.Do("tap Refresh");
                Assert.Contains("Science Hall spring inspection", s.Phone.Render());
                s.Do("row 1");
                s.Do("tap _Work Orders");
                Assert.Contains("WO-000097", s.Phone.Render());
                s.Do("tap _Areas");
                Assert.Contains("Not Done", s.Phone.Render());
                s.Do("row 1");

                // Completing with a point not rated asks first; Cancel leaves the area open.
                Assert.Contains("Some inspection points have not been completed", s.Do("tap _Complete Inspection"));
                s.Do("answer Cancel");
                s.Do("tap MWI List");
                Assert.Contains("AHU-07", s.Phone.Render());

                s.Do("tap Points");
                s.Do("row 1");
                // Rating row 3 is expected to give a score of 1; the exception is then picked from
                // row 2 and must be listed as "Stained floor".
                s.Do("tap txtRating");
                s.Do("row 3");
                Assert.Contains("txtRatingScore: 1", s.Phone.Render());
                s.Do("tap Exceptions");
                s.Do("tap add_white.png");
                s.Do("tap txtException");
                s.Do("row 2");
                s.Do("tap Save");
                Assert.Contains("Stained floor", s.Phone.Render());
                PhotoSignAndComplete(s, "Take Photo", "txtInspComments Floor needs cleaning");

                // The server rows tie back by id: area 10115 gets a date and the comments, point
                // 10116 gets rating 10122 and exception 10123, the photo is a JPEG linked to the
                // point and the signature a PNG linked to the area.
                var area = Row(s, "f_riInspectionAreaLink", "iph_pk", 10115);
                Assert.NotNull(area.Value<string>("iph_date"));
                Assert.Equal("Floor needs cleaning", area.Value<string>("iph_inspectorComments"));
                Assert.Equal(10122, Row(s, "f_riInspectionAreaPointLink", "irh_pk", 10116).Value<long>("irh_ratf_fk"));
                Assert.Contains(s.ServerRows("f_riInspectionAreaPointExceptionLink"), e => e.Value<long?>("ivh_irh_fk") == 10116 && e.Value<long?>("ivh_valf_fk") == 10123);
                var docs = s.ServerRows("f_linkeddocs");
                Assert.Contains(docs, d => d.Value<long?>("lds_item_fk") == 10116 && d.Value<string>("lds_contentType") == "image/jpeg");
                // The signature's file is named by day, month, year, hour and minute.
                Assert.Contains(docs, d => d.Value<long?>("lds_item_fk") == 10115 && d.Value<string>("lds_contentType") == "image/png"
                    && Regex.IsMatch(d.Value<string>("lds_fileName"), @"^\d{12}"));
            }
        }
        /// <summary>
        /// Rates the area's point (a request refused for want of the form's request type), signs
        /// and completes the area of the custodial inspection; both screen sets share the steps.
        /// </summary>
        static void InspectCustodialArea(Session s, string listScreen, string itemsTab, string itemTable, string areaTable, long areaId)
        {
            s.SignIn();
            Assert.Contains(listScreen, s.OpenMenu("Custodial Inspections"));
            s.Do("tap Refresh");
            s.Do("row 1");
            s.Do("tap _Inspectors");
            Assert.Contains("Smith, Pat", s.Phone.Render());
            s.Do("tap Areas");
            Assert.Contains("Not Done", s.Phone.Render());
            s.Do("row 1");
            s.Do("tap " + itemsTab);
            s.Do("row 1");
            s.Do("tap txtRating");
            s.Do("row 2");
            s.Do("tap txtDeficiency");
            s.Do("row 2");
            // Tapping chkCreateRequest is refused with an alert about the missing default request
            // type, so after OK the item's irh_createTicket must still be "0" on the server.
            Assert.Contains("default request type", s.Do("tap chkCreateRequest"));
            s.Do("answer OK");
            PhotoSignAndComplete(s, "Library", "txtInspNotes Dust on shelves");

            var area = Row(s, areaTable, "iph_pk", areaId);
            Assert.NotNull(area.Value<string>("iph_date"));
            Assert.Equal("Dust on shelves", area.Value<string>("iph_inspectorComments"));
            // The area must have exactly one item, found by its irh_iph_fk; it must carry a rating
            // and deficiency 10125, the area a signature row with item type 444, and the item its
            // own linked document.
            var item = s.ServerRows(itemTable).OfType<JObject>().Single(i => i.Value<long>("irh_iph_fk") == areaId);
            Assert.NotNull(item.Value<long?>("irh_ratf_fk"));
            Assert.Equal(10125, item.Value<long?>("CDDeficiencyId"));
            Assert.Equal("0", item.Value<string>("irh_createTicket"));
            Assert.Contains(s.ServerRows("f_signature"), g => g.Value<long?>("sig_item_fk") == areaId && g.Value<long?>("sig_itemType_fk") == 444);
            Assert.Contains(s.ServerRows("f_linkeddocs"), d => d.Value<long?>("lds_item_fk") == item.Value<long>("irh_pk"));
            // Reopening the first item list must show its rating as "Rating Code | OK".
            s.Do("row 1");
            s.Do("tap " + itemsTab);
            Assert.Contains("Rating Code | OK", s.Phone.Render());
        }

        [Fact]
        public void CustodialInspectionBelowSevenUsesTheFirstScreenSet()
        {
            using (var s = new Session())
            {
                // Without a version the session uses the first screen set: the
                // CDCustodialInspection listing, the Points tab and the f_ri tables, with area
                // 10119.
                InspectCustodialArea(s, "CDCustodialInspection.ListingScreen", "Points", "f_riInspectionAreaPointLink", "f_riInspectionAreaLink", 10119);
            }
        }

        [Fact]
        public void CustodialAreaWithASevenDigitIdIsSigned()
        {
            using (var s = new Session(changeSeed: seed =>
            {
                // The area's key and the point's link to it change together, so the point still
                // belongs to area 1010119; Store.Read then sets the next id to at least 1010120,
                // one past the largest id.
                seed["tables"]["f_riInspectionAreaLink"].Single(a => a.Value<long>("iph_pk") == 10119)["iph_pk"] = 1010119;
                seed["tables"]["f_riInspectionAreaPointLink"].Single(p => p.Value<long?>("irh_iph_fk") == 10119)["irh_iph_fk"] = 1010119;
            }))
            {
                InspectCustodialArea(s, "CDCustodialInspection.ListingScreen", "Points", "f_riInspectionAreaPointLink", "f_riInspectionAreaLink", 1010119);
            }
        }

        [Fact]
        public void CustodialInspectionFromSevenUsesTheRefreshScreenSet()
        {
            using (var s = new Session(version: "7.0.0", changeSeed: AddSecondArea))
            {
                // At 7.0.0 the refresh screen set is used, with the _Item tab and the f_CD tables;
                // AddSecondArea supplies area 10228 so a second list row exists.
                InspectCustodialArea(s, "CDCustodialRefresh.CDListRefresh", "_Item", "f_CDInspectionAreaItemLink", "f_CDInspectionAreaLink", 10128);

                // A second area, its item not rated, is completed once the inspector confirms.
                s.Do("back");
                // Row 2 is the second area, whose item has no rating, so completing asks first;
                // Confirm completes it anyway, which the server shows as a date on area 10228.
                s.Do("row 2");
                s.Do("type txtInspNotes Not reached");
                Assert.Contains("Some inspection points have not been completed", s.Do("tap _Complete Inspection"));
                s.Do("answer Confirm");
                Assert.True(s.Synced());
                Assert.NotNull(Row(s, "f_CDInspectionAreaLink", "iph_pk", 10228).Value<string>("iph_date"));
            }
        }

        /// <summary>
        /// Adds to the refresh inspection a second area (10228) with one item (10230).
        /// </summary>
        static void AddSecondArea(JObject seed)
        {
            // The clones need new keys because Store.Put keeps one row per id in a table, so
            // reusing the first row's iph_pk would replace that row instead of adding one; the
            // cloned sig_item_fk is dropped, and the item is tied to the new area through
            // irh_iph_fk.
            var area = (JObject)seed["tables"]["f_CDInspectionAreaLink"][0].DeepClone();
            area["iph_pk"] = 10228;
            area["iph_sequence"] = 2;
            area.Remove("sig_item_fk");
            ((JArray)seed["tables"]["f_CDInspectionAreaLink"]).Add(area);
            var item = (JObject)seed["tables"]["f_CDInspectionAreaItemLink"][0].DeepClone();
            item["irh_pk"] = 10230;
            item["irh_iph_fk"] = 10228;
            ((JArray)seed["tables"]["f_CDInspectionAreaItemLink"]).Add(item);
        }
    }
}
