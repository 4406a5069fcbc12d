/*
 * Defines a static inventory condition lookup holding a description, a code and an active flag
 * that starts as true, each mapped to a feed field.
 */
using EvriDor.DataModel;

namespace PelroDex.DataModel
{
    [MIVATIXStaticModel]
    [MIVATIXPrefix("Inc")]
    [MIVATIXFeedName("f_inventorycondition")]
    [MIVATIXPrimaryKeyFeedName("inc_pk")]
    [MIVATIXFeedCategory("LookupBusinessObjects")]
    [MIVATIXFeedClass("InventoryCondition")]
    public class MIVATIXInventoryCondition : MIVATIXBusinessObject
    {
        [MIVATIXFeedName("inc_description")]
        public string IncDescription { get; set; }

        [MIVATIXFeedName("inc_code")]
        public string IncCode { get; set; }

        [MIVATIXFeedName("inc_active")]
        public bool IncActive { get; set; } = true;

    }
}
