/*
 * Models a floor type lookup with an active flag that defaults to true, a code, a description and
 * an optional parent id.
 */
using EvriDor.DataModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PelroDex.DataModel
{
    [MIVATIXStaticModel]
    [MIVATIXFeedCategory("LookupBusinessObjects")]
    [MIVATIXFeedClass("FloorType")]
    [MIVATIXFeedName("f_floortype")]
    [MIVATIXPrefix("Fft")]
    [MIVATIXPrimaryKeyFeedName("fft_pk")]
    [MIVATIXItemTypeId(21)]
    public class MIVATIXFloorType : MIVATIXBusinessObject
    {
        // ---------------------------------------
        // Properties
        // ---------------------------------------
        [MIVATIXFeedName("fft_active")]
        public bool FftActive { get; set; } = true;

        [MIVATIXFeedName("fft_description")]
        public string FftDescription { get; set; }

        /// <summary>
        /// Nullable, so a floor type can have no parent id at all.
        /// </summary>
        [MIVATIXFeedName("fft_parent_fk")]
        public long? FftParentID { get; set; }

        [MIVATIXFeedName("fft_code")]
        public string FftCode { get; set; }

    }
    
}
