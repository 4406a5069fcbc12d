/*
 * Maps one meter-reading transaction from the f_meterReading feed onto a local object. Each
 * property with a MIVATIXFeedName pairs with a feed field, and the class attributes name the feed,
 * its category, its primary key and its prefix. Several feed names (meter_pk, meter_name,
 * meter_description, meter_delta, meter_itemType_fk) are the ones MIVATIXMeter uses, so a reading
 * carries its meter's fields next to its own. Unlike the dependent MIVATIXMeter, this class is
 * marked syncable.
 */
using EvriDor.DataModel;
using System;

namespace PelroDex.DataModel
{
    [MIVATIXSyncableModel]
    [MIVATIXFeedCategory("TransactionBusinessObjects")]
    [MIVATIXFeedClass("MeterReading")]
    [MIVATIXFeedName("f_meterReading")]
    [MIVATIXPrefix("MeterReading")]
    [MIVATIXPrimaryKeyFeedName("meterReading_pk")]
    public class MIVATIXMeterReading : MIVATIXBusinessObject
    {
        [MIVATIXFeedName("meterReading_date")]
        public DateTime? MeterDate { get; set; }

        /// <summary>
        /// Uses the same feed name as MIVATIXMeter.MeterItemTypeId, so both classes read the same
        /// field.
        /// </summary>
        [MIVATIXFeedName("meter_itemType_fk")]
        public long? MeterItemTypeId { get; set; }

        [MIVATIXFeedName("meter_pk")]
        public long? MeterMeterId { get; set; }
        [MIVATIXFeedName("meter_name")]
        public string MeterName { get; set; }

        /// <summary>
        /// Nullable here, while MIVATIXMeter declares its reading value as a non-nullable decimal,
        /// so a reading can have no value at all.
        /// </summary>
        [MIVATIXFeedName("meterReading_value")]
        public decimal? MeterReadingValue { get; set; }
        [MIVATIXFeedName("meterTagNumber")]
        public string MeterTagNumber { get; set; }
        [MIVATIXFeedName("meterReading_umeter_fk")]
        public long? MeterUmeterId { get; set; }
        /// <summary>
        /// These properties have no MIVATIXFeedName, so they are local-only and never exchanged with
        /// the feed.
        /// </summary>
        public long? MeterEtId { get; set; }

        [MIVATIXFeedName("meterReading_wk_fk")]
        public long? MeterWkId { get; set; }
        /// <summary>
        /// Like MeterEtId, this has no feed name, and neither do IsUtilityReading, RouteDescription
        /// and MeterItemId below.
        /// </summary>
        public long? RouteId { get; set; }
        [MIVATIXFeedName("increment")]
        public int? Increment { get; set; }
        public bool? IsUtilityReading { get; set; }

        [MIVATIXFeedName("WK_LST_1ST")]
        public string WkLastFirstName { get; set; }

        [MIVATIXFeedName("et_description")]
        public string EtDescription { get; set; }

        [MIVATIXFeedName("meter_description")]
        public string MeterDescription { get; set; }

        public string RouteDescription { get; set; }

        [MIVATIXFeedName("umeter_description")]
        public string UmeterDescription { get; set; }

        [MIVATIXFeedName("umeter_currentReading")]
        public decimal? UmeterCurrentReading { get; set; }
        [MIVATIXFeedName("meterTagDescription")]
        public string MeterTagDescription { get; set; }
        [MIVATIXFeedName("meterCurrentReading")]
        public decimal? MeterCurrentReading { get; set; }
        /// <summary>
        /// Kept as a nullable int apart from MeterReadingValue and MeterDelta. The class does no
        /// arithmetic on it.
        /// </summary>
        [MIVATIXFeedName("meterReading_rollover")]
        public int? MeterReadingRollover { get; set; }
        [MIVATIXFeedName("meter_delta")]
        public decimal? MeterDelta { get; set; }
        /// <summary>
        /// MIVATIXMeter maps a property with this name to meter_item_fk, but here it has no feed
        /// name, so the two are not tied together through the feed.
        /// </summary>
        public long? MeterItemId { get; set; }

    }
}
