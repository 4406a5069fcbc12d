/*
 * Describes an item group with a tag number, a description and an active flag, each mapped to a
 * feed field. GrpActive starts true, so a new group counts as active until it is set otherwise.
 */
using EvriDor.DataModel;

namespace PelroDex.DataModel
{
    [MIVATIXPrefix("Grp")]
    [MIVATIXFeedName("f_group")]
    [MIVATIXPrimaryKeyFeedName("grp_pk")]
    [MIVATIXFeedCategory("ItemBusinessObjects")]
    [MIVATIXFeedClass("Group")]
    [MIVATIXItemTypeId(3)]
    [MIVATIXDependentModel]
    public class MIVATIXGroup : MIVATIXBusinessObject
    {
        [MIVATIXFeedName("grp_tagNumber")]
        public string GrpTagNumber { get; set; }

        [MIVATIXFeedName("grp_description")]
        public string GrpDescription { get; set; }

        [MIVATIXFeedName("grp_active")]
        public bool GrpActive { get; set; } = true;


    }
}
