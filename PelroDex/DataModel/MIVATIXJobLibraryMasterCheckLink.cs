using EvriDor;
using EvriDor.DataModel;
using PelroDex.DataModel;

namespace PelroDex.DataModel
{
    /// <summary>
    /// The JobLibraryMasterCheckLink class, synced with the web service
    /// </summary>
    [MIVATIXDependentModel]
    [MIVATIXFeedName("f_jobLibraryMasterCheckLink")]
    [MIVATIXFeedCategory("TransactionBusinessObjects")]
    [MIVATIXFeedClass("TaskLibrary")]
    [MIVATIXPrimaryKeyFeedName("fochk_pk")]
    [MIVATIXPrefix("Fochk")]
    public class MIVATIXJobLibraryMasterCheckLink : MIVATIXBusinessObject
    {
        #region Synced properties

        /// <summary>
        /// Gets or sets the fochk chk fk.
        /// </summary>
        [MIVATIXFeedName("fochk_chk_fk")]
        public long? FochkChkId { get; set; }

        /// <summary>
        /// Gets or sets the fochk fo fk.
        /// </summary>
        [MIVATIXFeedName("fochk_fo_fk")]
        public long? FochkFoId { get; set; }

        /// <summary>
        /// Gets or sets the fochk sequence.
        /// </summary>
        [MIVATIXFeedName("fochk_sequence")]
        public long? FochkSequence { get; set; }

        /// <summary>
        /// Gets or sets the Master Check code.
        /// </summary>
        [MIVATIXFeedName("chk_code")]
        public string FochkCode { get; set; }

        /// <summary>
        /// Gets or sets the Master Check description.
        /// </summary>
        [MIVATIXFeedName("chk_description")]
        public string FochkDescription { get; set; }

        /// <summary>
        /// Gets or sets the Master Check Control text.
        /// </summary>
        [MIVATIXFeedName("chk_controlText")]
        public string ChkControlText { get; set; }

        /// <summary>
        /// Gets or sets the Master Check hasPassFail.
        /// </summary>
        [MIVATIXFeedName("chk_haspassFail")]
        public bool ChkHasPassFail { get; set; }

        /// <summary>
        /// Gets or sets the Master Check hasValue.
        /// </summary>
        [MIVATIXFeedName("chk_hasValue")]
        public bool ChkHasValue { get; set; }

        #endregion

    }
}
