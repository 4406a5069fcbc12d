/*
 * Drives the app through a Session: signing in, issuing screen commands, and reading the rows the
 * server holds. This checks equipment, item, building, vehicle and part inventory flows end to
 * end. Pushed edits are checked with WaitFor, which polls the server's rows until the expected
 * change appears. Some tests alter the seed data before the session starts in order to reach a
 * case.
 */
using System.Linq;
using EvriDor;
using EvriDor.DataModel;
using EvriDor.UI;
using Newtonsoft.Json.Linq;
using Xunit;

namespace PelroDex.Tests.Jobs
{
    public class InventoryTests
    {
        /// <summary>
        /// Returns the first server row in the table whose key field, as text, equals the value's
        /// text, so int and string keys both match; returns null when no row does.
        /// </summary>
        static JObject Row(Session s, string table, string key, object value)
        {
            return s.ServerRows(table).OfType<JObject>().FirstOrDefault(r => r[key]?.ToString() == value.ToString());
        }

        /// <summary>
        /// Opens the menu, searches the server for the text and opens the first result row.
        /// </summary>
        static void OpenItem(Session s, string kind, string search)
        {
            s.OpenMenu(kind);
            s.Do("type Search " + search);
            s.Do("tap Search on Server");
            s.Do("row 1");
        }

        [Fact]
        public void EquipmentEditStampsTheRatingDateAndIsPushed()
        {
            // The rating fields show only with the critical load verification preference.
            using (var s = new Session(changeSeed: seed => ((JArray)seed["tables"]["f_technicianMobilePref"]).Add(
                new JObject { ["clientPrefType_pk"] = 1470, ["clientPrefType_name"] = "ShowWorkCompletionScreenCLV", ["userPref_value"] = "1" })))
            {
                s.SignIn();
                OpenItem(s, "Equipment", "AHU");
                s.Do("tap Condition");
                s.Do("type txtLastRating 4");
                s.Do("tap Save");
                // Saving a rating must also set fm_ratingDate, which the server row holds as a
                // date token.
                Assert.True(s.WaitFor(() => Row(s, "f_equipment", "fm_pk", 10070)?["fm_ratingDate"]?.Type == JTokenType.Date));
                Assert.Equal(4, (int)Row(s, "f_equipment", "fm_pk", 10070)["fm_ratingValue"]);

                // A location code that names no building is refused and cleared.
                s.Do("tap add_white.png");
                // The alert comes back from the typing itself, before any save.
                Assert.Contains("ALERT: Invalid Selection", s.Do("type txtLocationID ZZZ-9"));

                // Save and Add shows the new blank record, so what is typed next is what is saved.
                s.Do("type txtTag EQ-4712");
                s.Do("tap Condition");
                s.Do("type txtModelNumber M-100");
                Assert.Contains("txtModelNumber: \n", s.Do("tap Save and Add") + s.Do("show"));
                s.Do("type txtModelNumber M-200");
                s.Do("tap Identity");
                s.Do("type txtTag EQ-4713");
                s.Do("tap Save");
                // The second record must carry M-200, typed after Save and Add, not the M-100
                // typed before it.
                Assert.True(s.WaitFor(() => (string)Row(s, "f_equipment", "fm_tagNumber", "EQ-4713")?["fm_modelNumber"] == "M-200"));
            }
        }

        [Fact]
        public void PreferredRepairCenterListOpensWhenTheRepairCenterListEndsInAComma()
        {
            // Gives item 10070 an rclinks list of one id followed by a trailing comma, before the
            // session starts.
            using (var s = new Session(changeSeed: seed => ((JArray)seed["tables"]["f_equipment"]).OfType<JObject>()
                .First(r => (int)r["fm_pk"] == 10070)["rclinks"] = "10022,"))
            {
                s.SignIn();
                OpenItem(s, "Equipment", "AHU");
                Assert.Contains("HVAC | HVAC Shop", s.Do("tap txtPrefRepairCenter") + s.Phone.Render());
            }
        }

        [Fact]
        public void DuplicateTakesAScannedTagAndIsPushed()
        {
            using (var s = new Session())
            {
                s.SignIn();
                OpenItem(s, "Equipment", "AHU");
                // Duplicate opens a copy with an empty tag, while other fields such as the
                // description are kept, as checked after the push.
                Assert.Contains("txtTag: \n", s.Do("tap Duplicate") + s.Do("show"));
                s.Do("tap txtTag");
                s.Do("tap barcode_white");
                // The tag is filled by a simulated barcode scan rather than by typing.
                s.Do("scan AHU-08");
                s.Do("tap Save");
                Assert.True(s.WaitFor(() => Row(s, "f_equipment", "fm_tagNumber", "AHU-08") != null));
                Assert.Equal("Air handler 7", (string)Row(s, "f_equipment", "fm_tagNumber", "AHU-08")["fm_description"]);
            }
        }

        [Fact]
        public void ItemPhotoIsPushedAndListedBackFromTheServer()
        {
            using (var s = new Session())
            {
                s.SignIn();
                OpenItem(s, "IT Equipment", "IT");
                s.Do("tap Linked Photos");
                s.Do("tap Take Photo");
                s.Do("photo");
                Assert.True(s.WaitFor(() => Row(s, "f_linkeddocs", "lds_item_fk", 10075) != null));
                Assert.Equal("image/jpeg", (string)Row(s, "f_linkeddocs", "lds_item_fk", 10075)["lds_contentType"]);
                // The file is named by day, month, year, hour and minute.
                Assert.Matches(@"^\d{12}", (string)Row(s, "f_linkeddocs", "lds_item_fk", 10075)["lds_fileName"]);

                // Opened again, the photo is listed through the server and opens zoomed.
                s.Do("back");
                s.Do("row 1");
                s.Do("tap Linked Photos");
                // The listing comes from the server, so the screen is polled until the first image
                // appears.
                Assert.True(s.WaitFor(() => s.Do("show").Contains("(tap image 1)")));
                Assert.Contains("ZoomablePhotoScreen", s.Do("tap image 1") + s.Do("show"));

                // Back on the grid, the photo is shown once and opens again.
                Assert.DoesNotContain("(tap image 2)", s.Do("back") + s.Do("show"));
                Assert.Contains("ZoomablePhotoScreen", s.Do("tap image 1") + s.Do("show"));
            }
        }

