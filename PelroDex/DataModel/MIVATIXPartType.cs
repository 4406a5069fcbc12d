/*
 * Defines a part-type lookup record whose properties are bound by attribute to fields of the
 * f_parttype feed and stored through SQLite, with parents referenced by key.
 */
using EvriDor.DataModel;
using SQLite;

namespace PelroDex.DataModel
{
    [MIVATIXStaticModel]
    [MIVATIXFeedCategory("LookupBusinessObjects")]
    [MIVATIXFeedClass("PartType")]
    [MIVATIXFeedName("f_parttype")]
    [MIVATIXPrefix("Fp")]
    [MIVATIXItemTypeId(34)]
    [MIVATIXPrimaryKeyFeedName("fp_pk")]
    public class MIVATIXPartType : MIVATIXBusinessObject
    {
        /// <summary>
        /// Ignore keeps this computed parent out of the SQLite table; it is resolved from
        /// FpParentId on each read.
        /// </summary>
        [Ignore]
        public MIVATIXPartType PartType
        {
            get { return BelongsToLookup<MIVATIXPartType>(this.FpParentId, false); }
        }
        [MIVATIXFeedName("fp_description")]
        public string FpDescription { get; set; }
        [MIVATIXFeedName("fp_parent_fk")]
        public long? FpParentId { get; set; }
        [MIVATIXFeedName("fp_code")]
        public string FpCode { get; set; }
        /// <summary>
        /// New instances start out active unless a value is assigned.
        /// </summary>
        [MIVATIXFeedName("fp_active")]
        public bool FpActive { get; set; } = true;
    }
}
