/*
 * Represents one row of group membership, linking a group through PglGrpID to an item identified
 * by PglItemTypeID and PglItemID. Alongside the keys it carries feed-supplied text for the item,
 * such as tag name and description, type name, location, sublocation, department and location
 * description. It also holds nullable added and deleted dates.
 */
using System;
using EvriDor.DataModel;

namespace PelroDex.DataModel
{
    [MIVATIXPrefix("Cst")]
    [MIVATIXFeedName("f_groupItem")]
    [MIVATIXPrimaryKeyFeedName("pgl_pk")]
    [MIVATIXFeedCategory("ItemBusinessObjects")]
    [MIVATIXFeedClass("Group")]
    [MIVATIXDependentModel]
    public class MIVATIXGroupItem : MIVATIXBusinessObject
    {
        [MIVATIXFeedName("pgl_sequence")]
        public string PglSequence { get; set; }

        [MIVATIXFeedName("pgl_grp_fk")]
        public int PglGrpID { get; set; }

        [MIVATIXFeedName("itemType_fk")]
        public long? PglItemTypeID { get; set; }

        [MIVATIXFeedName("tag_fk")]
        public int PglItemID { get; set; }

        [MIVATIXFeedName("tagName")]
        public string PglTagName { get; set; }

        [MIVATIXFeedName("tagDescription")]
        public string PglTagDescription { get; set; }

        [MIVATIXFeedName("itemType_Name")]
        public string PglItemTypeName { get; set; }

        [MIVATIXFeedName("location")]
        public string PglLocation { get; set; }

        [MIVATIXFeedName("sublocation")]
        public string PglSubLocation { get; set; }

        [MIVATIXFeedName("pgl_deletedDate")]
        public DateTime? PglDeletedDate { get; set; }

        [MIVATIXFeedName("pgl_addedDate")]
        public DateTime? PglAddedDate { get; set; }

        [MIVATIXFeedName("dp_name")]
        public string PglDepartment { get; set; }

        [MIVATIXFeedName("locationDescription")]
        public string PglLocationDescription { get; set; }

    }
}
