/*
 * Checks the work-order class's feed JSON, the English date text it sends, column reads on two
 * other data classes, and how feed-name mappings follow MIVATIXUtility.ApiVersion. Tests that rely
 * on mappings set ApiVersion first, because it is static and the value left by an earlier test
 * would otherwise decide which names map.
 */
using System;
using System.Globalization;
using EvriDor;
using EvriDor.DataModel;
using Newtonsoft.Json.Linq;
using PelroDex.DataModel;
using Xunit;

namespace PelroDex.Tests.DataModel
{
    public class WorkOrderJsonTests
    {
        [Fact]
        public void WorkOrderSurvivesARoundTripThroughItsFeedJson()
        {
            MIVATIXUtility.ApiVersion = "6.0.0";
            var requested = new DateTime(2024, 1, 5, 14, 30, 0, DateTimeKind.Local);
            var wo = new MIVATIXWorkOrder
            {
                Id = 42,
                WoNumber = "WO-1001",
                WoActionRequested = "Replace the filter",
                WoRequestDate = requested,
                WoCharge = true,
                WoPriId = 7,
                SyncStatus = MIVATIXBusinessObject.SyncStatusModified
            };

            // AsJSON is serialized and fed straight back through SetValuesFromFeed, so each field
            // asserted below has to survive both directions of the same mapping.
            var json = JObject.FromObject(wo.AsJSON);
            var copy = new MIVATIXWorkOrder();
            copy.SetValuesFromFeed(json);

            // The modified sync status is expected under state as "2", and the true WoCharge as
            // "1", the same text form the server's Values uses for bools.
            Assert.Equal("2", (string)json["state"]);
            Assert.Equal("1", (string)json["wo_charge"]);
            Assert.Equal(42, copy.Id);
            Assert.Equal("WO-1001", copy.WoNumber);
            Assert.Equal("Replace the filter", copy.WoActionRequested);
            Assert.True(copy.WoCharge);
            Assert.Equal(7, copy.WoPriId);
            // Dates travel as UTC text to the minute.
            Assert.Equal(requested.ToUniversalTime(), DateTime.SpecifyKind(copy.WoRequestDate.Value, DateTimeKind.Utc));
        }

        [Fact]
        public void DatesGoOutInEnglishWhateverTheDeviceCulture()
        {
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // 15:40 UTC must come out as "Mar 5, 2024 03:40 PM" even under de-DE; the server's
                // ClientDate pattern reads that text back, finding "Mar" as month 3 and adding 12
                // to hour 3 for PM, which gives 15:40 again.
                var wo = new MIVATIXWorkOrder { WoRequestDate = new DateTime(2024, 3, 5, 15, 40, 0, DateTimeKind.Utc) };
                Assert.Equal("Mar 5, 2024 03:40 PM", wo.AsJSON["wo_requestDate"]);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void AreaFunctionAndSpaceTypeColumnsAreRead()
        {
            var area = new MIVATIXArea();
            area.SetValuesFromFeed(new JObject { ["fnc_description"] = "Office" });
            Assert.Equal("Office", area.FncDescription);

            var spaceType = new MIVATIXAppaSpaceType();
            spaceType.SetValuesFromFeed(new JObject { ["apwa_pk"] = 5, ["apwa_description"] = "Patient Room" });
            Assert.Equal(5, spaceType.Id);
        }

        [Fact]
        public void FeedNamesFollowTheServerVersion()
        {
            MIVATIXUtility.ApiVersion = "6.0.0";
            // At 6.0.0 the feed column fu_wa_fk belongs to FuWaCombinedId; at 7.0.0 the same
            // column moves to FuWaId, a new fu_was_fk fills FuWasId, and the other version's
            // property names are absent.
            var older = MIVATIXBusinessObject.FeedFieldMappingsFor(typeof(MIVATIXArea));
            Assert.Equal("fu_wa_fk", older["FuWaCombinedId"]);
            Assert.False(older.ContainsKey("FuWaId"));
            Assert.False(older.ContainsKey("FuWasId"));
            Assert.Equal("fu_pk", older["Id"]);

            MIVATIXUtility.ApiVersion = "7.0.0";
            var newer = MIVATIXBusinessObject.FeedFieldMappingsFor(typeof(MIVATIXArea));
            Assert.Equal("fu_wa_fk", newer["FuWaId"]);
            Assert.Equal("fu_was_fk", newer["FuWasId"]);
            Assert.False(newer.ContainsKey("FuWaCombinedId"));
        }

        [Fact]
        public void DocumentVersionFieldsMapOnlyAtThatVersion()
        {
            MIVATIXUtility.ApiVersion = "5.1.42";
            // A mapping tied to 5.1.42 must not be carried into the 6.0.0 mappings.
            Assert.Equal("flooringCode1", MIVATIXBusinessObject.FeedFieldMappingsFor(typeof(MIVATIXArea))["FuFlooringCode1"]);

            MIVATIXUtility.ApiVersion = "6.0.0";
            Assert.False(MIVATIXBusinessObject.FeedFieldMappingsFor(typeof(MIVATIXArea)).ContainsKey("FuFlooringCode1"));
        }
    }
}