        [Fact]
        public void CreateRequestFromAnItemIsSavedAndPushed()
        {
            using (var s = new Session())
            {
                s.SignIn();
                OpenItem(s, "Equipment", "PMP");
                s.Do("tap Create Request");
                // Create Request opens the request detail screen, prefilled with the item's tag.
                var screen = s.Do("show");
                Assert.Contains("PelroDex.Screens.WorkOrder.Request.DetailScreen", screen);
                Assert.Contains("txtTagNumber: PMP-03", screen);
                s.Do("type txtRequest Pump leaks");
                s.Do("tap Save");
                Assert.True(s.WaitFor(() => Row(s, "f_request", "LOG_REQUEST", "Pump leaks") != null));
                var request = Row(s, "f_request", "LOG_REQUEST", "Pump leaks");
                // The pushed request must carry the item's tag and 10056 in LOG_FU_FK.
                Assert.Equal("PMP-03", (string)request["log_tagNumber"]);
                Assert.Equal(10056, (int)request["LOG_FU_FK"]);
            }
        }

        [Fact]
        public void CreateWorkOrderFromAnItemCopiesTheItem()
        {
            using (var s = new Session())
            {
                s.SignIn();
                OpenItem(s, "Equipment", "PMP");
                // Create Work Order opens a new, unsaved work order with the item already in its
                // equipment lookup.
                var screen = s.Do("tap Create Work Order") + s.Do("show");
                Assert.Contains("[_Tasks]", screen);
                Assert.Contains("* New *", screen);
                Assert.Contains("equipmentLookup: PMP-03", screen);
            }
        }

        [Fact]
        public void ShowOnMapGetsTheBuildingsPosition()
        {
            using (var s = new Session())
            {
                s.SignIn();
                s.OpenMenu("Buildings");
                // B100 has neither position nor address, so it offers no map.
                s.Do("row 2");
                Assert.DoesNotContain("Show On Map", s.Do("show"));
                s.Do("back");
                s.Do("row 1");
                s.Do("tap Show On Map");
                // The map page is taken from the top of the navigation stack so its title and
                // coordinates can be read.
                var map = s.Phone.App.MainPage.Navigation.NavigationStack.Last() as MIVATIXMapPage;
                Assert.NotNull(map);
                Assert.Equal("Library", map.Title);
                // Compared to three decimal places.
                Assert.Equal(39.799, map.Lat, 3);
                Assert.Equal(-89.644, map.Lon, 3);
            }
        }

        [Fact]
        public void AnEditedVehicleIsNoDuplicateOfItsOwnTag()
        {
            using (var s = new Session())
            {
                s.SignIn();
                OpenItem(s, "Vehicles", "VAN");
                // Loads vehicle 10073 straight from the local database and marks it modified, so
                // validation runs as it would for an edited record.
                var van = MIVATIXUtility.SharedDbConnection.FindById(MIVATIXUtility.GetType("PelroDex.DataModel.MIVATIXVehicle"), 10073L);
                van.SyncStatus = MIVATIXBusinessObject.SyncStatusModified;
                van.PerformInternalValidation();
                // The unique-tag rule must not count the record itself as its duplicate.
                Assert.DoesNotContain("Tag number must be unique", van.GetTransientErrors());
            }
        }

        [Fact]
        public void PartCountsAddUpAndSaveAllSendsThemWithoutBlankCodes()
        {
            using (var s = new Session())
            {
                s.SignIn();
                s.OpenMenu("Part Inventory");
                // First count: FLT-2020, quantity 5, with the second warehouse in the list.
                s.Do("tap add_white.png");
                s.Do("type txtPartCode FLT-2020");
                s.Do("type lblQty 5");
                s.Do("tap txtWarehouse");
                s.Do("row 2");
                s.Do("tap Save and Add");
                s.Do("type txtPartCode FLT-2020");
                s.Do("type lblQty 3");
                s.Do("tap Save");
                // A third count with a quantity and no part code; the later checks show it is not
                // sent.
                s.Do("tap add_white.png");
                s.Do("type lblQty 2");
                s.Do("tap Save");
                // Counts stay on the phone until Save All.
                s.WaitFor(() => false, 2);
                // Only the two rows the server already had, so nothing has been pushed yet.
                Assert.Equal(2, s.ServerRows("f_PartInventory").Count);

                s.Do("tap Save All");
                // The two FLT-2020 counts show merged: 5 plus 3 gives 8.
                Assert.Contains("FLT-2020 | Qty | 8", s.Do("show"));
                Assert.True(s.Synced());
                // Skipping the two earlier rows leaves only what Save All sent: one row, with the
                // blank-code count left out.
                var counts = s.ServerRows("f_PartInventory").Skip(2).ToList();
                Assert.Single(counts);
                Assert.Equal(8, (int)counts[0]["inv_quantityOnHand"]);
                // The warehouse is carried to the next count, which merges into the first.
                Assert.Equal(10058, (int?)counts[0]["inv_wh_fk"]);
            }
        }
    }
}
