using EvriDor;
using EvriDor.DataModel;
using PelroDex.DataModel;

namespace PelroDex.DataModel
{
    /// <summary>
    /// The ITEquipmentType class, synced with the web service
    /// </summary>
    [MIVATIXStaticModel]
    [MIVATIXFeedCategory("LookupBusinessObjects")]
    [MIVATIXFeedClass("ITEquipmentType")]
    [MIVATIXFeedName("f_itequipmentType")]
    [MIVATIXPrefix("Itfc")]
    [MIVATIXPrimaryKeyFeedName("itfc_pk")]
    [MIVATIXItemTypeId(299)]
    public class TMAITEquipmentType : MIVATIXBusinessObject
    {
        #region Synced properties
        /// <summary>
        /// Gets or sets the itfc description.
        /// </summary>
        [MIVATIXFeedName("itfc_description")]
        public string ItfcDescription { get; set; }

        /// <summary>
        /// Gets or sets the itfc parent id.
        /// </summary>
        [MIVATIXFeedName("itfc_parent_fk")]
        public long? ItfcParentID { get; set; }

        /// <summary>
        /// Gets or sets the itfc code.
        /// </summary>
        [MIVATIXFeedName("itfc_code")]
        public string ItfcCode { get; set; }

        /// <summary>
        /// Gets or sets the itfc active flag.
        /// </summary>
        [MIVATIXFeedName("itfc_active")]
        public bool ItfcActive { get; set; } = true;
        #endregion

    }
}
