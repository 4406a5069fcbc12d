/*
 * Describes one row of a work order's group item checkoff list: which group item (WogrpclPglId) on
 * which work order (WogrpclWoId), and whether it has been checked. The Pgl-named strings carry the
 * item's tag, location and department details as delivered in the feed. The two lookups resolve
 * the keys only when read and are kept out of the SQLite table by Ignore.
 */
using System;
using EvriDor.DataModel;
using SQLite;

namespace PelroDex.DataModel
{
    [MIVATIXPrefix("Wogrpcl")]
    [MIVATIXFeedName("f_workOrderGroupItemCheckOffList")]
    [MIVATIXFeedCategory("TransactionBusinessObjects")]
    [MIVATIXFeedClass("WorkOrderGroupItemCheckOffList")]
    [MIVATIXDependentModel]
    [MIVATIXPrimaryKeyFeedName("wogrpcl_pk")]
    public class MIVATIXWorkOrderGroupItemCheckOffMember : MIVATIXBusinessObject
    {
        [Ignore] public MIVATIXWorkOrder WorkOrder => BelongsToLookup<MIVATIXWorkOrder>(WogrpclWoId);
        [Ignore] public MIVATIXGroupItem GroupItem => BelongsToLookup<MIVATIXGroupItem>(WogrpclPglId);

        [MIVATIXFeedName("wogrpcl_wo_fk")]
        public long? WogrpclWoId { get; set; }

        [MIVATIXFeedName("wogrpcl_pgl_fk")]
        public long? WogrpclPglId { get; set; }

        /// <summary>
        /// No lookup property in this class resolves this key, so it is held only as a raw id.
        /// </summary>
        [MIVATIXFeedName("wogrpcl_wk_fk")]
        public long? WogrpclWkId { get; set; }

        /// <summary>
        /// The group item type name, not the id.
        /// </summary>
        [MIVATIXFeedName("itemType_Name")]
        public string PglItemTypeName { get; set; }

        /// <summary>
        /// The field is not nullable, so a newly created row starts as false (unchecked).
        /// </summary>
        [MIVATIXFeedName("wogrpcl_checked")]
        public bool WogrpclChecked { get; set; }

        [MIVATIXFeedName("tagName")]
        public string PglTagName { get; set; }

        [MIVATIXFeedName("tagDescription")]
        public string PglTagDescription { get; set; }

        [MIVATIXFeedName("location")]
        public string PglLocation { get; set; }

        [MIVATIXFeedName("locationDescription")]
        public string PglLocationDescription { get; set; }

        [MIVATIXFeedName("sublocation")]
        public string PglSublocation { get; set; }

        [MIVATIXFeedName("pgl_deletedDate")]
        public DateTime? PglDeletedDate { get; set; }

        [MIVATIXFeedName("dp_name")]
        public string PglDepartment { get; set; }
    }
}
