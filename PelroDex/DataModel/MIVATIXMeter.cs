using EvriDor.DataModel;

namespace PelroDex.DataModel
{
    /// <summary>
    /// Dependent feed model keyed by "meter_pk". The same key names the meter that
    /// MIVATIXMeterReading.MeterMeterId points at.
    /// </summary>
    [MIVATIXDependentModel]
    [MIVATIXFeedCategory("ItemBusinessObjects")]
    [MIVATIXFeedClass("Meter")]
    [MIVATIXFeedName("f_meter")]
    [MIVATIXPrefix("Meter")]
    [MIVATIXPrimaryKeyFeedName("meter_pk")]
    public class MIVATIXMeter : MIVATIXBusinessObject
    {
        [MIVATIXFeedName("meter_description")]
        public string MeterDescription { get; set; }
        [MIVATIXFeedName("meter_name")]
        public string MeterName { get; set; }

        [MIVATIXFeedName("meter_item_fk")]
        public long? MeterItemId { get; set; }

        [MIVATIXFeedName("meter_itemType_fk")]
        public long? MeterItemTypeId { get; set; }
        /// <summary>
        /// Feed name casing differs from MIVATIXMeterReading's "meterReading_value". The two names are
        /// separate keys, so keep each exactly as written.
        /// </summary>
        [MIVATIXFeedName("meterReading_Value")]
        public decimal MeterReadingValue { get; set; }
        [MIVATIXFeedName("meter_delta")]
        public decimal MeterDelta { get; set; }
    }
}
