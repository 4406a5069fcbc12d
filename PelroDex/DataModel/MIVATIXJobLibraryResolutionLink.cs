using EvriDor;
using EvriDor.DataModel;

namespace PelroDex.DataModel
{
    /// <summary>
    /// The MIVATIXJobLibraryResolutionLink class, synced with the web service
    /// </summary>
    [MIVATIXDependentModel]
    [MIVATIXFeedName("f_jobLibrary2")]
    [MIVATIXFeedCategory("TransactionBusinessObjects")]
    [MIVATIXFeedClass("TaskLibrary")]
    [MIVATIXPrefix("Foresolution")]
    [MIVATIXPrimaryKeyFeedName("foresolution_pk")]
    public class MIVATIXJobLibraryResolutionLink : MIVATIXBusinessObject
    {
        /// <summary>
        /// Gets the jobLibrary the resolution belongs to
        /// </summary>
        [SQLite.Ignore]
        public MIVATIXJobLibrary JobLibrary => BelongsToLookup<MIVATIXJobLibrary>(FoId, false);

        /// <summary>
        /// Gets or sets the job library id.
        /// </summary>
        [MIVATIXFeedName("fo_fk")]
        public long? FoId { get; set; }

        /// <summary>
        /// Gets or sets the resolution pk
        /// </summary>
        [MIVATIXFeedName("resolution_pk")]
        public long? ResolutionId { get; set; }

        /// <summary>
        /// Gets or sets the resolution description.
        /// </summary>
        [MIVATIXFeedName("resolution_desc")]
        public string ResolutionDescription { get; set; }

        /// <summary>
        /// Gets or sets the resolution require general comments flag.
        /// </summary>
        [MIVATIXFeedName("resolution_requireGeneralComments")]
        public bool ResolutionRequireGeneralComments { get; set; }
    }
}
