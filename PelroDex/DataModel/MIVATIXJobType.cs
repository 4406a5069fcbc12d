using EvriDor;
using EvriDor.DataModel;
using PelroDex.DataModel;

namespace PelroDex.DataModel
{
    /// <summary>
    /// The JobType class, synced with the web service
    /// </summary>
    [MIVATIXStaticModel]
    [MIVATIXFeedCategory("LookupBusinessObjects")]
    [MIVATIXFeedClass("JobType")]
    [MIVATIXFeedName("f_jobtype")]
    [MIVATIXPrefix("Fj")]
    [MIVATIXPrimaryKeyFeedName("fj_pk")]
    public class MIVATIXJobType : MIVATIXBusinessObject
    {
        #region Linked lookups
        /// <summary>
        /// Gets the trade of this jobType
        /// </summary>
        [SQLite.Ignore]
        public MIVATIXTrade Trade => BelongsToLookup<MIVATIXTrade>(FjFtrId, false);
        #endregion

        #region Synced properties
        /// <summary>
        /// Gets or sets the fj description.
        /// </summary>
        [MIVATIXFeedName("fj_description")]
        public string FjDescription { get; set; }

        /// <summary>
        /// Gets or sets the fj ftr fk.
        /// </summary>
        [MIVATIXFeedName("fj_ftr_fk")]
        public long? FjFtrId { get; set; }

        /// <summary>
        /// Gets or sets the fj code.
        /// </summary>
        [MIVATIXFeedName("fj_code")]
        public string FjCode { get; set; }

        /// <summary>
        /// Gets or sets the fj filterfromdevice flag.
        /// </summary>
        [MIVATIXFeedName("fj_filterFromDevice")]
        public bool FjFilterFromDevice { get; set; }

        /// <summary>
        /// Gets or sets the fj active flag.
        /// </summary>
        [MIVATIXFeedName("fj_active")]
        public bool FjActive { get; set; } = true;
        #endregion
    }
}
