/*
 * Holds an equipment type lookup record, a static model bound to feed fields by attributes; the
 * active flag starts true on new instances.
 */
using EvriDor.DataModel;

namespace PelroDex.DataModel
{
    /// <summary>
    /// Summary description for TMACEEquipmentType.
    /// </summary>
    [MIVATIXFeedCategory("LookupBusinessObjects")]
    [MIVATIXFeedClass("CEEquipmentType")]
    [MIVATIXFeedName("f_CEEquipmentType")]
    [MIVATIXStaticModel]
    [MIVATIXPrimaryKeyFeedName("cc_pk")]
    [MIVATIXPrefix("Cc")]
    [MIVATIXItemTypeId((int)MIVATIXItemType.CCEquipmentType)]
    public class TMACEEquipmentType : MIVATIXBusinessObject
    {
        /// <summary>
        /// Holds the parent type key, which the combined id setters in TMACEEquipment pass to
        /// SetCombinedIds along with this record's Id.
        /// </summary>
        [MIVATIXFeedName("cc_parent_fk")]
        public long? CcParentID { get; set; }

        [MIVATIXFeedName("cc_description")]
        public string CcDescription { get; set; }

        [MIVATIXFeedName("cc_active")]
        public bool CcActive { get; set; } = true;
    }
}
