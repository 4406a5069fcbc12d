/*
 * Holds one equipment type row from the f_equipmentType feed, keyed by fc_pk. Types and subtypes
 * share this one model: a subtype points at its parent row through FcParentId, and the
 * Ignore-marked members derive display text from that link.
 */
using System;
using EvriDor.DataModel;
using EvriDor;
using SQLite;

namespace PelroDex.DataModel
{
    /// <summary>
    /// Represents an EquipmentType for MWI.
    /// </summary>
    [MIVATIXStaticModel]
    [MIVATIXFeedCategory("LookupBusinessObjects")]
    [MIVATIXFeedClass("EquipmentType")]
    [MIVATIXFeedName("f_equipmentType")]
    [MIVATIXPrefix("Fc")]
    [MIVATIXPrimaryKeyFeedName("fc_pk")]
    [MIVATIXItemTypeId((long)MIVATIXItemType.EquipmentType)]
    public class MIVATIXEquipmentType : MIVATIXBusinessObject
    {
        /// <summary>
        /// Null for a top-level type; for a subtype it holds the id that ParentType resolves.
        /// </summary>
        [MIVATIXFeedName("fc_parent_fk")]
        public long? FcParentId { get; set; }

        [MIVATIXFeedName("fc_description")]
        public String FcDescription { get; set; }

        [MIVATIXFeedName("fc_code")]
        public String FcCode { get; set; }

        [MIVATIXFeedName("fc_riskLevel")]
        public String FcRiskLevel { get; set; }

        [MIVATIXFeedName("fc_active")]
        public bool FcActive { get; set; } = true;

        [Ignore]
        public String TypeDescription =>
            ParentType != null ? ParentType.FcDescription : FcDescription;

        /// <summary>
        /// When ParentType is null, the row counts as a top-level type, so this returns an empty
        /// string. With a parent, TypeDescription shows the parent's FcDescription and this row's
        /// own FcDescription moves here.
        /// </summary>
        [Ignore]
        public String SubtypeDescription =>
            ParentType != null ? FcDescription : "";

        [Ignore]
        public MIVATIXEquipmentType ParentType =>
            BelongsToLookup<MIVATIXEquipmentType>(FcParentId);
    }
}
